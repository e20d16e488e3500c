/*
 * A networked trade-in machine that swaps one of a player's items for the item it shows. The
 * master client picks that item at Start and broadcasts the item, use count and mode as buffered
 * RPCs. Each client's Update shows a prompt to the local player and sends a Confirm press to the
 * master as DoBuy. DoBuy runs DoBuyAnim on all clients, which starts an 8-second timer that drives
 * the animation phases. On the master it also removes one item from the player's item list in the
 * room properties and later spawns the machine's item for that player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemMachine : MonoBehaviour
{
    PhotonView _PhotonView;
    Transform _Transform;
    public Renderer _Renderer;
    public Animation _Animation;
    public TextMesh _TextMesh;

    public Transform ItemSpawnPivot;
    public AudioSource Audio_Working, Audio_Spawn;
    /// <summary>
    /// Set to 8 by DoBuyAnim and lowered in Update. Update returns early while the local player is
    /// more than 5 units away in z, so the timer pauses then. The prompt needs it at -1 or below,
    /// which comes one second after the sequence ends.
    /// </summary>
    float BuyAnimTimer;

    /// <summary>
    /// ItemID stays -1 until the SetItem RPC arrives. Rarity here is the machine's mode: 0 allows
    /// Used activations in total, 1 allows one activation per player viewID.
    /// </summary>
    int ItemID = -1; public Transform Item_Transform; public Renderer Item_Renderer; int Rarity;
    public int Used; List<int> PlayersUsedTheMachine = new List<int>();
    void Start()
    {
        _PhotonView = GetComponent<PhotonView>();
        _Transform = transform;
        MyFunctions.MyFunctions.AddOutlines(_Renderer, _Renderer.material.color);
        LevelMaster.LevelObjects.Add(gameObject);
        LevelMaster.LocalLevelObjects.Add(gameObject);
        _Animation["idle"].speed = 0.5f;
        _Animation["working"].speed = 4f;
        _Animation["transferIn"].speed = 2.3f;
        _Animation["transferOut"].speed = 2.0f;
        // Sinks the machine half a unit on every client, because Start runs locally.
        _Transform.position = _Transform.position - Vector3.up * 0.5f;
        if (PhotonNetwork.isMasterClient)
        {
            int _ItemID = -1;
            // Gives mode 1 with 80% probability. The value left in _Rarity after GetRandomItem,
            // which takes it by ref, is what gets broadcast.
            int _Rarity = 0; if (Random.value <= 0.8f) { _Rarity = 1; }
            // Rerolls until the chosen item's icon is not one of the excluded ones.
            while (_ItemID == -1)
            {
                _ItemID = MyFunctions.MyFunctions.GetRandomItem(ref _Rarity);
                if (((string)ItemList.Items[_ItemID]["Icon"]).Contains("CorruptData") || (string)ItemList.Items[_ItemID]["Icon"] == "BigShots" || (string)ItemList.Items[_ItemID]["Icon"] == "SpikedPendant") { _ItemID = -1; }
            }
            // Marks the item as spawned in the room properties, but only for a nonzero rarity.
            if (_Rarity > 0) { ExitGames.Client.Photon.Hashtable _RoomProperties = new ExitGames.Client.Photon.Hashtable(); _RoomProperties.Add("ItemSpawned" + _ItemID, 0); PhotonNetwork.room.SetCustomProperties(_RoomProperties); }
            // AllBuffered makes late joiners get the same item, use count and mode. Random.Range
            // with ints excludes the maximum, so Used starts at 2 to 6.
            _PhotonView.RPC("SetItem", PhotonTargets.AllBuffered, _ItemID);
            _PhotonView.RPC("SetUsed", PhotonTargets.AllBuffered, Random.Range(2, 7));
            _PhotonView.RPC("SetRarity", PhotonTargets.AllBuffered, _Rarity);
        }

    }
    void Update()
    {
        if (Mathf.Abs(MainNetwork.MyPlayer.position.z - _Transform.position.z) > 5f) { return; }
        // Moves the text far out of view every frame. The branches below move it back whenever a
        // message applies.
        _TextMesh.transform.position = _Transform.position + Vector3.up * 9999f;
        foreach (MyFunctions.PlayerComponents _PlayerComponent in MainNetwork.PlayersComponents)
        {
            if (_PlayerComponent._PhotonView.isMine)
            {
                if (Mathf.Abs(_PlayerComponent._Transform.position.x - _Transform.position.x) < 7f)
                {
                    if (Mathf.Abs(_PlayerComponent._Transform.position.y - _Transform.position.y) < 2f && BuyAnimTimer <= -1f)
                    {
                        // Mode 0 works while uses remain. Mode 1 works once for each player not
                        // yet recorded by SetPlayersUsedTheMachine.
                        if ((Rarity == 0 && Used > 0) || (Rarity == 1 && !PlayersUsedTheMachine.Contains(_PlayerComponent._PhotonView.viewID)))
                        {
                            _PlayerComponent._Player._PlayerItems.PlayerButtonGuide_Script.IsShown = 1;
                            _PlayerComponent._Player._PlayerItems.PlayerButtonGuide_Script.ShowAtPos = _PlayerComponent._Transform.position + Vector3.up * (2f + _PlayerComponent._Player.PlayerNameY) + Vector3.up * 4f - Vector3.forward * 10f;
                            _PlayerComponent._Player._PlayerItems.PlayerButtonGuide_GameObject.SetActive(true);
                            // PingPong runs from 0 to 1, so the lerp factor pulses between 0.2 and
                            // 0.7 toward red.
                            _TextMesh.text = "Press 'Confirm' to activate!"; _TextMesh.text += "<color=#" + ColorUtility.ToHtmlStringRGB(Color.Lerp(Color.white, Color.red, 0.2f + Mathf.PingPong(Time.time, 1f) * 0.5f)) + ">\n-1 random item</color>";
                            _TextMesh.transform.position = _PlayerComponent._Transform.position + Vector3.up * (2f + _PlayerComponent._Player.PlayerNameY) - Vector3.forward * 26f;
                            if (MyInputManager.Input_ConfirmDown[_PlayerComponent._Player.LocalPlayer])
                            {
                                // Clears the press so one press cannot trigger again on a later
                                // frame.
                                MyInputManager.Input_ConfirmDown[_PlayerComponent._Player.LocalPlayer] = false;
                                if (_PlayerComponent._Player._PlayerStats.ItemsCount >= 1)
                                {
                                    if (PhotonNetwork.room.CustomProperties.ContainsKey(_PlayerComponent._PhotonView.viewID.ToString() + "ItemList"))
                                    {
                                        List<short> _ItemList = new List<short>((short[])PhotonNetwork.room.CustomProperties[_PlayerComponent._PhotonView.viewID.ToString() + "ItemList"]);
                                        int _ValidItems = 0;
                                        foreach (short _Item in _ItemList)
                                        {
                                            // Counts items that could be taken: not the machine's
                                            // own item and not rarity 999. For example, a list
                                            // holding only the machine's item and one rarity-999
                                            // item gives 0, so no request is sent.
                                            if (ItemID != _Item && (int)ItemList.Items[_Item]["Rarity"] != 999) { _ValidItems += 1; }
                                        }
                                        print(_ValidItems);
                                        // Only the master validates and performs the trade.
                                        if (_ValidItems > 0) { _PhotonView.RPC("DoBuy", PhotonTargets.MasterClient, _PlayerComponent._PhotonView.viewID); }
                                    }
                                }
                            }
                        }
                        else { _TextMesh.text = "The machine stopped working..."; _TextMesh.transform.position = _PlayerComponent._Transform.position + Vector3.up * (2f + _PlayerComponent._Player.PlayerNameY) - Vector3.forward * 26f; }
                    }
                }
            }
        }
        BuyAnimTimer -= Time.deltaTime;
        // Phases as the timer falls from 8: above 6 idle, 6 to 5 transferIn, 5 to 3 working with
        // looped sound, 3 to 2 transferOut. From 2 to 0 no new crossfade is issued, so transferOut
        // holds. At 0 or below it returns to idle.
        if (BuyAnimTimer > 6f) { _Animation.CrossFade("idle", 0.3f); }
        else if (BuyAnimTimer > 5f) { _Animation.CrossFade("transferIn", 0.3f); }
        else if (BuyAnimTimer > 3f) { _Animation.CrossFade("working", 0.3f); if (!Audio_Working.isPlaying) { Audio_Working.Play(); } }
        else if (BuyAnimTimer > 2f) { _Animation.CrossFade("transferOut", 0.3f); }
        else if (BuyAnimTimer <= 0f) { _Animation.CrossFade("idle", 0.3f); }
    }

    [PunRPC]
    void SetItem(int _ItemID)
    {
        ItemID = _ItemID;
        Texture _Tex = (Texture)ItemList.Items[ItemID]["IconTex"];
        if (_Tex != null)
        {
            // The two materials read the texture under different property names.
            Item_Renderer.materials[0].SetTexture("_MainTexture", _Tex);
            Item_Renderer.materials[1].SetTexture("_MainTex", _Tex);
        }
        int _Rarity = (int)ItemList.Items[ItemID]["Rarity"];
        if (_Rarity == 0) { Item_Renderer.material.color = new Color(0.68235294117647058823529411764706f, 0.74509803921568627450980392156863f, 0.79607843137254901960784313725493f) * 0.9f; }
        if (_Rarity == 1) { Item_Renderer.material.color = new Color(0f, 0.78431372549019607843137254901961f, 0.066666666666666666666666666666667f); }
        if (_Rarity == 2) { Item_Renderer.material.color = new Color(1f, 0f, 0f); }
        if (_Rarity == 10) { Item_Renderer.material.color = new Color(0.84705882352941176470588235294118f, 0.43921568627450980392156862745098f, 0f); }
        if (_Rarity == 20) { Item_Renderer.material.color = new Color(0.81960784313725490196078431372549f, 0f, 1f); }
        if (_Rarity == 999) { Item_Renderer.material.color = new Color(0.47450980392156862745098039215686f, 0.30980392156862745098039215686275f, 1f); }
        // After the rarity colour is chosen, every icon is tinted 25% toward blue.
        Item_Renderer.material.color = Color.Lerp(Item_Renderer.material.color, Color.blue, 0.25f);
        if (_Tex != null)
            Item_Transform.localScale = new Vector3(-5f * (_Tex.width * 1f / (_Tex.height * 1f)), 5f, 1f) * (1f / transform.localScale.y);
        // Level settings are keyed by z rounded to the nearest 100, so z 249 looks up 200. The
        // first enemy spawn point is used, with its z replaced.
        Vector3 _ItemPos = ((LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(transform.position.z / 100) * 100]).EnemySpawnPoints[0];
        _ItemPos.z = transform.position.z;
        Item_Transform.position = _ItemPos;
    }
    [PunRPC]
    void DoBuy(int _PlayerID)
    {
        // Refuses to start while a sequence is running or no uses remain. Used drops in both
        // modes.
        if (BuyAnimTimer <= 0f && Used > 0)
        {
            _PhotonView.RPC("DoBuyAnim", PhotonTargets.All, _PlayerID);
            _PhotonView.RPC("SetUsed", PhotonTargets.AllBuffered, Used - 1);
        }
    }
    [PunRPC]
    IEnumerator DoBuyAnim(int _PlayerID)
    {
        // Runs on every client so all of them animate. Only the master changes item lists and
        // spawns items.
        BuyAnimTimer = 8f;
        if (PhotonNetwork.isMasterClient)
        {
            if (PhotonNetwork.room.CustomProperties.ContainsKey(_PlayerID.ToString() + "ItemList"))
            {
                List<short> _ItemList = new List<short>((short[])PhotonNetwork.room.CustomProperties[_PlayerID.ToString() + "ItemList"]);
                ExitGames.Client.Photon.Hashtable _ListCount_RoomProperties = new ExitGames.Client.Photon.Hashtable();
                _PhotonView.RPC("SetPlayersUsedTheMachine", PhotonTargets.AllBuffered, _PlayerID);

                int _ItemListIndex_Worst = -1;
                List<int> _YesWorst = new List<int>();
                List<int> _NotBlackhole = new List<int>();
                for (int i = 0; i < _ItemList.Count; i++)
                {
                    // Prefers a rarity 0 or 1 item other than the machine's own. Otherwise it
                    // falls back to any item that is not rarity 999, which can include the
                    // machine's item.
                    if ((int)ItemList.Items[_ItemList[i]]["Rarity"] <= 1 && ItemID != _ItemList[i]) { _YesWorst.Add(i); }
                    if ((int)ItemList.Items[_ItemList[i]]["Rarity"] != 999) { _NotBlackhole.Add(i); }
                }
                if (_YesWorst.Count > 0) { _ItemListIndex_Worst = _YesWorst[Random.Range(0, _YesWorst.Count)]; }
                else { if (_NotBlackhole.Count > 0) { _ItemListIndex_Worst = _NotBlackhole[Random.Range(0, _NotBlackhole.Count)]; } }

                if (_ItemListIndex_Worst >= 0)
                {
                    _PhotonView.RPC("DoItemAnim", PhotonTargets.All, _PlayerID, (int)_ItemList[_ItemListIndex_Worst]);
                    // Removes the item only after DoItemAnim has been sent with its ID, then
                    // writes the shortened list back to the room.
                    _ItemList.RemoveAt(_ItemListIndex_Worst);
                }
                _ListCount_RoomProperties.Add(_PlayerID.ToString() + "ItemList", _ItemList.ToArray()); PhotonNetwork.room.SetCustomProperties(_ListCount_RoomProperties);
            }

            // Waits until Update has lowered the timer to 1.3, about 6.7 seconds of counted time.
            while (BuyAnimTimer > 1.3f) { yield return new WaitForEndOfFrame(); }
            print("ItemMachineDone");
            if (ItemID != -1)
            {
                List<object> _ItemInit = new List<object>(); int _ItemID = ItemID;
                // The spawned item is created for this player only and stays locked for a time.
                _ItemInit.Add("ItemID:" + _ItemID); _ItemInit.Add("OnlyForPlayerID:" + _PlayerID); _ItemInit.Add("LockedTimer:6");
                // Spawns 6 units below the pivot with an x jitter within ±0.01.
                GameObject _NewItem = PhotonNetwork.InstantiateSceneObject("ItemNew", ItemSpawnPivot.position - Vector3.up * 6f + Vector3.right * (-1f + Random.value * 2f) * 0.01f, Quaternion.identity, 0, _ItemInit.ToArray());
                _PhotonView.RPC("DoItemSpawnSound", PhotonTargets.All);
            }
        }

        yield return new WaitForEndOfFrame();
    }
    [PunRPC]
    void DoItemAnim(int _PlayerID, int _ItemID)
    {
        // A local, non-networked visual that flies the taken item from the player to the pivot.
        GameObject _Drop = (GameObject)Instantiate(Resources.Load("Drop_Item"), PhotonView.Find(_PlayerID).transform.position, Quaternion.identity);
        _Drop.GetComponent<Drop_Item>().Target = ItemSpawnPivot.position;
        _Drop.GetComponent<Drop_Item>().ItemID = _ItemID;
    }
    [PunRPC]
    void DoItemSpawnSound()
    {
        Audio_Spawn.Play();
    }
    [PunRPC]
    void SetUsed(int _Used)
    {
        Used = _Used;
    }
    [PunRPC]
    void SetRarity(int _Rarity)
    {
        Rarity = _Rarity;
    }
    [PunRPC]
    void SetPlayersUsedTheMachine(int _PlayerID)
    {
        PlayersUsedTheMachine.Add(_PlayerID);
    }
}
