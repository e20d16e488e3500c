/*
 * Runs a networked coin-operated machine: a local player standing near it presses confirm, and the
 * master client checks and deducts coins held in room custom properties. The master then
 * broadcasts the spin so every client plays the same sequence. Update drives both the price label
 * and a timed state machine (idle, start, shaking, finish), while the RPCs only set State and
 * Timer to begin it. Each paid spin may break the machine, with odds that rise with use. A broken
 * machine ends its shake with the master triggering a bomb and an explosion that swaps in physics
 * debris, while an intact spin lets only the paying client queue a random skin unlock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MyFunctions;

public class SlotMachine : MonoBehaviour
{
    PhotonView _PhotonView;

    Transform _Transform;

    public Animation _Animation;
    public Transform _Animation_Pivot;
    public Renderer _Renderer;

    public Transform Broken;
    /// <summary>
    /// Set only by DoBreak. Once true, the proximity prompt stops, DoStart refuses spins and the
    /// next shaking phase ends in an explosion instead of a payout.
    /// </summary>
    bool IsBroken = false;

    public Transform Text_Transform;
    Renderer Text_Renderer;

    public Renderer ExplodePoint;

    public AudioSource Audio_Shaking;
    public AudioSource Audio_Finish;

    /// <summary>
    /// Counts the spins this client has seen through DoPlayAnim; on the master, DoStart reads it to
    /// pick the break chance.
    /// </summary>
    int TimesUsed = 0;

    /// <summary>
    /// Records which label style was last written (true means the far-away style), so the TextMesh
    /// is rebuilt only when a nearby player appears or leaves, not every frame.
    /// </summary>
    bool SetText = true;

    /// <summary>
    /// True only on the client whose player paid for the current spin, so the unlock is queued
    /// once, on that client.
    /// </summary>
    bool DoUnlock = false;

    /// <summary>
    /// Coin price of one spin, checked locally for feedback and again by the master before it
    /// deducts.
    /// </summary>
    int Cost = 20;

    bool AnyPlayerNearby;

    float Timer;
    /// <summary>
    /// 0 is idle, 1 start, 2 shaking and 3 finish; Timer holds the seconds left in the current
    /// state.
    /// </summary>
    int State = 0;

    void Start()
    {
        _PhotonView = GetComponent<PhotonView>();
        _Transform = transform;
        // Lowers the machine half a unit and moves the label 3 units toward negative z; the label
        // is given an alpha of 0.8.
        _Transform.position -= Vector3.up * 0.5f;

        Text_Renderer = Text_Transform.GetComponent<Renderer>();
        Text_Transform.position -= Vector3.forward * 3.0f;

        Text_Transform.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.8f);

        // Playback rates for the four clips that Update CrossFades to.
        _Animation["idle"].speed = 4;
        _Animation["shaking"].speed = 6;
        _Animation["start"].speed = 4;
        _Animation["finish"].speed = 2.5f;

        Broken.gameObject.SetActive(false);

        // The outline color comes from material slot 2, and slot 3 is written as well, so the
        // renderer must have at least four materials.
        MyFunctions.MyFunctions.AddOutlines(_Renderer, _Renderer.sharedMaterials[2].color);
        _Renderer.sharedMaterials[3].SetFloat("_ASEOutlineZ", 0.29f);

        LevelMaster.LevelObjects.Add(gameObject);
    }

    void Update()
    {
        // Prompt and input handling run only while the machine is intact; the state machine below
        // runs either way, so a broken machine can finish its sequence.
        if (IsBroken == false)
        {
            PlayerComponents _PlayerComponents_Dist = null;

            // Only players this client owns and that are within 5 units count. The last such
            // player found decides the label color.
            foreach (PlayerComponents _PlayerComponents in MainNetwork.PlayersComponents)
            {
                if (_PlayerComponents._PhotonView.isMine && Vector3.Distance(_PlayerComponents._Transform.position, _Transform.position) < 5.0f)
                {
                    _PlayerComponents_Dist = _PlayerComponents;

                    // Input is indexed by the player's local slot, so each local player uses their
                    // own confirm button.
                    if (MyInputManager.Input_ConfirmDown[_PlayerComponents._Player.LocalPlayer])
                    {
                        bool UnlockedAll = true;

                        // Skins whose names contain "Level" are left out of the check. If every
                        // other skin material is already unlocked, the machine only shows a
                        // message and no coins are spent.
                        List<string> UnlockedSkins = ES3.Load<List<string>>("UnlockedSkins", MainNetwork._ES3Settings);

                        List<UnityEngine.Object> LoadedSkins = new List<UnityEngine.Object>(Resources.LoadAll("Materials/PlayerSkins", typeof(Material)));

                        foreach (UnityEngine.Object SkinObject in LoadedSkins)
                        {
                            if (SkinObject.name.Contains("Level") == false && UnlockedSkins.Contains(SkinObject.name) == false)
                            {
                                UnlockedAll = false;
                            }
                        }

                        if (UnlockedAll == true)
                        {
                            float Duration = 5;
                            MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, _PlayerComponents._PhotonView.viewID, "It's not working!", Duration, false);

                            break;
                        }

                        // This coin check only chooses the message; DoStart on the master repeats
                        // it before charging. The loop breaks after a start request but continues
                        // on a shortfall, so another nearby local player can still try.
                        if (Cost <= (int)PhotonNetwork.room.CustomProperties[_PlayerComponents._PhotonView.viewID.ToString() + "Coins"])
                        {
                            _PhotonView.RPC("DoStart", PhotonTargets.MasterClient, _PlayerComponents._PhotonView.viewID);

                            break;
                        }
                        else
                        {
                            float Duration = 5;
                            MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, _PlayerComponents._PhotonView.viewID, "Not enough Coins!", Duration, false);
                        }
                    }
                }
            }

            // When a player first comes near, the price is shown in grey if they can afford it and
            // in red if not. The color is not refreshed while they stay.
            if (_PlayerComponents_Dist != null)
            {
                if (SetText == false)
                {
                    SetText = true;
                    Text_Transform.GetComponent<TextMesh>().text = string.Empty;

                    if ((int)PhotonNetwork.room.CustomProperties[_PlayerComponents_Dist._PhotonView.viewID.ToString() + "Coins"] >= Cost)
                    {
                        Text_Transform.GetComponent<TextMesh>().text += "\n<color=#ACACACFF><size=34>Coins x" + Cost.ToString() + "</size></color>";
                    }
                    else
                    {
                        Text_Transform.GetComponent<TextMesh>().text += "\n<color=#BF0000FF><size=34>Coins x" + Cost.ToString() + "</size></color>";
                    }
                }

                // Every frame a player is near, the button guide is placed 1 unit above the top
                // edge of the label.
                _PlayerComponents_Dist._Player._PlayerItems.PlayerButtonGuide_Script.IsShown = 1;
                _PlayerComponents_Dist._Player._PlayerItems.PlayerButtonGuide_Script.ShowAtPos = Text_Renderer.bounds.center + Vector3.up * Text_Renderer.bounds.extents.y + Vector3.up * 1.0f;
                _PlayerComponents_Dist._Player._PlayerItems.PlayerButtonGuide_GameObject.SetActive(true);
            }
            else
            {
                // With nobody near, the label reverts once to the smaller grey price.
                if (SetText == true)
                {
                    SetText = false;
                    Text_Transform.GetComponent<TextMesh>().text = string.Empty;

                    Text_Transform.GetComponent<TextMesh>().text += "\n<color=#ACACACFF><size=30>Coins x" + Cost.ToString() + "</size></color>";
                }
            }
        }

        // Each state CrossFades to its own clip every frame. States 1 to 3 count Timer down and
        // advance when it runs out, so an intact spin lasts 0.75 s of start, 2 s of shaking and 1
        // s of finish.
        if(State == 0)
        {
            _Animation.CrossFade("idle", 0.3f);
        }

        if (State == 1)
        {
            Timer -= Time.deltaTime;
            if (Timer <= 0)
            {
                Timer = 2.0f;
                State = 2;

                Audio_Shaking.Play();
            }
            _Animation.CrossFade("start", 0.2f);
        }

        if (State == 2)
        {
            Timer -= Time.deltaTime;
            if (Timer <= 0)
            {
                Timer = 1.0f;
                State = 3;

                // When broken, the machine stays in shaking with a 999 s timer so it never
                // advances on its own. The master sends the bomb at ExplodePoint's center and
                // DoExplode to everyone, which resets State.
                if (IsBroken == true)
                {
                    State = 2;
                    Timer = 999;

                    if (PhotonNetwork.isMasterClient)
                    {
                        Bounds _Bounds = ExplodePoint.bounds;
                        MainNetwork.MyPlayerPhotonView.RPC("DoBomb", PhotonTargets.All, _Bounds.center, 1.0f, 0.65f);

                        _PhotonView.RPC("DoExplode", PhotonTargets.All);
                    }
                }
                else
                {
                    Audio_Finish.Play();

                    // Only the paying client has DoUnlock set, so one UnlockRandomSkin request is
                    // queued, on that client, when the spin ends intact.
                    if (DoUnlock == true && IsBroken == false)
                    {
                        DoUnlock = false;

                        List<object> NewMessage = new List<object>();
                        NewMessage.Add("UnlockRandomSkin");

                        UnlockManager.NewUnlocks.Add(NewMessage.ToArray());
                    }
                }
            }
            _Animation.CrossFade("shaking", 0.3f);
        }

        if (State == 3)
        {
            Timer -= Time.deltaTime;
            if (Timer <= 0)
            {
                Timer = 1.5f;
                State = 0;
            }
            _Animation.CrossFade("finish", 0.2f);
        }
    }

    void LateUpdate()
    {
        if (IsBroken == false)
        {
            // Squares each component of the pivot's current scale, so 0.5 becomes 0.25, 2 becomes
            // 4 and -2 becomes 4.
            Vector3 NewScale = _Animation_Pivot.localScale;

            // A component that is zero or beyond ±9999 is first replaced by 0.000001, which
            // squares to 1e-12, so the result is never exactly zero.
            if (NewScale.x == 0 || Mathf.Abs(NewScale.x) > 9999)
            {
                NewScale.x = 0.000001f;
            }
            if (NewScale.y == 0 || Mathf.Abs(NewScale.y) > 9999)
            {
                NewScale.y = 0.000001f;
            }
            if (NewScale.z == 0 || Mathf.Abs(NewScale.z) > 9999)
            {
                NewScale.z = 0.000001f;
            }

            _Animation_Pivot.localScale = Vector3.Scale(NewScale, NewScale);
        }
    }

    [PunRPC]
    void DoStart(int PlayerID)
    {
        // Master-side authority: it rechecks that the machine is intact and idle and that the coin
        // property still covers Cost. Once DoPlayAnim has set State to 1, further requests are
        // ignored.
        if (PhotonNetwork.isMasterClient && IsBroken == false && State == 0 && Cost <= (int)PhotonNetwork.room.CustomProperties[PlayerID.ToString() + "Coins"])
        {
            ExitGames.Client.Photon.Hashtable CustomPropsEditor = new ExitGames.Client.Photon.Hashtable();
            CustomPropsEditor.Add(PlayerID.ToString() + "Coins", (int)PhotonNetwork.room.CustomProperties[PlayerID.ToString() + "Coins"] - Cost);
            // Writes the reduced balance back as a room property so every client sees it; for
            // example, 50 coins at a cost of 20 leaves 30.
            PhotonNetwork.room.SetCustomProperties(CustomPropsEditor, null, false);

            float Duration = 0;
            MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, PlayerID, "-" + Cost.ToString() + " Coins",
                Duration, false);

            // Break odds use the spins already counted: the first spin never breaks, the second
            // has a 10% chance, the third 40% and every later one 80%. DoBreak is buffered, so
            // clients that join later also receive the broken state.
            if (TimesUsed == 1 && UnityEngine.Random.value < 0.1f)
            {
                _PhotonView.RPC("DoBreak", PhotonTargets.AllBuffered);
            }

            if (TimesUsed == 2 && UnityEngine.Random.value < 0.4f)
            {
                _PhotonView.RPC("DoBreak", PhotonTargets.AllBuffered);
            }

            if (TimesUsed >= 3 && UnityEngine.Random.value < 0.8f)
            {
                _PhotonView.RPC("DoBreak", PhotonTargets.AllBuffered);
            }

            // Both DoBreak and this RPC start the same 0.75 s start phase; IsBroken then decides
            // how the spin ends.
            _PhotonView.RPC("DoPlayAnim", PhotonTargets.All, PlayerID);
        }
    }

    [PunRPC]
    void DoPlayAnim(int PlayerID)
    {
        // Runs on every client, so TimesUsed advances on each of them. The spawned button-press
        // sound object is destroyed after 10 s.
        TimesUsed += 1;

        GameObject NewAudio = (GameObject)Instantiate(Resources.Load("Audio/Audio_ButtonPress"), _Transform.position, Quaternion.identity);
        NewAudio.GetComponent<AudioSource>().Play();
        Destroy(NewAudio, 10);

        // Resolves the payer's view id; only the client that owns that view marks DoUnlock.
        if (PhotonView.Find(PlayerID).isMine)
        {
            DoUnlock = true;
        }

        Timer = 0.75f;
        State = 1;
    }


    [PunRPC]
    void DoBreak()
    {
        // A machine that reaches the end of shaking with this flag set makes the master trigger
        // the explosion instead of the finish.
        IsBroken = true;

        Timer = 0.75f;
        State = 1;
    }

    [PunRPC]
    void DoExplode()
    {
        // Returning to State 0 ends the 999 s shaking wait. The animated pivot is hidden and the
        // label cleared, so only the debris is left.
        State = 0;

        _Animation_Pivot.gameObject.SetActive(false);
        Text_Transform.GetComponent<TextMesh>().text = string.Empty;

        Broken.localPosition = Vector3.zero;

        Broken.gameObject.SetActive(true);

        // Each debris child gets the machine's outline. Pieces with a Rigidbody receive an instant
        // velocity of x in -52.5..52.5 and y in 10.5..35, with no z, plus a z torque of up to
        // ±220. Each client rolls its own random values.
        foreach(Transform _T in Broken)
        {
            MyFunctions.MyFunctions.AddOutlines(_T.GetComponent<Renderer>(), _Renderer.sharedMaterials[2].color, 0.29f);

            if (_T.GetComponent<Rigidbody>())
            {
                _T.GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f), UnityEngine.Random.Range(0.3f, 1.0f), 0) * 35.0f, ForceMode.VelocityChange);
                _T.GetComponent<Rigidbody>().AddTorque(new Vector3(0, 0, UnityEngine.Random.Range(-1.0f, 1.0f)) * 220f);
            }
        }
    }
}
