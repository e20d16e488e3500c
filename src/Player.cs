/*
 * Handles a networked player's Photon RPCs and callbacks: hit, splash and death effects, moving
 * between rooms, the host label, the floating hearts display and taking damage. Per-player values
 * are stored as room custom properties named by the PhotonView viewID plus a suffix such as
 * "Health", "Coins", "ItemList" or "CurrentLevel". TakeDmg and DoMoneyOnHit write these
 * properties. OnPhotonCustomRoomPropertiesChanged then calls _PlayerStats.SetStats(false) and
 * redraws the hearts when Health changes. DoTeleportTo resets motion and effects on every client,
 * but only the owning client publishes the new room, visited levels and filtered items.
 */
using UnityEngine;
using System.Collections;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public partial class Player : MonoBehaviour {

    [PunRPC]
    void DiveHitEffect(Vector3 _pos, float _pitch)
    {
        // The pitch comes from the caller, so every client plays the impact at the same pitch.
        Audio_DiveImpact.pitch = _pitch;
        Audio_DiveImpact.Play();

        // The spawned effect takes this player's current _Color.
        GameObject g = (GameObject)Instantiate(Resources.Load("DiveHitEffect"), _pos, Quaternion.identity);
        g.GetComponent<DiveHitEffect>()._Color = _Color;
    }

    /// <summary>
    /// Whenever any player leaves, each Player instance checks whether its OwnerID is still in the
    /// player list, and destroys its networked object if it is not.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        bool _find = false;
        foreach (PhotonPlayer pp in PhotonNetwork.playerList)
            if (OwnerID == pp.ID)
                _find = true;

        if (!_find)
            PhotonNetwork.Destroy(gameObject);
    }

    /// <summary>
    /// Runs as a coroutine. The move is applied only after the current frame has finished
    /// rendering.
    /// </summary>
    [PunRPC]
    IEnumerator DoTeleportTo(Vector3 pos)
    {
        yield return new WaitForEndOfFrame();

        // Clears the rope anchor and takes the depth from the destination, whose z selects the
        // room.
        Rope_Pos = Vector3.zero;
        ZPos = pos.z;

        transform.position = pos;
        // The animation root and LastPos are moved together with the transform, so the visual and
        // the stored last position both start at the destination.
        _Animation.transform.parent.position = pos;
        LastPos = transform.position;
        WentThroughPortalAnim = true;
        // Starts the one-second portal arrival animation from the new position.
        WentThroughPortalAnim_Timer = 1f;
        WentThroughPortalAnim_Pos = transform.position;

        // Clears both static porting flags.
        Portal_Boss.PlayerIsPorting = false;
        Portal.PlayerIsPorting = false;

        // Gives two units of invincibility after arriving and resets the taken-damage flag.
        Invincible = 2f;
        HasTakenDamage = false;


        //Anti Spider sticking on Ceilings
        SpiderStickToCeiling = Vector3.zero;
        // Stamps the current time as the starting point for the ceiling-stick delay.
        SpiderStickToCeilingDelay = Time.time;
        SpiderStickToCeilingAnim = false;


        // Rooms are keyed by z rounded to a multiple of 100: z=249 gives RoundToInt(2.49)=2, so
        // key 200. Mathf.RoundToInt rounds .5 to even, so z=250 gives 200 and z=350 gives 400.
        bool IsVillain = false;
        if (LevelMaster._LevelSettings_Hash.Contains(Mathf.RoundToInt(pos.z / 100f) * 100))
            if (((LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(pos.z / 100f) * 100]).Event == "Villain")
                IsVillain = true;


        // Only the owner spawns the teleport sound, with pitch 0.9 to 1.1 and a 0.1 s delay, and
        // it is destroyed after 10 s.
        if (GetComponent<PhotonView>().isMine)
        {
            GameObject _Sound = (GameObject)Instantiate(Resources.Load("Audio/Audio_Teleport"), transform.position, Quaternion.identity);
            _Sound.GetComponent<AudioSource>().pitch = Random.Range(0.9f, 1.1f);
            Destroy(_Sound, 10f);
            _Sound.GetComponent<AudioSource>().PlayDelayed(0.1f);
        }

        //Trail Color
        Color PlayerTrailColor = Color.Lerp(_Color, ((LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(pos.z / 100f) * 100]).Cam_Color, 0.3f) * 0.7f;
        // The trail colour is the player colour moved 30% toward the room's Cam_Color and scaled
        // to 70%, with its alpha then fixed at 0.3.
        PlayerTrailColor.a = 0.3f;
        PlayerTrail.material.color = PlayerTrailColor;

        // Clearing the trail drops the points behind the old position, so no streak is drawn
        // across the jump.
        PlayerTrail.time = 0f;
        PlayerTrail.Clear();

        // Every client updates Current_LevelSettings, but only when the room key exists.
        if (LevelMaster._LevelSettings_Hash.ContainsKey(Mathf.RoundToInt(pos.z / 100f) * 100))
            Current_LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(pos.z / 100f) * 100];


        if (GetComponent<PhotonView>().isMine)
        {
            // The landing height and the last stable position become the destination.
            LastTouchY = transform.position.y;
            LastStablePos = pos;

            IngameGui.ShowBossHP = false;
            // Hides the boss bar and disables lava for 1.5.
            DisableLava = 1.5f;

            // Zeroes all jump, fall and horizontal motion so no momentum carries through the
            // teleport.
            DoJump = 0;
            DoJumpStop = 1f;
            jumpspeed = 0f;
            JumpIncrease = 0f;
            JumpIncreaseTime = 0f;
            fallspeed = 0f;

            moveDirection.x = 0f;
            DoDoubleJump = 0;

            //Multiple Player Wait Setting
            if (LocalPlayer > 0)
                StartCoroutine(TeleportDelayed(pos, 1f + 0.25f * LocalPlayer));

            // LevelMaster's global settings follow the owner's new room.
            Current_LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(pos.z / 100f) * 100];
            LevelMaster._LevelSettings = Current_LevelSettings;

            // Collects property changes into one batch that is sent once, below.
            Hashtable myCustomProperties = new Hashtable();
            // For viewID 1001 the key is "1001CurrentLevel", holding the room's Level_Pos.
            myCustomProperties.Add(GetComponent<PhotonView>().viewID.ToString()+"CurrentLevel", Current_LevelSettings.Level_Pos);
            
            if (IngameGui.LevelArray_Visited_Hash.Contains(Current_LevelSettings.Level_Pos) == false)
            {
                // Buffered, so players who join later still receive the visited level. It is sent
                // only for levels not already in the visited hash.
                MainNetwork._PhotonView.RPC("SetVisitedLevels", PhotonTargets.AllBuffered, Current_LevelSettings.Level_Pos);
            }

            if (PhotonNetwork.room.CustomProperties.ContainsKey(GetComponent<PhotonView>().viewID.ToString() + "ItemList"))
            {
                // Outside tutorial rooms, items whose Icon contains "Tutorial" are dropped. The
                // else binds to the inner if, so in a tutorial room nothing is collected and
                // nothing is rewritten. For example, list {3, 7} with item 7 a tutorial becomes
                // {3}.
                bool Found_Tutorial = false;
                System.Collections.Generic.List<short> tList = new System.Collections.Generic.List<short>();
                foreach (short _item in (short[])PhotonNetwork.room.CustomProperties[GetComponent<PhotonView>().viewID.ToString() + "ItemList"])
                    if (Current_LevelSettings.IsTutorial == false)
                        if (((string)ItemList.Items[_item]["Icon"]).Contains("Tutorial"))
                            Found_Tutorial = true;
                        else
                            tList.Add(_item);
                // The item list is rewritten only when a tutorial item was actually removed.
                if (Found_Tutorial)
                    myCustomProperties.Add(GetComponent<PhotonView>().viewID.ToString() + "ItemList", tList.ToArray());
            }    

            
            // Sends the level and, when present, the filtered item list together.
            PhotonNetwork.room.SetCustomProperties(myCustomProperties);

            // At LevelIndex 0, stats are set up with DoSetStats(true).
            if(LevelMaster.LevelIndex == 0)
                DoSetStats(true);

            MainNetwork.SetLevelObjectsActive();

            // Only the first local player flags the room change for the headline.
            if (LocalPlayer == 0)
                LevelHeadline.ChangedRoom = true;

            // Glitches the camera when the room has a Glitch string and enemy waves remain.
            if (Current_LevelSettings.Glitch != string.Empty && Current_LevelSettings.EnemyWave < Current_LevelSettings.EnemyList.Count)
                Cam.CameraGlitchTimer = 1f;

            // With the CrazyBombs stat, uncleared non-special rooms roll a 15% chance. Either
            // result is sent to all clients so they agree. Without the stat, only the local field
            // is cleared.
            if(_PlayerStats.CrazyBombs)
                if (Current_LevelSettings.EnemyWave < Current_LevelSettings.EnemyList.Count && Current_LevelSettings.IsSpecialRoom == false)
                {
                    if (Random.value < 0.15f)
                        _PhotonView.RPC("DoCrazyBombs", PhotonTargets.All, true);
                    else
                        _PhotonView.RPC("DoCrazyBombs", PhotonTargets.All, false);
                }
                else
                    _PhotonView.RPC("DoCrazyBombs", PhotonTargets.All, false);
            else
                CrazyBombs = false;

            // Picks one of six upgrade labels, announces it to everyone and recomputes stats. If
            // the stat is gone but a label remains, the label is cleared and stats are recomputed
            // once.
            if (_PlayerStats.RandomUpgrade)
            {
                string[] _StatUps = { "Damage Up", "FireRate Up", "MoveSpeed Up", "CritChance Up", "ShotSpeed Up", "All Stats Up!" };
                RandomUpgradeWhat = _StatUps[Random.Range(0, _StatUps.Length)];
                MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, _PhotonView.viewID, RandomUpgradeWhat, 1f, false);
                _PlayerStats.SetStats(false);
            }
            else if(RandomUpgradeWhat != string.Empty)
            {
                RandomUpgradeWhat = string.Empty;
                _PlayerStats.SetStats(false);
            }
        }
    }

    /// <summary>
    /// Pins the player at pos and zeroes motion every frame until time runs out. LocalPlayer 1
    /// waits 1.25 s and LocalPlayer 2 waits 1.5 s.
    /// </summary>
    IEnumerator TeleportDelayed(Vector3 pos, float time)
    {
        while (time > 0f)
        {
            time -= Time.deltaTime;

            transform.position = pos;
            DoJump = 0;
            DoJumpStop = 1f;
            jumpspeed = 0f;
            JumpIncrease = 0f;
            JumpIncreaseTime = 0f;
            fallspeed = 0f;

            moveDirection.x = 0f;

            yield return null;
        }
    }


    [PunRPC]
    void DoSqueeze(float Scale)
    {
        // Scales the animation pivot uniformly.
        _Animation_Pivot.localScale = Vector3.one * Scale;
    }

    /// <summary>
    /// Refreshes the host label when the master client changes.
    /// </summary>
    void OnMasterClientSwitched()
    {
        SetHostNameIndicator();
    }

    /// <summary>
    /// When someone joins, the owner resends character, colour and skin to all clients so the
    /// newcomer sees them.
    /// </summary>
    void OnPhotonPlayerConnected()
    {
        SetHostNameIndicator();

        if (_PhotonView.isMine)
        {
            _PhotonView.RPC("DoSetChar", PhotonTargets.All, _CharacterName, _CharLevel);
            _PhotonView.RPC("DoSetColor", PhotonTargets.All, _HSV_Value);
            _PhotonView.RPC("DoSetSkin", PhotonTargets.All, __Skin, __SkinColor, __SkinIntensity);
        }
    }

    void SetHostNameIndicator()
    {
        // The name text gets a small grey "[Host]" line above it only when the owner is master
        // client and the game is online.
        PlayerName.text = gameObject.name;
        if (_PhotonView.owner.IsMasterClient && PhotonNetwork.offlineMode == false)
            PlayerName.text = "<color=#7272729D><size=15>[Host]</size></color>\n" + gameObject.name;
    }

    void OnPhotonCustomRoomPropertiesChanged()
    {
        // Fetches PlayerStats on first use if it is not set.
        if (_PlayerStats == null)
            _PlayerStats = GetComponent<PlayerStats>();

        _PlayerStats.SetStats(false);

        // Reacts only when Health differs from the last value shown.
        if (HeartsOld != _PlayerStats.Health)
        {
            // On a loss, it marks the BuffDude boss as having dealt damage and removes the
            // "RoomsCleared" challenge state.
            if (_PlayerStats.Health < HeartsOld)
            {
                if (Current_LevelSettings.Event == "Boss" && Current_LevelSettings.Level_Name == "BuffDude")
                    ChallengesManager.AddState("BuffDudeTookDamage", true);

                //Reset Room cleared challenge
                if (ChallengesManager.ChallState.Contains("RoomsCleared"))
                    ChallengesManager.ChallState.Remove("RoomsCleared");
            }

            // Stores the new value before redrawing so later property changes compare against it.
            HeartsOld = _PlayerStats.Health;
            DoHeartsEffect();
        }
    }

    public void DoHeartsEffect()
    {
        HeartsEffect.SetActive(true);
        // Places the hearts one unit above the name height.
        HeartsEffect.transform.localPosition = Vector3.up * (PlayerNameY + 1f);

        //Set Hearts right amount.
        while (HeartsEffect.transform.childCount < _PlayerStats.HealthMax)
        {
            // Clones the first heart until the count reaches HealthMax, so at least one child must
            // already exist.
            GameObject ins = (GameObject)Instantiate(HeartsEffect.transform.GetChild(0).gameObject, Vector3.zero, Quaternion.identity);
            ins.transform.parent = HeartsEffect.transform;
        }
        // Keeps at least one heart as a template. DestroyImmediate is needed because a deferred
        // Destroy would not lower childCount inside this loop.
        while (HeartsEffect.transform.childCount > _PlayerStats.HealthMax && HeartsEffect.transform.childCount > 1)
            DestroyImmediate(HeartsEffect.transform.GetChild(0).gameObject);

        for (int i = 0; i < HeartsEffect.transform.childCount; i++)
        {
            // Centres the hearts with 0.85 spacing. With 3 hearts the x positions are 0.85, 0 and
            // -0.85.
            HeartsEffect.transform.GetChild(i).localPosition = new Vector3(-0.425f - 0.85f * i + 0.85f * HeartsEffect.transform.childCount * 0.5f, 0f, 16f);
            HeartsEffect.transform.GetChild(i).localScale = Vector3.one;

            // The first Health hearts play as full (AnimType 1) and the rest as empty (0).
            if (i < _PlayerStats.Health)
                HeartsEffect.transform.GetChild(i).GetComponent<HeartPlayerEffect>().AnimType = 1;
            else
                HeartsEffect.transform.GetChild(i).GetComponent<HeartPlayerEffect>().AnimType = 0;

            HeartsEffect.transform.GetChild(i).GetComponent<HeartPlayerEffect>().HeartNumb = i;
            HeartsEffect.transform.GetChild(i).GetComponent<HeartPlayerEffect>().DoPlay();
        }
        // Hides the hearts at zero or negative health.
        if (_PlayerStats.Health <= 0)
            HeartsEffect.SetActive(false);
    }

    public void TakeDmg()
    {
        // HealthShield blocks the hit 30% of the time. Otherwise Health drops by one, except in
        // tutorial or hub rooms or while the villain override is active. The splash and
        // HasTakenDamage happen in every case.
        if(_PlayerStats.HealthShield && Random.value <= 0.30f)
            _PhotonView.RPC("DoHealthShield", PhotonTargets.All);
        else if(Current_LevelSettings.IsTutorial == false && Current_LevelSettings.Event != "Hub" && IngameGui.VillainOverrideGui <= 0f)
        {
            Hashtable myCustomProperties = new Hashtable();
            // Reads the current room Health and writes back one less.
            myCustomProperties.Add(_PhotonView.viewID.ToString() + "Health", (int)PhotonNetwork.room.CustomProperties[_PhotonView.viewID.ToString() + "Health"] - 1);
            PhotonNetwork.room.SetCustomProperties(myCustomProperties);
        }

        HasTakenDamage = true;
        _PhotonView.RPC("DoSplashEffect", PhotonTargets.All);

        // LifeEater rooms skip on-hit bombs and the safety bubble.
        if (Current_LevelSettings.Event != "LifeEater")
        {
            if(IngameGui.VillainOverrideGui <= 0f)
                if (_PlayerStats.BombOnHit)
                    if ((int)PhotonNetwork.room.CustomProperties[_PhotonView.viewID.ToString() + "Health"] > 0)
                    {
                        // Drops one bomb at the player. With SuperBombs, eight more land up to 30
                        // units away on each axis.
                        _PhotonView.RPC("DoBomb", PhotonTargets.All, _Transform.position, 2.5f, 1.3f);
                        if (_PlayerStats.AbilitiesCount["SuperBombs"] > 0)
                            for (int i = 8; i > 0; i--)
                                _PhotonView.RPC("DoBomb", PhotonTargets.All, _Transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * 30f, Random.Range(0.8f, 1.8f), 1f);
                    }

            if (_PlayerStats.SafetyBubble)
                _PhotonView.RPC("DoSafetyBubble", PhotonTargets.All);
        }
    }

    private void DoMoneyOnHit()
    {
        // Gives 2 or 3 coins, because the integer Random.Range excludes 4, but only while the room
        // Health is above zero.
        if (_PlayerStats.MoneyOnHit)
            if ((int)PhotonNetwork.room.CustomProperties[_PhotonView.viewID.ToString() + "Health"] > 0)
            {
                int _Random = Random.Range(2, 4);

                Hashtable myCustomProperties = new Hashtable();
                myCustomProperties.Add(_PhotonView.viewID.ToString() + "Coins", (int)PhotonNetwork.room.CustomProperties[_PhotonView.viewID.ToString() + "Coins"] + _Random);
                PhotonNetwork.room.SetCustomProperties(myCustomProperties);

                // Sends the amount to all clients for display after the room Coins property is
                // updated.
                _PhotonView.RPC("DoMoneyOnHit", PhotonTargets.All, _Transform.position, _Random);
            }
    }

    [PunRPC]
    void DoSplashEffect()
    {
        // Throws six decals in random directions at speed 30 with -50 gravity.
        for (int i = 6; i > 0; i--)
        {
            GameObject g = (GameObject)Instantiate(Resources.Load("SplashDecal"), _Animation_Renderer.transform.position, Quaternion.identity);
            SplashDecal _SplashDecal = g.GetComponent<SplashDecal>();
            _SplashDecal._Color = _Color;
            _SplashDecal.Dir = Quaternion.Euler(0f, 0f, Random.value * 360f) * Vector3.right;

            _SplashDecal.Speed = 30f;
            _SplashDecal.GravitySpeed = -50f;
        }
    }

    [PunRPC]
    void DoDeathEffect(Vector3 _pos)
    {
        // Spawns a death effect in this player's colour and a sound that is destroyed after 10 s.
        GameObject g = (GameObject)Instantiate(Resources.Load("PlayerDeathEffect"), _pos, Quaternion.identity);
        g.GetComponent<PlayerDeathEffect>()._Color = _Color;

        GameObject _Sound = (GameObject)Instantiate(Resources.Load("Audio/Audio_PlayerDeath"), _pos, Quaternion.identity);
        Destroy(_Sound, 10f);
        _Sound.GetComponent<AudioSource>().Play();
    }

    [PunRPC]
    void DoShowStats()
    {
        // Restarts the stats popup timers.
        ShowStats _ShowStats = _PlayerItems.ShowStats.GetComponent<ShowStats>();
        _ShowStats.State = 0;
        _ShowStats.Timer = 1f;
        _ShowStats.TimerB = 3f;

        //Get Real Item count
        int Item_Count = 0;
        // Counts the items in the room ItemList whose Icon is not "Malbyte".
        if (PhotonNetwork.room.CustomProperties.ContainsKey(_PhotonView.viewID.ToString() + "ItemList"))
            foreach (short _Item in (short[])PhotonNetwork.room.CustomProperties[_PhotonView.viewID.ToString() + "ItemList"])
                if ((string)ItemList.Items[_Item]["Icon"] != "Malbyte")
                    Item_Count += 1;

        _PlayerItems.ShowStats.GetComponent<TextMesh>().text = "Player Name: " + gameObject.name + "\nItems: " + Item_Count +
                                                                    "\nCoins: " + _PlayerStats.Coins + "\nBombs: " + _PlayerStats.Bombs +
                                                                    "\nHealth: ";
        // Appends one "®" character for each point of Health.
        for (int i = 0; i < _PlayerStats.Health; i++)
            _PlayerItems.ShowStats.GetComponent<TextMesh>().text = _PlayerItems.ShowStats.GetComponent<TextMesh>().text + "®";
        _PlayerItems.ShowStats.GetComponent<TextMesh>().text = _PlayerItems.ShowStats.GetComponent<TextMesh>().text + "\n\n";

        // Resets the popup to its default scale before showing it.
        _PlayerItems.ShowStats.transform.localScale = _ShowStats.DefaultScale;
        _PlayerItems.ShowStats.SetActive(true);
        Audio_ShowStats.Play();
    }

    [PunRPC]
    void DoSetColor(float _HSV)
    {
        _HSV_Value = _HSV;

        // Uses the hue at full saturation and value, blended 35% toward white. Hue 0 gives (1,
        // 0.35, 0.35).
        _Color = Color.Lerp(Color.HSVToRGB(_HSV_Value, 1f, 1f), Color.white, 0.35f);
        // Subtracting 0.89 leaves the name with alpha 0.11.
        PlayerName.color = _Color - new Color(0f, 0f, 0f, 0.89f);

        DiveParticles.startColor = _Color;
        DashParticles.startColor = _Color;

        Color _Temp = _Color;
        _Temp.a = 0.3f;
        // The trail uses the colour at alpha 0.3.
        PlayerTrail.material.color = _Temp;

        foreach (Transform t in CharLevelParticles)
            t.GetComponent<ParticleSystem>().startColor = _Color;

        // Trail particles are made 20% lighter than the player colour.
        PlayerTrailParticles.startColor = Color.Lerp(_Color, Color.white, 0.2f);
        

        // Only the first local player's own view saves the hue to PlayerPrefs.
        if (_PhotonView.isMine && LocalPlayer == 0)
            PlayerPrefs.SetFloat("PlayerColor", _HSV_Value);
    }
}
