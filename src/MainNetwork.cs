/*
 * Runs the game session over Photon from one persistent object. Awake reads saved settings and
 * prepares the encrypted save file, and Start applies volumes and network options. Update then
 * runs each frame, handling room clears, local co-op players, room visibility, room clocks,
 * deaths, revives, enemy waves and coin drops. The master client makes the authoritative choices
 * and publishes them as room custom properties or buffered RPCs, and every client applies them
 * through the small [PunRPC] setters that find a room by its z position. Much of the state is
 * static so other classes can read it: MyPlayer, PlayersComponents, the timers and the flags.
 * GenerateLevel writes the seed and level index that start a level, and SpawnLevelEnemys runs on
 * the master after room properties change to advance waves and place rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using System.Globalization;

/// <summary>
/// Its children named Players and LoadedLevels are stored in static references in Awake, and
/// DontDestroyOnLoad keeps those references valid across scene loads.
/// </summary>
public class MainNetwork : MonoBehaviour
{
    /// <summary>
    /// Scene objects are found by name with GameObject.Find, so LoadedLevels, MainMenu,
    /// MouseCursor, InputManager, ChallengesManager and Audio_ButtonClick must exist when this
    /// object wakes; Find returns null for a missing name, and the chained GetComponent call then
    /// throws.
    /// </summary>
    private void Awake()
    {
        // Editor runs allow debug features; in a built player AllowDebug keeps its static default
        // of false.
        if (Application.isEditor)
        {
            MainNetwork.AllowDebug = true;
        }
        // Only the presence of BypassSteamVerification.txt in the data folder is checked to set
        // the flag; the file's contents are never read.
        if (File.Exists(Application.dataPath + "/BypassSteamVerification.txt"))
        {
            MainNetwork.BypassSteamVerification = true;
        }
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        // Records the window size at launch, before any resolution change made from this class.
        this.StartScreenSize = new Vector2((float)Screen.width, (float)Screen.height);
        bool isMobilePlatform = Application.isMobilePlatform;
        // Cached for the Alt+Enter toggle in Update, which always reads the last entry of this
        // array.
        this.Resolutions = Screen.resolutions;
        MainNetwork._AudioMixer = (AudioMixer)Resources.Load("Audio/GlobalMixer");
        MainNetwork._PhotonView = base.GetComponent<PhotonView>();
        this._LevelMaster = GameObject.Find("LoadedLevels").GetComponent<LevelMaster>();
        MainNetwork._MainMenu = GameObject.Find("MainMenu");
        MainNetwork._MouseCursor = GameObject.Find("MouseCursor");
        MainNetwork._MyInputManager = GameObject.Find("InputManager").GetComponent<MyInputManager>();
        MainNetwork._ZoneUnlockMsg = this.ZoneUnlockMsg;
        MainNetwork._ChallengesManager = GameObject.Find("ChallengesManager").GetComponent<ChallengesManager>();
        MainNetwork.ButtonClick = GameObject.Find("Audio_ButtonClick").GetComponent<AudioSource>();
        this.MainCamera_Camera = this.MainCamera_Transform.GetComponent<Camera>();
        // Enumerating a Transform yields only its direct children, so deeper objects named Players
        // or LoadedLevels are not found; if no child matches, the static field keeps whatever
        // value it already had.
        foreach (object obj in base.transform)
        {
            Transform child = (Transform)obj;
            if (child.gameObject.name == "Players")
            {
                MainNetwork._Players = child;
            }
            if (child.gameObject.name == "LoadedLevels")
            {
                MainNetwork._Level_Transform = child;
            }
        }
        // LevelToLoad defaults to the name of the first asset under Resources/Levels; an empty
        // folder gives an empty array, and the [0] index then throws.
        this.Levels = Resources.LoadAll("Levels");
        MainNetwork.LevelToLoad = this.Levels[0].name;
        // Each preference falls back to the default given when its key is absent; for example,
        // with no CameraZoom5 key the minimum orthographic size is 36, and with no MaxFps2 key the
        // frame rate cap is 120.
        Cam.minOrthographicSize = PlayerPrefs.GetFloat("CameraZoom5", 36f);
        IngameGui.GuiScale = PlayerPrefs.GetFloat("GuiScale", 1f);
        // The stored VSync integer is passed directly as a quality level index, so its range must
        // match the project's quality levels.
        QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("VSync", 0), true);
        Application.targetFrameRate = PlayerPrefs.GetInt("MaxFps2", 120);
        IngameGui.ShowFps = (PlayerPrefs.GetInt("ShowFps", 0) == 1);
        MainNetwork.SimpleEnemyColors = (PlayerPrefs.GetInt("SimpleEnemyColors", 0) == 1);
        MainNetwork.ExtraEnemyOutline = (PlayerPrefs.GetInt("ExtraEnemyOutline", 0) == 1);
        MainNetwork.ExtraPlayerOutline = (PlayerPrefs.GetInt("ExtraPlayerOutline", 0) == 1);
        MainNetwork.ImageQuality = PlayerPrefs.GetInt("ImageQuality", 0);
        // Antialiasing defaults to on (1); any other stored value turns MSAA off for the camera
        // named MainCamera.
        GameObject.Find("MainCamera").GetComponent<Camera>().allowMSAA = (PlayerPrefs.GetInt("Antialiasing", 1) == 1);
        // The integer overload of Random.Range excludes its upper bound, so the suffix runs from 0
        // to 9998.
        this.RoomName = "Room-" + UnityEngine.Random.Range(0, 9999).ToString();
        // SuddenRoomDisconnect is stored by OnApplicationQuit and OnConnectionFail as
        // year,month,day,hour,minute,second separated by commas; the string is read and split
        // again for each of the six parts, which fill the DateTime constructor in that order.
        if (PlayerPrefs.GetString("SuddenRoomDisconnect", string.Empty) != string.Empty)
        {
            MainNetwork.SuddenRoomDisconnect = new DateTime(int.Parse(PlayerPrefs.GetString("SuddenRoomDisconnect").Split(","[0])[0]), int.Parse(PlayerPrefs.GetString("SuddenRoomDisconnect").Split(","[0])[1]), int.Parse(PlayerPrefs.GetString("SuddenRoomDisconnect").Split(","[0])[2]), int.Parse(PlayerPrefs.GetString("SuddenRoomDisconnect").Split(","[0])[3]), int.Parse(PlayerPrefs.GetString("SuddenRoomDisconnect").Split(","[0])[4]), int.Parse(PlayerPrefs.GetString("SuddenRoomDisconnect").Split(","[0])[5]));
        }
        else
        {
            // With no stored record, year 1111 serves as the "no sudden disconnect" value.
            MainNetwork.SuddenRoomDisconnect = new DateTime(1111, 1, 1);
        }
        // Every ES3 call in this class passes these settings: AES encryption keyed by ESKey, and a
        // file resolved from the data path one folder up, named SaveData.glitch.
        MainNetwork._ES3Settings = new ES3Settings(ES3.EncryptionType.AES, MainNetwork.ESKey)
        {
            location = ES3.Location.File,
            directory = ES3.Directory.DataPath,
            path = "../SaveData.glitch"
        };
        // Writing a throwaway key makes sure the save file exists before the KeyExists checks
        // below read it.
        ES3.Save<int>("CreateFile", 1, MainNetwork._ES3Settings);
        // Each block seeds one missing key with its starting value and leaves existing keys alone,
        // so on an established save these blocks change nothing.
        if (!ES3.KeyExists("UnlockedItems_V2", MainNetwork._ES3Settings))
        {
            ES3.Save<List<string>>("UnlockedItems_V2", new List<string>(), MainNetwork._ES3Settings);
        }
        if (!ES3.KeyExists("UnlockedChars_V2", MainNetwork._ES3Settings))
        {
            // A fresh save starts with the single character Chap unlocked.
            List<string> newUnlockedChars = new List<string>
            {
                "Chap"
            };
            ES3.Save<List<string>>("UnlockedChars_V2", newUnlockedChars, MainNetwork._ES3Settings);
        }
        // Progress and ProgressLevel are created together but keyed on Progress alone, so a save
        // that has Progress without ProgressLevel is left as it is.
        if (!ES3.KeyExists("Progress", MainNetwork._ES3Settings))
        {
            ES3.Save<int>("Progress", 0, MainNetwork._ES3Settings);
            ES3.Save<int>("ProgressLevel", 0, MainNetwork._ES3Settings);
        }
        if (!ES3.KeyExists("UnlockedSkins", MainNetwork._ES3Settings))
        {
            List<string> newUnlockedSkins = new List<string>
            {
                "Default"
            };
            ES3.Save<List<string>>("UnlockedSkins", newUnlockedSkins, MainNetwork._ES3Settings);
        }
        if (!ES3.KeyExists("UnlockedMaxDifficulty", MainNetwork._ES3Settings))
        {
            ES3.Save<int>("UnlockedMaxDifficulty", 0, MainNetwork._ES3Settings);
        }
        if (!ES3.KeyExists("VillainProgress_0", MainNetwork._ES3Settings))
        {
            ES3.Save<int>("VillainProgress_0", 0, MainNetwork._ES3Settings);
        }
        // WinStreak_CurrentlyInGame is only written when WinStreak itself was missing.
        if (!ES3.KeyExists("WinStreak", MainNetwork._ES3Settings))
        {
            ES3.Save<int>("WinStreak", 0, MainNetwork._ES3Settings);
            ES3.Save<bool>("WinStreak_CurrentlyInGame", false, MainNetwork._ES3Settings);
        }
        // Loads every asset under Resources once at startup and logs how many real seconds that
        // took; the resulting array lives only in this local.
        float realtimeSinceStartup = Time.realtimeSinceStartup;
        UnityEngine.Object[] preloadedResources = Resources.LoadAll(string.Empty);
        print("PreloadResources Time: " + (Time.realtimeSinceStartup - realtimeSinceStartup).ToString());
        // Any command-line argument that contains the substring Twitch sets Twitch.IsActive; the
        // loop stops at the first such argument.
        string[] commandLineArgs = Environment.GetCommandLineArgs();
        foreach (string arg in commandLineArgs)
        {
            if (arg.Contains("Twitch"))
            {
                Twitch.IsActive = true;
                break;
            }
        }
    }

    /// <summary>
    /// Runs after Awake, so _AudioMixer has already been loaded when SetVolume is called.
    /// </summary>
    private void Start()
    {
        // Saved linear volumes from 0 to 1 pass through SetVolume's square-root curve into
        // decibels; the defaults are 0.5 for master and full volume for music and sound.
        MainNetwork.SetVolume("Master", PlayerPrefs.GetFloat("GlobalVolume_v4", 0.5f));
        MainNetwork.SetVolume("Music", PlayerPrefs.GetFloat("MusicVolume_v4", 1f));
        MainNetwork.SetVolume("Sound", PlayerPrefs.GetFloat("SoundVolume_v4", 1f));
        // Observed objects serialize 15 times a second, and objects a player instantiated stay in
        // the room when that player leaves.
        PhotonNetwork.sendRateOnSerialize = 15;
        PhotonNetwork.autoCleanUpPlayerObjects = false;
        // A missing UserID key reads back as an empty string, so a random number from 0 to 9999998
        // is stored once, then reused on later launches as the Photon authentication user ID.
        if (PlayerPrefs.GetString("UserID") == string.Empty)
        {
            PlayerPrefs.SetString("UserID", UnityEngine.Random.Range(0, 9999999).ToString());
        }
        PhotonNetwork.AuthValues = new AuthenticationValues(PlayerPrefs.GetString("UserID"));
    }

    /// <summary>
    /// Per-frame driver. The cursor, menu, room-clear and local-player sections run in any state,
    /// but most of the game logic further down only runs while joined to a room with a level
    /// loaded, that is, with Level_ID other than -1.
    /// </summary>
    private void Update()
    {
        // Pause is cleared every frame unless the menu is open and at most one client is in the
        // room, so a pause can only last in a solo session with the menu showing.
        if (!MainMenu.Open || PhotonNetwork.playerList.Length > 1)
        {
            MainNetwork.GamePaused = false;
        }
        // Alt+Enter toggles the display mode: going full screen uses the last listed resolution,
        // and going windowed uses half of its width and height, so 1920x1080 becomes a 960x540
        // window.
        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.Return))
        {
            if (!Screen.fullScreen)
            {
                Screen.SetResolution(this.Resolutions[this.Resolutions.Length - 1].width, this.Resolutions[this.Resolutions.Length - 1].height, true);
            }
            else
            {
                Screen.SetResolution(this.Resolutions[this.Resolutions.Length - 1].width / 2, this.Resolutions[this.Resolutions.Length - 1].height / 2, false);
            }
        }
        // The system cursor is hidden every frame, and the MouseCursor object is shown in its
        // place when needed.
        Cursor.visible = false;
        // The in-game cursor shows on the title screen (no level), while chatting, or with the
        // menu open, and then only when player 1's input type is 0; any other input type or normal
        // gameplay hides it. SetActive is only called when the state has to change.
        if (LevelMaster.Level_ID == -1 || MainNetwork.DoChat > 0 || MainMenu.Open)
        {
            if (MyInputManager.PlayerInputType[0] == 0)
            {
                if (!MainNetwork._MouseCursor.activeSelf)
                {
                    MainNetwork._MouseCursor.SetActive(true);
                }
            }
            else if (MainNetwork._MouseCursor.activeSelf)
            {
                MainNetwork._MouseCursor.SetActive(false);
            }
        }
        else if (MainNetwork._MouseCursor.activeSelf)
        {
            MainNetwork._MouseCursor.SetActive(false);
        }
        if (Input.GetKeyDown(KeyCode.Escape) || MyInputManager.Input_Menu)
        {
            // A request to open the menu is ignored while the player is porting, while the menu is
            // already open, or before EnableAgainDelay has passed; it is set 0.1 s ahead here, so
            // a single press cannot open the menu twice.
            if (!Portal.PlayerIsPorting && MainMenu.EnableAgainDelay < Time.time && !MainNetwork._MainMenu.activeSelf)
            {
                MainNetwork._MainMenu.SetActive(true);
                MainMenu.EnableAgainDelay = Time.time + 0.1f;
            }
        }
        // With no level loaded the menu is forced open.
        if (LevelMaster.Level_ID == -1 && !MainNetwork._MainMenu.activeSelf)
        {
            MainNetwork._MainMenu.SetActive(true);
        }
        
        //Check if a room has been cleared
        if (LevelMaster.LevelIndex >= 1)
		{
            // RoomsClearedHash maps a room's Zpos to Start once enemies are seen there, and to End
            // once the room is cleared, so RoomCleared runs at most once per room until the hash
            // is emptied. A room counts only if this client saw it with enemies while its player
            // was inside.
            if (MainNetwork.MyPlayerScript.Current_LevelSettings != null)
            {
                if (MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount > 0 && !this.RoomsClearedHash.Contains(MainNetwork.MyPlayerScript.Current_LevelSettings.Zpos))
                {
                    this.RoomsClearedHash.Add(MainNetwork.MyPlayerScript.Current_LevelSettings.Zpos, "Start");
                }
                // A room is cleared when no enemies are left and the wave index has moved past the
                // last wave list; with three waves, EnemyWave must reach 3.
                if (MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount <= 0 && MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyWave >= MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyList.Count && this.RoomsClearedHash.Contains(MainNetwork.MyPlayerScript.Current_LevelSettings.Zpos) && (string)this.RoomsClearedHash[MainNetwork.MyPlayerScript.Current_LevelSettings.Zpos] == "Start")
                {
                    this.RoomsClearedHash[MainNetwork.MyPlayerScript.Current_LevelSettings.Zpos] = "End";
                    // Called directly on each client that sees the clear, not sent as an RPC, so
                    // each client counts its own clears.
                    this.RoomCleared();
                }
            }
		}
        else if (this.RoomsClearedHash.Count > 0)
        {
            // Outside levels (LevelIndex below 1) the record is dropped, so rooms of the next run
            // count again.
            this.RoomsClearedHash.Clear();
        }

        //Do this if player count changes
        if (LevelMaster.LevelIndex == 0)
        {
            // In the hub (LevelIndex 0), local slots 1 to 3 are kept in line with
            // LocalPlayersEnabled; slot 0, the main player, is not touched here. A slot's current
            // player is found by its LocalPlayer number.
            for (int i = 1; i < 4; i++)
            {
                Transform localPlayerTransform = null;
                foreach (MyFunctions.PlayerComponents playerComponents in MainNetwork.PlayersComponents)
                {
                    if (playerComponents._Player.LocalPlayer == i)
                    {
                        localPlayerTransform = playerComponents._Transform;
                        break;
                    }
                }
                // An enabled slot with no player spawns one at MyPlayer's position. Its
                // instantiation data is hue, name and slot number; the hue is the saved
                // PlayerColor shifted a quarter turn per slot and wrapped, so a saved 0.8 in slot
                // 2 gives 1.3, which wraps to 0.3, and slot 2 is named P3.
                if (MainNetwork.LocalPlayersEnabled[i] && localPlayerTransform == null)
                {
                    GameObject newPlayer = PhotonNetwork.Instantiate("Player", MainNetwork.MyPlayer.position, Quaternion.identity, 0, new object[]
                    {
                        Mathf.Repeat(PlayerPrefs.GetFloat("PlayerColor") + (float)i * 0.25f, 1f),
                        "P" + (i + 1).ToString(),
                        i
                    });
                    // The new player is then teleported on all clients to a random spot up to 3
                    // units left or right of MyPlayer.
                    newPlayer.GetComponent<PhotonView>().RPC("DoTeleportTo", PhotonTargets.All, new object[]
                    {
                        MainNetwork.MyPlayer.position + Vector3.right * UnityEngine.Random.Range(-3f, 3f)
                    });
                }
                // A disabled slot that still has a player has its networked object destroyed.
                if (!MainNetwork.LocalPlayersEnabled[i] && localPlayerTransform != null)
                {
                    PhotonNetwork.Destroy(localPlayerTransform.gameObject);
                }
            }
        }

        //Check if public room should still be visible for matchmaking, or close.
        if (!PhotonNetwork.offlineMode)
        {
            // Once the master client is in a level whose room event is neither Hub nor Tutorial,
            // and nothing is loading, the room is hidden from matchmaking; Update never makes it
            // visible again.
            if (PhotonNetwork.connectionStateDetailed == ClientState.Joined)
            {
                if (LevelMaster.Level_ID != -1 && PhotonNetwork.room.IsVisible && !LevelMaster.IsCurrentlyLoadingLevel && MainNetwork.MyPlayerScript.Current_LevelSettings != null && MainNetwork.MyPlayerScript.Current_LevelSettings.Event != "Hub" && MainNetwork.MyPlayerScript.Current_LevelSettings.Event != "Tutorial" && PhotonNetwork.isMasterClient)
                {
                    PhotonNetwork.room.IsVisible = false;
                }
            }
            else
            {
                // While not joined, the visibility delay and the public-room close countdown go
                // back to 0 and 60 s.
                this.MakeRoomVisibleDelayed = 0f;
                MainNetwork.PublicRoomCloseTimer = 60f;
            }
        }

        //Create a offline room (in the background)
        if (PhotonNetwork.offlineMode)
        {
            // Offline mode still runs through a Photon room. On reaching the master state it
            // creates a room named Off for up to 4 players, with a 120000 ms player time-to-live
            // and an empty-room TTL of 0. Once joined with no level loaded, it generates the first
            // level as a normal next-level call.
            if (PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToMaster)
            {
                PhotonNetwork.CreateRoom("Off", new RoomOptions
                {
                    MaxPlayers = 4,
                    PlayerTtl = 120000,
                    EmptyRoomTtl = 0
                }, TypedLobby.Default);
            }
            if (PhotonNetwork.connectionStateDetailed == ClientState.Joined && LevelMaster.Level_ID == -1)
            {
                MainNetwork.GenerateLevel(true, false);
            }
        }

        //Check how many players are in the current room. This is used to check if GameRooms shall be counted as "finished" or not upon disconnect.
        if (PhotonNetwork.connectionStateDetailed == ClientState.Joined)
        {
            // Tracks how many clients share the room, because OnApplicationQuit and
            // OnConnectionFail only record a sudden disconnect when this is above 1. Back at the
            // master server the count becomes 0; in any other state it keeps the last value.
            MainNetwork.SuddenRoomDisconnect_PlayerCount = PhotonNetwork.room.PlayerCount;
        }
        else
        {
            if (PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToMaster)
            {
                MainNetwork.SuddenRoomDisconnect_PlayerCount = 0;
            }
        }

		//If there is a timer, count it down.
        this.WaitDelayBeforeGameStart = Mathf.Clamp(this.WaitDelayBeforeGameStart - Time.deltaTime, 0f, 99f);
        // The block from here to the end of Update needs a joined room and a loaded level. Just
        // above, WaitDelayBeforeGameStart counts down by frame time and is clamped between 0 and
        // 99 s.
        if (PhotonNetwork.connectionStateDetailed == ClientState.Joined && LevelMaster.Level_ID != -1)
        {
            // The clock of the room the local player is in. Only the master client starts, ends
            // and advances it, and other clients get its values through the RPCs.
            if (MainNetwork.MyPlayer != null && MainNetwork.MyPlayerScript.Current_LevelSettings != null)
            {
                if (PhotonNetwork.isMasterClient)
                {
                	// When enemies are first seen in a room, a buffered RPC sets StartTimeSet on
                	// every client (late joiners included) and recomputes the world total.
                	if (MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount > 0 && !MainNetwork.MyPlayerScript.Current_LevelSettings.StartTimeSet)
                    {
                        MainNetwork._PhotonView.RPC("Set_RoomTimeStart", PhotonTargets.AllBuffered, new object[]
                        {
                            MainNetwork.MyPlayerScript.Current_LevelSettings.Zpos
                        });
                        print("Set_RoomTime Start");
                	}
                    // If enemies are present in a room whose clock had already ended, the master
                    // clears EndTimeSet locally so the clock runs again and a later clear sends a
                    // new end time.
                    if (MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount > 0 && MainNetwork.MyPlayerScript.Current_LevelSettings.StartTimeSet && MainNetwork.MyPlayerScript.Current_LevelSettings.EndTimeSet)
                    {
                        MainNetwork.MyPlayerScript.Current_LevelSettings.EndTimeSet = false;
                        print("EndTimeSet = false");
                    }
                    // When the room is cleared, the final RoomTimer is sent buffered to all, which
                    // sets EndTimeSet and RoomTimer everywhere and triggers the clear-time
                    // message.
                    if (MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount <= 0 && MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyWave >= MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyList.Count && MainNetwork.MyPlayerScript.Current_LevelSettings.StartTimeSet && !MainNetwork.MyPlayerScript.Current_LevelSettings.EndTimeSet)
                    {
                        MainNetwork._PhotonView.RPC("Set_RoomTimeEnd", PhotonTargets.AllBuffered, new object[]
                        {
                            MainNetwork.MyPlayerScript.Current_LevelSettings.Zpos,
                            MainNetwork.MyPlayerScript.Current_LevelSettings.RoomTimer
                        });
                        print("Set_RoomTime End");
                    }
                    // While the clock runs and the game is not paused, the master adds frame time
                    // to RoomTimer and pushes the current value once a second. For example,
                    // TimerToSendCurrentRoomTime at 0.02 after a 0.03 s frame drops below 0, so it
                    // is reset to 1 and an update goes out.
                    if (MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount > 0 && MainNetwork.MyPlayerScript.Current_LevelSettings.StartTimeSet && !MainNetwork.MyPlayerScript.Current_LevelSettings.EndTimeSet && !MainNetwork.GamePaused)
                    {
                        MainNetwork.MyPlayerScript.Current_LevelSettings.RoomTimer += Time.deltaTime;
                        this.TimerToSendCurrentRoomTime -= Time.deltaTime;
                        if (this.TimerToSendCurrentRoomTime <= 0f)
                        {
                            this.TimerToSendCurrentRoomTime = 1f;
                            MainNetwork._PhotonView.RPC("Set_RoomCurrentTime", PhotonTargets.All, new object[]
                            {
                                MainNetwork.MyPlayerScript.Current_LevelSettings.Zpos,
                                MainNetwork.MyPlayerScript.Current_LevelSettings.RoomTimer
                            });
                        }
                    }
                }

                // Every client shows a running total while the room clock runs: the summed whole
                // seconds in WorldTimerAll plus the live room timer, floored. For example, 125 +
                // 10.7 floors to 135, which is 2 minutes and 15 seconds and shows as 02:15.
                if (MainNetwork.MyPlayerScript.Current_LevelSettings.StartTimeSet && !MainNetwork.MyPlayerScript.Current_LevelSettings.EndTimeSet && MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount > 0)
                {
                    int totalSeconds = Mathf.FloorToInt(MainNetwork.WorldTimerAll + MainNetwork.MyPlayerScript.Current_LevelSettings.RoomTimer);
                    int minutes = Mathf.RoundToInt(Mathf.FloorToInt(totalSeconds / 60f));
                    int seconds = Mathf.FloorToInt(totalSeconds) - minutes * 60;
                    MainNetwork.WorldTimer = string.Format("{0:D2}:{1:D2}", minutes, seconds);
                }
            }

			//Check and set global variable "AllPlayersDead".
            if (MainNetwork.MyPlayer != null && LevelMaster.Level_ID != -1)
            {
                MainNetwork.AllPlayersDead = true;
                foreach (MyFunctions.PlayerComponents playerComponentsHealth in MainNetwork.PlayersComponents)
                {
                    if (!playerComponentsHealth._PhotonView.owner.IsInactive && PhotonNetwork.room.CustomProperties.ContainsKey(playerComponentsHealth._PhotonView.viewID.ToString() + "Health") && (int)PhotonNetwork.room.CustomProperties[playerComponentsHealth._PhotonView.viewID.ToString() + "Health"] > 0)
                    {
                        MainNetwork.AllPlayersDead = false;
                        break;
                    }
                }
                // SetDeathTime is armed while anyone lives and used up on the first frame with
                // everyone dead, so DeathTime is written once per wipe, in the same
                // comma-separated form that ResetGameOverStats uses for StartTime.
                if (!MainNetwork.AllPlayersDead)
                {
                    this.SetDeathTime = true;
                }
                if (MainNetwork.AllPlayersDead && this.SetDeathTime)
                {
                    this.SetDeathTime = false;
                    PlayerPrefs.SetString("DeathTime", DateTime.Now.Year.ToString() + "," + DateTime.Now.Month.ToString() + "," + DateTime.Now.Day.ToString() + "," + DateTime.Now.Hour.ToString() + "," + DateTime.Now.Minute.ToString() + "," + DateTime.Now.Second.ToString());
                }
            }
            else
            {
                // Without a local player or a loaded level, nobody is treated as dead.
                MainNetwork.AllPlayersDead = false;
            }

			//Revive players at 0 health once the room is cleared.
            if (!MainNetwork.AllPlayersDead && PhotonNetwork.isMasterClient && MainNetwork.MyPlayer != null && MainNetwork.MyPlayerScript.Current_LevelSettings != null && !MainNetwork.IsVillainScene && MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount <= 0 && MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyWave >= MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyList.Count)
            {
                foreach (MyFunctions.PlayerComponents playerComponentsRevive in MainNetwork.PlayersComponents)
                {
                    if ((int?)PhotonNetwork.room.CustomProperties[playerComponentsRevive._PhotonView.viewID.ToString() + "Health"] <= 0)
                    {
                        ExitGames.Client.Photon.Hashtable healthProperty = new ExitGames.Client.Photon.Hashtable();
                        healthProperty.Add(playerComponentsRevive._PhotonView.viewID.ToString() + "Health", 1);
                        PhotonNetwork.room.SetCustomProperties(healthProperty, null, false);
                        playerComponentsRevive._PhotonView.RPC("DoTeleportTo", PhotonTargets.All, new object[]
                        {
                            MainNetwork.MyPlayerScript.Current_LevelSettings.Portal.position
                        });
                    }
                }
            }

			//If all players are dead, the master client can confirm to restart the game.
            if (MainNetwork.AllPlayersDead && IngameGui.GameOverFade > 2f && PhotonNetwork.isMasterClient && MyInputManager.Input_ConfirmDown[0])
            {
                MainNetwork.GenerateLevel(false, true);
            }
            
        	//Reset the Nibble alive status once all players are dead.
            if (MainNetwork.AllPlayersDead)
            {
                if (this.NibbleSetDeath)
                {
                    this.NibbleSetDeath = false;
                    PlayerPrefs.SetInt("NibbleAlive", 0);
                    PlayerPrefs.Save();
                }
            }
            else
            {
                this.NibbleSetDeath = true;
            }
            
            //Spawn Level Enemies
            if (MainNetwork.Do_SpawnLevelEnemys)
            {
                MainNetwork.Do_SpawnLevelEnemys = false;
                if (PhotonNetwork.isMasterClient)
                {
                    this.SpawnLevelEnemys();
                }
            }

			//Follow the master client when it is in another room.
            if (!MainNetwork.FreeRoam && !PhotonNetwork.isMasterClient && MainNetwork.MyPlayer != null && MainNetwork.MasterClientPlayer != null && !LevelMaster.IsCurrentlyLoadingLevel && Mathf.Abs(MainNetwork.MyPlayer.position.z - MainNetwork.MasterClientPlayer.position.z) > 5f && !Portal.PlayerIsPorting_Fade)
            {
                LevelSettings myLevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(MainNetwork.MyPlayer.position.z / 100f) * 100];
                LevelSettings masterLevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(MainNetwork.MasterClientPlayer.position.z / 100f) * 100];
                // With both rooms known, the fade moves toward the master's position, with its
                // direction taken from the vector between the rooms. If only the master's room is
                // known and it has a portal, the player goes to that portal with no direction, and
                // otherwise to the master's position.
                if (myLevelSettings != null && masterLevelSettings != null && masterLevelSettings.Portal != null)
                {
                    Portal.PlayerIsPorting_Fade = true;
                    Cam._Cam_Script.StartCoroutine(Cam._Cam_Script.CamFade(MainNetwork.MasterClientPlayer.position, masterLevelSettings.Cam_Color, (masterLevelSettings.Level_Pos - myLevelSettings.Level_Pos).normalized));
                }
                else if (masterLevelSettings != null && masterLevelSettings.Portal != null)
                {
                    Portal.PlayerIsPorting_Fade = true;
                    Cam._Cam_Script.StartCoroutine(Cam._Cam_Script.CamFade(masterLevelSettings.Portal.position, masterLevelSettings.Cam_Color, Vector2.zero));
                }
                else if (masterLevelSettings != null)
                {
                    Portal.PlayerIsPorting_Fade = true;
                    Cam._Cam_Script.StartCoroutine(Cam._Cam_Script.CamFade(MainNetwork.MasterClientPlayer.position, masterLevelSettings.Cam_Color, Vector2.zero));
                }
            }

			//A standing local player can drop one of their coins, onto a nearby stack they dropped or as a new stack.
            if (MainNetwork.MyPlayer != null)
            {
                // Coin dropping for the four local slots. A drop press on an enabled slot, with no
                // horizontal input, acts for that slot's own living Player. The <viewID>Coins room
                // property is unboxed directly, so it must exist for any player who can press
                // drop.
                for (int pi = 0; pi < 4; pi++)
                {
                    if (MyInputManager.Input_DropCoinsDown[pi] && MainNetwork.LocalPlayersEnabled[pi] && MyInputManager.Input_MoveDir[pi].x == 0f)
                    {
                        foreach (MyFunctions.PlayerComponents dropper in MainNetwork.PlayersComponents)
                        {
                            if (dropper._PhotonView.isMine && dropper._Player.LocalPlayer == pi && !dropper._Player.isDead)
                            {
                                if ((int)PhotonNetwork.room.CustomProperties[dropper._PhotonView.viewID.ToString() + "Coins"] > 0)
                                {
                                    // Looks in a box of half-size 10x15x10 around the player on
                                    // the ItemPushColl layer for a MultCoins stack that this
                                    // player dropped and nobody has picked up; the first match is
                                    // used.
                                    Collider[] nearbyColliders = Physics.OverlapBox(dropper._Transform.position, new Vector3(10f, 15f, 10f), Quaternion.identity, LayerMask.GetMask(new string[]
                                    {
                                        "ItemPushColl"
                                    }));
                                    Transform ownCoinStack = null;
                                    for (int i = 0; i < nearbyColliders.Length; i++)
                                    {
                                        Collider collider = nearbyColliders[i];
                                        if (collider.gameObject.name.Contains("MultCoins") && collider.GetComponent<MultCoins>().DroppedByPlayerID == dropper._PhotonView.viewID && !collider.GetComponent<MultCoins>().IsPickedUp)
                                        {
                                            ownCoinStack = collider.transform;
                                            break;
                                        }
                                    }
                                    // With no own stack nearby, the master is asked to spawn a new
                                    // one-coin stack tagged with this player's view ID. The
                                    // player's coin property drops by one, and the squeeze
                                    // animation plays on all clients.
                                    if (ownCoinStack == null)
                                    {
                                        MainNetwork._PhotonView.RPC("DropCoinsB", PhotonTargets.MasterClient, new object[]
                                        {
                                            dropper._PhotonView.viewID,
                                            dropper._Transform.position,
                                            1
                                        });
                                        dropper._PhotonView.RPC("DoSqueeze", PhotonTargets.All, new object[]
                                        {
                                            2f
                                        });
                                        ExitGames.Client.Photon.Hashtable coinsProperty = new ExitGames.Client.Photon.Hashtable();
                                        coinsProperty.Add(dropper._PhotonView.viewID.ToString() + "Coins", (int)PhotonNetwork.room.CustomProperties[dropper._PhotonView.viewID.ToString() + "Coins"] - 1);
                                        PhotonNetwork.room.SetCustomProperties(coinsProperty, null, false);
                                    }
                                    else
                                    {
                                        // An existing stack instead gets one coin added on all
                                        // clients, with a flying-coin animation from the player to
                                        // the stack; the coin property again drops by one.
                                        ownCoinStack.GetComponent<PhotonView>().RPC("AddCoins", PhotonTargets.All, new object[]
                                        {
                                            1
                                        });
                                        dropper._PhotonView.RPC("DoSqueeze", PhotonTargets.All, new object[]
                                        {
                                            2f
                                        });
                                        ExitGames.Client.Photon.Hashtable coinsProperty = new ExitGames.Client.Photon.Hashtable();
                                        coinsProperty.Add(dropper._PhotonView.viewID.ToString() + "Coins", (int)PhotonNetwork.room.CustomProperties[dropper._PhotonView.viewID.ToString() + "Coins"] - 1);
                                        PhotonNetwork.room.SetCustomProperties(coinsProperty, null, false);
                                        MainNetwork._PhotonView.RPC("MultCoins_DropAnim", PhotonTargets.All, new object[]
                                        {
                                            dropper._Transform.position,
                                            ownCoinStack.position
                                        });
                                    }
                                }
                                else
                                {
                                    // With zero coins, a short "no coins!" message floats over the
                                    // player. The break ends the search after the first player
                                    // matching this slot, whether or not a coin was dropped.
                                    MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, new object[]
                                    {
                                        dropper._PhotonView.viewID,
                                        "no coins!",
                                        1f,
                                        false
                                    });
                                }
                                break;
                            }
                        }
                    }
                }
            }

            //Debug stuff.
            if (MainNetwork.Debug)
            {
                // Debug mode only: Delete on the master destroys enemies within 5 units of the
                // local player's z. It then sets the room's wave index to the wave count, so the
                // room counts as cleared once the enemy count falls to zero.
                if (Input.GetKeyDown(KeyCode.Delete) && PhotonNetwork.isMasterClient)
                {
                    foreach (GameObject levelObject in LevelMaster.LevelObjects)
                    {
                        if (levelObject != null && levelObject.GetComponent<EnemyVars>() && Mathf.Abs(levelObject.transform.position.z - MainNetwork.MyPlayer.position.z) < 5f)
                        {
                            PhotonNetwork.Destroy(levelObject);
                        }
                    }
                    LevelSettings myLevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(MainNetwork.MyPlayer.position.z / 100f) * 100];
                    myLevelSettings.EnemyWave = myLevelSettings.EnemyList.Count;
                }
            }
		}
	}

    /// <summary>
    /// Master only; calls on other clients do nothing. A reset generation first writes Level -1 and
    /// Seed 0 along with the next LevelIndex. The given seed is then written to the room, and a
    /// normal generation follows, which reads Seed from the room properties when the index is 0.
    /// </summary>
    public static void ChangeSeed(int _Seed)
    {
        if (PhotonNetwork.isMasterClient)
        {
            MainNetwork.GenerateLevel(true, true);
            ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
            hashtable.Add("Seed", _Seed);
            PhotonNetwork.room.SetCustomProperties(hashtable, null, false);
            MainNetwork.GenerateLevel(true, false);
        }
    }

    /// <summary>
    /// Master only. Builds one hashtable of room properties and sends it in a single
    /// SetCustomProperties call. LoadNextLevel advances LevelIndex, ResetGame writes Level -1 and
    /// Seed 0, and otherwise Level is Seed plus LevelIndex. A pending continue overrides these
    /// values with the saved run.
    /// </summary>
    public static void GenerateLevel(bool LoadNextLevel, bool ResetGame)
    {
        if (PhotonNetwork.isMasterClient)
        {
            ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
            if (LoadNextLevel)
            {
                // The first level of a room sets LevelIndex 0 and a PlayerCount summed from every
                // client's <ID>LocalPlayerCount, written in OnJoinedRoom. One client with two
                // local players and one with a single player gives 3. Each key is unboxed
                // directly, so it must exist for every client in the list.
                if (!PhotonNetwork.room.CustomProperties.ContainsKey("LevelIndex"))
                {
                    hashtable.Add("LevelIndex", 0);
                    int playerCount = 0;
                    foreach (PhotonPlayer photonPlayer in PhotonNetwork.playerList)
                    {
                        playerCount += (int)PhotonNetwork.room.CustomProperties[photonPlayer.ID.ToString() + "LocalPlayerCount"];
                    }
                    hashtable.Add("PlayerCount", playerCount);
                }
                else
                {
                    // Later levels add one to the stored LevelIndex.
                    hashtable.Add("LevelIndex", (int)PhotonNetwork.room.CustomProperties["LevelIndex"] + 1);
                }
            }
            if (!ResetGame)
            {
                // At LevelIndex 0, an existing room Seed, such as one written by ChangeSeed, is
                // kept. Otherwise a new seed is a random 0 to 99998 plus the hundredths of a
                // second since startup. Level is Seed plus LevelIndex, so Seed 5000 at LevelIndex
                // 2 gives Level 5002, and every level of a run comes from one seed.
                if ((int)hashtable["LevelIndex"] == 0)
                {
                    if (PhotonNetwork.room.CustomProperties.ContainsKey("Seed"))
                    {
                        hashtable.Add("Seed", (int)PhotonNetwork.room.CustomProperties["Seed"]);
                        hashtable.Add("Level", (int)PhotonNetwork.room.CustomProperties["Seed"] + (int)hashtable["LevelIndex"]);
                    }
                    else
                    {
                        hashtable.Add("Seed", UnityEngine.Random.Range(0, 99999) + Mathf.RoundToInt(Time.realtimeSinceStartup * 100f));
                        hashtable.Add("Level", (int)hashtable["Seed"] + (int)hashtable["LevelIndex"]);
                    }
                }
                else
                {
                    // Later levels reuse the Seed already in the room, so it must have been
                    // written by an earlier generation.
                    hashtable.Add("Level", (int)PhotonNetwork.room.CustomProperties["Seed"] + (int)hashtable["LevelIndex"]);
                }
            }
            else
            {
                hashtable.Add("Level", -1);
                hashtable.Add("Seed", 0);
            }
            // Continuing a saved run replaces LevelIndex, Level and Seed with saved values and
            // adds the saved streak, run modifiers, item list, health, coins, bombs and pickups as
            // room properties. Each CorruptData slot is only added when its saved value is 0 or
            // more; -1 stands for an empty slot.
            if (MainNetwork.DoContinue)
            {
                hashtable.Add("Continue", true);
                hashtable["LevelIndex"] = ES3.Load<int>("Continue_LevelIndex", 0, MainNetwork._ES3Settings);
                hashtable["Level"] = ES3.Load<int>("Continue_Level", 0, MainNetwork._ES3Settings);
                hashtable["Seed"] = ES3.Load<int>("Continue_Seed", 0, MainNetwork._ES3Settings);
                hashtable.Add("WinStreak", ES3.Load<int>("Continue_WinStreak", 0, MainNetwork._ES3Settings));
                if (ES3.Load<bool>("Continue_RandomEnemies2", false, MainNetwork._ES3Settings))
                {
                    hashtable.Add("RandomEnemies", true);
                }
                if (ES3.Load<bool>("Continue_GlitchesOnly2", false, MainNetwork._ES3Settings))
                {
                    hashtable.Add("GlitchesOnly", true);
                }
                if (ES3.Load<bool>("Continue_YourFavoriteEnemy2", false, MainNetwork._ES3Settings))
                {
                    hashtable.Add("YourFavoriteEnemy", true);
                }
                hashtable.Add("Continue_ItemList", ES3.Load<short[]>("Continue_ItemList", new short[0], MainNetwork._ES3Settings));
                if (ES3.Load<int>("Continue_CorruptData_1", -1, MainNetwork._ES3Settings) >= 0)
                {
                    hashtable.Add("CorruptData_1", ES3.Load<int>("Continue_CorruptData_1", -1, MainNetwork._ES3Settings));
                }
                if (ES3.Load<int>("Continue_CorruptData_2", -1, MainNetwork._ES3Settings) >= 0)
                {
                    hashtable.Add("CorruptData_2", ES3.Load<int>("Continue_CorruptData_2", -1, MainNetwork._ES3Settings));
                }
                if (ES3.Load<int>("Continue_CorruptData_3", -1, MainNetwork._ES3Settings) >= 0)
                {
                    hashtable.Add("CorruptData_3", ES3.Load<int>("Continue_CorruptData_3", -1, MainNetwork._ES3Settings));
                }
                hashtable.Add("Continue_Health", ES3.Load<int>("Continue_Health", 0, MainNetwork._ES3Settings));
                hashtable.Add("Continue_HealthMax", ES3.Load<int>("Continue_HealthMax", 0, MainNetwork._ES3Settings));
                hashtable.Add("Continue_Coins", ES3.Load<int>("Continue_Coins", 0, MainNetwork._ES3Settings));
                hashtable.Add("Continue_Bombs", ES3.Load<int>("Continue_Bombs", 0, MainNetwork._ES3Settings));
                hashtable.Add("Continue_CorruptPickupList", ES3.Load<string[]>("Continue_CorruptPickupList", new string[0], MainNetwork._ES3Settings));
                // The saved play time is rebuilt from its days, hours, minutes and seconds and
                // kept in a static field rather than sent to the room.
                MainNetwork.Continue_TimeInterval = new TimeSpan(ES3.Load<int>("Continue_TimeInterval_Days", 0, MainNetwork._ES3Settings), ES3.Load<int>("Continue_TimeInterval_Hours", 0, MainNetwork._ES3Settings), ES3.Load<int>("Continue_TimeInterval_Minutes", 0, MainNetwork._ES3Settings), ES3.Load<int>("Continue_TimeInterval_Seconds", 0, MainNetwork._ES3Settings));
            }
            // The continue request is used up on every master call, applied or not, and Continue2
            // in the save is set to 0.
            MainNetwork.DoContinue = false;
            ES3.Save<int>("Continue2", 0, MainNetwork._ES3Settings);
            PhotonNetwork.room.SetCustomProperties(hashtable, null, false);
        }
    }

    /// <summary>
    /// Adds val to a PlayerPrefs counter that starts at 0 when absent; Jumps at 4 with val 1
    /// becomes 5.
    /// </summary>
    public static void GameOverStats(string stat, int val)
    {
        PlayerPrefs.SetInt(stat, PlayerPrefs.GetInt(stat, 0) + val);
    }

    /// <summary>
    /// Starts a fresh stat run: StartTime is stamped in the comma-separated date format, DeathTime
    /// is copied from it until a wipe stamps it again in Update, and every counter is zeroed.
    /// PlayerPrefs.Save is not called here.
    /// </summary>
    public static void ResetGameOverStats()
    {
        PlayerPrefs.SetString("StartTime", DateTime.Now.Year.ToString() + "," + DateTime.Now.Month.ToString() + "," + DateTime.Now.Day.ToString() + "," + DateTime.Now.Hour.ToString() + "," + DateTime.Now.Minute.ToString() + "," + DateTime.Now.Second.ToString());
        PlayerPrefs.SetString("DeathTime", PlayerPrefs.GetString("StartTime"));
        PlayerPrefs.SetInt("LevelsAdvanced", 0);
        PlayerPrefs.SetInt("EnemiesDefeated", 0);
        PlayerPrefs.SetInt("ItemsAquired", 0);
        PlayerPrefs.SetInt("CoinsCollected", 0);
        PlayerPrefs.SetInt("HeartsRegained", 0);
        PlayerPrefs.SetInt("BombsUsed", 0);
        PlayerPrefs.SetInt("Jumps", 0);
        PlayerPrefs.SetInt("LavaBaths", 0);
        PlayerPrefs.SetInt("TimesRevived", 0);
        PlayerPrefs.SetInt("ShotsFired", 0);
        PlayerPrefs.SetInt("DamageDealt", 0);
    }

    /// <summary>
    /// Publishes how many of the four local slots are enabled as &lt;PlayerID&gt;LocalPlayerCount,
    /// the key GenerateLevel sums into PlayerCount. It also stores the room name in PlayerPrefs;
    /// OnLeftRoom clears that name.
    /// </summary>
    private void OnJoinedRoom()
    {
        int localPlayerCount = 0;
        foreach (bool playerEnabled in MainNetwork.LocalPlayersEnabled)
        {
            if (playerEnabled)
            {
                localPlayerCount++;
            }
        }
        ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
        hashtable.Add(PhotonNetwork.player.ID.ToString() + "LocalPlayerCount", localPlayerCount);
        PhotonNetwork.room.SetCustomProperties(hashtable, null, false);
        PlayerPrefs.SetString("ConnectedRoom", PhotonNetwork.room.Name);
    }

    private void OnLeftRoom()
    {
        PlayerPrefs.SetString("ConnectedRoom", string.Empty);
    }

    /// <summary>
    /// Writes SuddenRoomDisconnect only if the room last held more than one client. The value uses
    /// the comma format Awake parses, and PlayerPrefs is saved at once so the record survives
    /// quitting.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (MainNetwork.SuddenRoomDisconnect_PlayerCount > 1)
        {
            PlayerPrefs.SetString("SuddenRoomDisconnect", DateTime.Now.Year.ToString() + "," + DateTime.Now.Month.ToString() + "," + DateTime.Now.Day.ToString() + "," + DateTime.Now.Hour.ToString() + "," + DateTime.Now.Minute.ToString() + "," + DateTime.Now.Second.ToString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Makes the same record when the connection is lost.
    /// </summary>
    private void OnConnectionFail()
    {
        if (MainNetwork.SuddenRoomDisconnect_PlayerCount > 1)
        {
            PlayerPrefs.SetString("SuddenRoomDisconnect", DateTime.Now.Year.ToString() + "," + DateTime.Now.Month.ToString() + "," + DateTime.Now.Day.ToString() + "," + DateTime.Now.Hour.ToString() + "," + DateTime.Now.Minute.ToString() + "," + DateTime.Now.Second.ToString());
            PlayerPrefs.Save();
        }
    }

    private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
    }

    /// <summary>
    /// On the master, any room property change requests a SpawnLevelEnemys pass on the next Update,
    /// including changes to the &lt;viewID&gt;CurrentLevel entries that the pass reads.
    /// </summary>
    private void OnPhotonCustomRoomPropertiesChanged()
    {
        if (PhotonNetwork.isMasterClient)
        {
            MainNetwork.Do_SpawnLevelEnemys = true;
        }
    }

    /// <summary>
    /// Maps a linear 0 to 1 volume onto mixer decibels along a square-root curve: 1 gives 0 dB,
    /// 0.25 gives (1 - 0.5) * -80 = -40 dB, and 0 gives -80 dB. The group name must match an
    /// exposed parameter of the mixer.
    /// </summary>
    public static void SetVolume(string _group, float _vol)
    {
        _vol = (1f - Mathf.Sqrt(_vol)) * -80f;
        MainNetwork._AudioMixer.SetFloat(_group, _vol);
    }

    /// <summary>
    /// Reverses SetVolume and rounds to two decimals: -40 dB gives -40 / -80 - 1 = -0.5, which
    /// negates to 0.5 and squares to 0.25.
    /// </summary>
    public static float GetVolume(string _group)
    {
        float volume = 0f;
        MainNetwork._AudioMixer.GetFloat(_group, out volume);
        volume = Mathf.Pow(-(volume / -80f - 1f), 2f);
        volume = Mathf.Round(volume * 100f) / 100f;
        return volume;
    }

    /// <summary>
    /// Turns on local level objects whose room is within 5 of the player's z, using the object's z
    /// rounded to the nearest 100, and turns the rest off. An object at z 198 rounds to 200 and
    /// stays on for a player at 200. Destroyed entries are removed in place, with i and count
    /// stepped back so the next element is not skipped.
    /// </summary>
    public static void SetLevelObjectsActive()
    {
        int count = LevelMaster.LocalLevelObjects.Count;
        float z = MainNetwork.MyPlayer.transform.position.z;
        for (int i = 0; i < count; i++)
        {
            if (LevelMaster.LocalLevelObjects[i] != null)
            {
                if (Mathf.Abs(Mathf.Round(LevelMaster.LocalLevelObjects[i].transform.position.z / 100f) * 100f - z) < 5f)
                {
                    LevelMaster.LocalLevelObjects[i].SetActive(true);
                }
                else
                {
                    LevelMaster.LocalLevelObjects[i].SetActive(false);
                }
            }
            else
            {
                LevelMaster.LocalLevelObjects.RemoveAt(i);
                count--;
                i--;
            }
        }
    }

    /// <summary>
    /// Master-side pass over every loaded room. A room someone stands in gets its next enemy wave
    /// once the current wave is gone, and a fully cleared room gets its rewards once. Results reach
    /// other clients through scene-object instantiation and buffered RPCs keyed by the room's
    /// rounded z.
    /// </summary>
    private void SpawnLevelEnemys()
    {
        // Collects the distinct <viewID>CurrentLevel room properties. The golden amulet is only
        // checked for the player who first adds a room to the list, so a second player in the same
        // room does not set anyGoldenAmulet.
        bool anyGoldenAmulet = false;
        List<Vector2> playerLevels = new List<Vector2>();
        foreach (MyFunctions.PlayerComponents playerComponents in MainNetwork.PlayersComponents)
        {
            if (PhotonNetwork.room.CustomProperties.ContainsKey(playerComponents._PhotonView.viewID.ToString() + "CurrentLevel") && !playerLevels.Contains((Vector2)PhotonNetwork.room.CustomProperties[playerComponents._PhotonView.viewID.ToString() + "CurrentLevel"]))
            {
                playerLevels.Add((Vector2)PhotonNetwork.room.CustomProperties[playerComponents._PhotonView.viewID.ToString() + "CurrentLevel"]);
                if (playerComponents._Player._PlayerStats.GoldenAmulet)
                {
                    anyGoldenAmulet = true;
                }
            }
        }
        // The children of LevelMaster._Transform are the loaded rooms, and each one is read as a
        // LevelSettings.
        foreach (object obj in LevelMaster._Transform)
        {
            Transform levelTransform = (Transform)obj;
            LevelSettings levelSettings = levelTransform.GetComponent<LevelSettings>();
            if (playerLevels.Contains(levelSettings.Level_Pos) && !levelSettings.DontAutoSpawnEnemies)
            {
                bool waveEnemyAlive = false;
                // waveEnemyAlive is true when any entry of the current wave still holds a live
                // GameObject; a destroyed Unity object compares equal to null, so a killed enemy
                // no longer counts.
                if (levelSettings.EnemyWave >= 0 && levelSettings.EnemyWave < levelSettings.EnemyList.Count)
                {
                    foreach (Hashtable enemyEntry in levelSettings.EnemyList[levelSettings.EnemyWave])
                    {
                        if ((GameObject)enemyEntry["GameObject"] != null)
                        {
                            waveEnemyAlive = true;
                        }
                    }
                }
                // EnemyWave -1 means no wave has spawned yet. The wave advances while the index is
                // below the wave count, either when the current wave is gone or when
                // DoSpawnNextWave is 1. That value is then moved to 2, so the forced advance
                // happens once.
                if (levelSettings.EnemyWave < levelSettings.EnemyList.Count || levelSettings.EnemyWave == -1)
                {
                    if (!waveEnemyAlive || levelSettings.DoSpawnNextWave == 1)
                    {
                        if (levelSettings.DoSpawnNextWave == 1)
                        {
                            levelSettings.DoSpawnNextWave = 2;
                        }
                        // After the increment, an index equal to the wave count spawns nothing and
                        // only marks the waves as done, which the clear and reward checks rely on.
                        levelSettings.EnemyWave++;
                        if (levelSettings.EnemyWave < levelSettings.EnemyList.Count)
                        {
                            foreach (Hashtable enemyEntry in levelSettings.EnemyList[levelSettings.EnemyWave])
                            {
                                List<object> enemyOptions = new List<object>();
                                enemyOptions.Add("EnemyID:" + enemyEntry["EnemyID"].ToString());
                                // Enemies of the first wave appear after 2.1 s, and those of later
                                // waves after 3 s.
                                if (levelSettings.EnemyWave == 0)
                                {
                                    enemyOptions.Add("SpawnDelay:2.1");
                                }
                                else
                                {
                                    enemyOptions.Add("SpawnDelay:3");
                                }
                                // With a golden amulet in play, each enemy has a 1% chance of a 16
                                // s golden timer; lavabeast and snake are excluded after
                                // lowercasing the name.
                                if (anyGoldenAmulet && UnityEngine.Random.value <= 0.01f && ((string)enemyEntry["Name"]).ToLower() != "lavabeast" && ((string)enemyEntry["Name"]).ToLower() != "snake")
                                {
                                    enemyOptions.Add("GoldenAmulet_Timer:16");
                                }
                                // The StrongerEnemies or PloppingEnemies glitch, or the room-wide
                                // GlitchesOnly property, gives each enemy a 50% chance of that
                                // option. The stronger option also excludes runningbombdude and
                                // worm, compared without lowercasing.
                                if ((levelSettings.Glitch == "StrongerEnemies" || PhotonNetwork.room.CustomProperties.ContainsKey("GlitchesOnly")) && (UnityEngine.Random.value <= 0.5f && (string)enemyEntry["Name"] != "runningbombdude" && (string)enemyEntry["Name"] != "worm"))
                                {
                                    enemyOptions.Add("StrongerEnemy");
                                }
                                if ((levelSettings.Glitch == "PloppingEnemies" || PhotonNetwork.room.CustomProperties.ContainsKey("GlitchesOnly")) && UnityEngine.Random.value <= 0.5f)
                                {
                                    enemyOptions.Add("PloppingEnemy");
                                }
                                // Later waves skip any enemy whose spawn point lies within 15
                                // units of this client's player or its last stable position; the
                                // first wave always spawns in full.
                                if (levelSettings.EnemyWave == 0 || (Vector2.Distance((Vector2)MainNetwork.MyPlayer.position, (Vector2)(Vector3)enemyEntry["Pos"]) > 15f && Vector2.Distance((Vector2)MainNetwork.MyPlayerScript.LastStablePos, (Vector2)(Vector3)enemyEntry["Pos"]) > 15f))
                                {
                                    PhotonNetwork.InstantiateSceneObject((string)enemyEntry["Name"], (Vector3)enemyEntry["Pos"], Quaternion.identity, 0, enemyOptions.ToArray());
                                }
                            }
                        }
                        // ExtraEnemyWave glitch rooms show the particle effect on all clients for
                        // each wave after the first that really has enemies.
                        if (levelSettings.Glitch == "ExtraEnemyWave" && levelSettings.EnemyWave > 0 && levelSettings.EnemyWave < levelSettings.EnemyList.Count)
                        {
                            MainNetwork._PhotonView.RPC("DoExtraEnemyWaveParticles", PhotonTargets.All, new object[]
                            {
                                Mathf.RoundToInt(levelTransform.position.z)
                            });
                        }
                        // The new wave index is sent buffered, so all clients and late joiners
                        // agree on it.
                        MainNetwork._PhotonView.RPC("SpawnLevelEnemys_SetEnemyWave", PhotonTargets.AllBuffered, new object[]
                        {
                            Mathf.RoundToInt(levelTransform.position.z),
                            levelSettings.EnemyWave
                        });
                        // When Twitch.IsActive is set, a room's first wave also calls
                        // Twitch.AddMoreEnemies with that room's Zpos.
                        if (Twitch.IsActive && levelSettings.EnemyWave == 0 && levelSettings.EnemyWave < levelSettings.EnemyList.Count)
                        {
                            Twitch.AddMoreEnemies(levelSettings.Zpos);
                        }
                    }
                }
                // Rewards spawn once per room, when all waves are done and no enemies remain; the
                // buffered RPC further down then sets RewardsSpawned everywhere.
                if (levelSettings.EnemyWave >= levelSettings.EnemyList.Count && levelSettings.EnemyCount <= 0 && !levelSettings.RewardsSpawned)
                {
                    if (!levelSettings.IsSpecialRoom)
                    {
                        // Each reward takes the unused enemy spawn point closest to the room
                        // portal. rewardPos starts at 9999,9999 so any real point is closer, and
                        // it stays there when every point is already taken.
                        List<Vector2> rewardPositions = new List<Vector2>();
                        foreach (Hashtable reward in levelSettings.RewardsList)
                        {
                            Vector2 rewardPos = new Vector2(9999f, 9999f);
                            foreach (Vector2 spawnPoint in levelSettings.EnemySpawnPoints)
                            {
                                if (Vector2.Distance(levelSettings.Portal.position, spawnPoint) < Vector2.Distance(levelSettings.Portal.position, rewardPos) && !rewardPositions.Contains(spawnPoint))
                                {
                                    rewardPos = spawnPoint;
                                }
                            }
                            rewardPositions.Add(rewardPos);
                            if (reward.ContainsKey("Item"))
                            {
                                // Seeding from Level_ID and the position makes the chest choice
                                // repeatable for the same level and spot; the generator is
                                // reseeded from real time in milliseconds afterwards.
                                UnityEngine.Random.InitState(LevelMaster.Level_ID + Mathf.RoundToInt(rewardPos.x + rewardPos.y + levelTransform.position.z));
                                List<object> chestOptions = new List<object>();
                                float chestRoll = UnityEngine.Random.value;
                                // Up to LevelIndex 3, a roll of 0.9 or less gives a small chest,
                                // and from LevelIndex 4 on, 0.6 or less. Small chests cost 20
                                // (70%) or 15, rolls up to 0.99 give a medium chest at 25, and the
                                // rest give a large chest at 40. A roll of 0.95 at LevelIndex 5
                                // gives a medium chest.
                                if ((LevelMaster.LevelIndex <= 3 && chestRoll <= 0.9f) || (LevelMaster.LevelIndex > 3 && chestRoll <= 0.6f))
                                {
                                    if (UnityEngine.Random.value <= 0.7f)
                                    {
                                        chestOptions.Add("Cost:20");
                                    }
                                    else
                                    {
                                        chestOptions.Add("Cost:15");
                                    }
                                    // With the GlitchChests room property set, a small chest gets
                                    // the glitch option 35% of the time.
                                    if (PhotonNetwork.room.CustomProperties.ContainsKey("GlitchChests") && UnityEngine.Random.value <= 0.35f)
                                    {
                                        chestOptions.Add("GlitchChests");
                                    }
                                    PhotonNetwork.InstantiateSceneObject("ChestSmall", new Vector3(rewardPos.x, rewardPos.y, Mathf.RoundToInt(levelTransform.position.z)), Quaternion.identity, 0, chestOptions.ToArray());
                                }
                                else if (chestRoll <= 0.99f)
                                {
                                    chestOptions.Add("Cost:25");
                                    PhotonNetwork.InstantiateSceneObject("ChestMedium", new Vector3(rewardPos.x, rewardPos.y, Mathf.RoundToInt(levelTransform.position.z)), Quaternion.identity, 0, chestOptions.ToArray());
                                }
                                else
                                {
                                    chestOptions.Add("Cost:40");
                                    PhotonNetwork.InstantiateSceneObject("ChestLarge", new Vector3(rewardPos.x, rewardPos.y, Mathf.RoundToInt(levelTransform.position.z)), Quaternion.identity, 0, chestOptions.ToArray());
                                }
                                UnityEngine.Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000f));
                            }
                        }
                        // Up to LevelIndex 5, each player in this room may get a personal coin
                        // stack. Seeded per level and room, a 15% roll forces it; otherwise the
                        // player must not have taken damage. The spawn point closest to the portal
                        // that no reward used is chosen, and 2 to 7 coins spawn (Range excludes 8)
                        // if a point was found and either a 20% roll or the forced roll passes.
                        if (LevelMaster.LevelIndex <= 5)
                        {
                            foreach (MyFunctions.PlayerComponents playerComponents in MainNetwork.PlayersComponents)
                            {
                                // Comparing through Vector2? means a player without a CurrentLevel
                                // property gives null, which does not match.
                                if ((Vector2?)PhotonNetwork.room.CustomProperties[playerComponents._PhotonView.viewID.ToString() + "CurrentLevel"] == levelSettings.Level_Pos)
                                {
                                    UnityEngine.Random.InitState(LevelMaster.Level_ID + Mathf.RoundToInt(levelSettings.Level_Pos.x + levelSettings.Level_Pos.y + levelTransform.position.z));
                                    bool forceCoins = false;
                                    if (UnityEngine.Random.value < 0.15f)
                                    {
                                        forceCoins = true;
                                    }
                                    if (!playerComponents._Player.HasTakenDamage || forceCoins)
                                    {
                                        Vector2 coinPos = new Vector2(9999f, 9999f);
                                        foreach (Vector2 spawnPoint in levelSettings.EnemySpawnPoints)
                                        {
                                            if (!rewardPositions.Contains(spawnPoint) && Vector2.Distance(levelSettings.Portal.position, spawnPoint) < Vector2.Distance(levelSettings.Portal.position, coinPos))
                                            {
                                                coinPos = spawnPoint;
                                            }
                                        }
                                        if (coinPos.y < 9999f && (UnityEngine.Random.value <= 0.2f || forceCoins))
                                        {
                                            List<object> coinOptions = new List<object>();
                                            coinOptions.Add("CoinCount:" + UnityEngine.Random.Range(2, 8).ToString());
                                            coinOptions.Add("OnlyForPlayerID:" + playerComponents._PhotonView.viewID.ToString());
                                            GameObject coinStack = PhotonNetwork.InstantiateSceneObject("MultCoins", new Vector3(coinPos.x, coinPos.y, Mathf.RoundToInt(levelTransform.position.z)), Quaternion.identity, 0, coinOptions.ToArray());
                                        }
                                    }
                                    UnityEngine.Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000f));
                                }
                            }
                        }
                        // Marks the rewards as spawned on all clients and records the room in the
                        // map's secret-taken set.
                        MainNetwork._PhotonView.RPC("SpawnLevelEnemys_SetRewardsSpawned", PhotonTargets.AllBuffered, new object[]
                        {
                            Mathf.RoundToInt(levelTransform.position.z)
                        });
                        MainNetwork._PhotonView.RPC("Set_SomeSecretTaken", PhotonTargets.AllBuffered, new object[]
                        {
                            Mathf.RoundToInt(levelTransform.position.z)
                        });
                    }
                    // In a boss room the reward only comes if LevelIndex is below the room
                    // property UnlockedMaxWorld. Otherwise the whole method returns here, so rooms
                    // after this one are skipped in this pass.
                    if (levelSettings.IsSpecialRoom && levelSettings.Event == "Boss")
                    {
                        if (LevelMaster.LevelIndex >= (int)PhotonNetwork.room.CustomProperties["UnlockedMaxWorld"])
                        {
                            return;
                        }
                        // The chest goes 17 units right of the ground under the boss portal (a ray
                        // down of up to 30), then drops onto the ground there with a ray from 100
                        // above reaching 200 down; a missed ray keeps the position from before.
                        Vector3 chestPos = levelSettings.Portal_Boss.position;
                        RaycastHit raycastHit;
                        if (Physics.Raycast(levelSettings.Portal_Boss.position, Vector3.down, out raycastHit, 30f, LayerMask.GetMask(new string[]
                        {
                            "Default"
                        })))
                        {
                            chestPos = raycastHit.point + Vector3.up * 0.5f + Vector3.right * 17f;
                        }
                        if (Physics.Raycast(chestPos + Vector3.up * 100f, Vector3.down, out raycastHit, 200f, LayerMask.GetMask(new string[]
                        {
                            "Default"
                        })))
                        {
                            chestPos = raycastHit.point + Vector3.up * 0.5f;
                        }
                        // Clear time is the floored RoomTimer of every finished normal room plus
                        // the boss room's own timer, sent as a message. If the boss room clock
                        // never started, the time counts as 99999, which can only reach the plain
                        // roll.
                        int totalClearTime = 0;
                        foreach (object otherLevel in LevelMaster._Transform)
                        {
                            LevelSettings otherLevelSettings = ((Transform)otherLevel).GetComponent<LevelSettings>();
                            if (!otherLevelSettings.IsSpecialRoom && otherLevelSettings.StartTimeSet && otherLevelSettings.EndTimeSet)
                            {
                                totalClearTime += Mathf.FloorToInt(otherLevelSettings.RoomTimer);
                            }
                        }
                        if (levelSettings.StartTimeSet)
                        {
                            totalClearTime += Mathf.FloorToInt(levelSettings.RoomTimer);
                            print("TimeNeededToReachAndBeatBoss " + totalClearTime.ToString());
                            MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, new object[]
                            {
                                MainNetwork.MyPlayerPhotonView.viewID,
                                "total clear time: " + totalClearTime.ToString() + " seconds!",
                                1f,
                                false
                            });
                        }
                        else
                        {
                            totalClearTime = 99999;
                        }
                        // Seeded with Level_ID, so the same level rolls the same chest. 150 s or
                        // less forces a large chest; a roll over 0.3 with 300 s or less becomes
                        // 0.4 (medium) half the time; EvilBat forces large. So 200 s, a roll of
                        // 0.8 and a second roll of 0.3 give 0.4, a medium chest. Rolls above 0.7
                        // give two small chests 3 units to either side.
                        UnityEngine.Random.InitState(LevelMaster.Level_ID);
                        float chestRoll = UnityEngine.Random.value;
                        if (totalClearTime <= 150)
                        {
                            chestRoll = 0f;
                        }
                        if (chestRoll > 0.3f && totalClearTime <= 300 && UnityEngine.Random.value <= 0.5f)
                        {
                            chestRoll = 0.4f;
                        }
                        if (PhotonNetwork.room.CustomProperties.ContainsKey("EvilBat"))
                        {
                            chestRoll = 0f;
                        }
                        if (chestRoll <= 0.3f)
                        {
                            List<object> chestOptions = new List<object>();
                            PhotonNetwork.InstantiateSceneObject("ChestLarge", chestPos, Quaternion.identity, 0, chestOptions.ToArray());
                        }
                        else if (chestRoll <= 0.7f)
                        {
                            List<object> chestOptions = new List<object>();
                            PhotonNetwork.InstantiateSceneObject("ChestMedium", chestPos, Quaternion.identity, 0, chestOptions.ToArray());
                        }
                        else
                        {
                            List<object> chestOptions = new List<object>();
                            PhotonNetwork.InstantiateSceneObject("ChestSmall", chestPos + Vector3.right * 3f, Quaternion.identity, 0, chestOptions.ToArray());
                            PhotonNetwork.InstantiateSceneObject("ChestSmall", chestPos - Vector3.right * 3f, Quaternion.identity, 0, chestOptions.ToArray());
                        }
                        // As for normal rooms, the rewards are marked spawned and the room goes
                        // into the secret-taken set, both buffered.
                        MainNetwork._PhotonView.RPC("SpawnLevelEnemys_SetRewardsSpawned", PhotonTargets.AllBuffered, new object[]
                        {
                            Mathf.RoundToInt(levelTransform.position.z)
                        });
                        MainNetwork._PhotonView.RPC("Set_SomeSecretTaken", PhotonTargets.AllBuffered, new object[]
                        {
                            Mathf.RoundToInt(levelTransform.position.z)
                        });
                        // Reseeds from real time so the seeded boss roll does not carry into later
                        // random calls.
                        UnityEngine.Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000f));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rooms are matched by z within 5 of Zpos; rooms sit 100 apart, so this picks one room.
    /// </summary>
    [PunRPC]
    private void SpawnLevelEnemys_SetEnemyWave(int Zpos, int EnemyWave)
    {
        foreach (object obj in LevelMaster._Transform)
        {
            if (Mathf.Abs(((Transform)obj).position.z - Zpos) < 5f)
            {
                ((Transform)obj).GetComponent<LevelSettings>().EnemyWave = EnemyWave;
            }
        }
    }

    /// <summary>
    /// Setting RewardsSpawned keeps SpawnLevelEnemys from placing the same room's rewards twice.
    /// </summary>
    [PunRPC]
    private void SpawnLevelEnemys_SetRewardsSpawned(int Zpos)
    {
        foreach (object obj in LevelMaster._Transform)
        {
            if (Mathf.Abs(((Transform)obj).position.z - Zpos) < 5f)
            {
                ((Transform)obj).GetComponent<LevelSettings>().RewardsSpawned = true;
            }
        }
    }

    /// <summary>
    /// Adds the matched room's Level_Pos to the map's secret-taken set; sent buffered, it also
    /// replays for late joiners.
    /// </summary>
    [PunRPC]
    private void Set_SomeSecretTaken(int Zpos)
    {
        foreach (object obj in LevelMaster._Transform)
        {
            if (Mathf.Abs(((Transform)obj).position.z - Zpos) < 5f)
            {
                IngameGui.LevelArray_SomeSecretTaken_Hash.Add(((Transform)obj).GetComponent<LevelSettings>().Level_Pos);
            }
        }
    }

    /// <summary>
    /// Counts the clear for stats and challenges. Then, for each locally owned player with an
    /// active item on a per-room cooldown that is below its maximum, it adds one charge and
    /// publishes both the charge and the maximum under that item's ID.
    /// </summary>
    [PunRPC]
    private void RoomCleared()
    {
        MainNetwork.RoomsCleared++;
        ChallengesManager.AddState("RoomsCleared", 1);
        foreach (MyFunctions.PlayerComponents playerComponents in MainNetwork.PlayersComponents)
        {
            if (playerComponents._PhotonView.isMine && playerComponents._Player._PlayerStats.CurrentActiveItem != string.Empty && playerComponents._Player.ActiveItemCooldownType == "Rooms" && playerComponents._Player.ActiveItemCooldown < playerComponents._Player.ActiveItemCooldownMax)
            {
                playerComponents._Player.ActiveItemCooldown++;
                ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
                hashtable.Add("ActiveItemCD" + playerComponents._Player._PlayerStats.CurrentActiveItemID.ToString(), playerComponents._Player.ActiveItemCooldown);
                hashtable.Add("ActiveItemCDMax" + playerComponents._Player._PlayerStats.CurrentActiveItemID.ToString(), playerComponents._Player.ActiveItemCooldownMax);
                PhotonNetwork.room.SetCustomProperties(hashtable, null, false);
            }
        }
    }

    /// <summary>
    /// Sent by the master from Set_RoomTimeEnd. It waits 0.6 s, then reports the clear time to
    /// challenges only if the local player's current room still has no enemies.
    /// </summary>
    [PunRPC]
    private IEnumerator Set_RoomTime_RoomClearedMsg(int _Seconds)
    {
        yield return new WaitForSeconds(0.6f);
        if (MainNetwork.MyPlayer != null && MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount <= 0)
        {
            print("Room FinishTime in Seconds: " + _Seconds.ToString());
            ChallengesManager.SetState("RoomClearTime", _Seconds);
        }
        yield break;
    }

    /// <summary>
    /// Marks the matching room's clock as started, then recomputes the world total.
    /// </summary>
    [PunRPC]
    private void Set_RoomTimeStart(int Zpos)
    {
        foreach (object obj in LevelMaster._Transform)
        {
            if (Mathf.Abs(((Transform)obj).position.z - Zpos) < 5f)
            {
                LevelSettings component = ((Transform)obj).GetComponent<LevelSettings>();
                component.StartTimeSet = true;
            }
        }
        this.Set_WorldTimer();
    }

    /// <summary>
    /// Stores the final room time on every client; the master also broadcasts it floored to whole
    /// seconds, so 42.9 becomes 42, for the clear-time message.
    /// </summary>
    [PunRPC]
    private void Set_RoomTimeEnd(int Zpos, float _Timer)
    {
        foreach (object obj in LevelMaster._Transform)
        {
            if (Mathf.Abs(((Transform)obj).position.z - Zpos) < 5f)
            {
                LevelSettings component = ((Transform)obj).GetComponent<LevelSettings>();
                component.EndTimeSet = true;
                component.RoomTimer = _Timer;
                if (PhotonNetwork.isMasterClient)
                {
                    MainNetwork._PhotonView.RPC("Set_RoomTime_RoomClearedMsg", PhotonTargets.All, new object[]
                    {
                        Mathf.FloorToInt(_Timer)
                    });
                }
            }
        }
        this.Set_WorldTimer();
    }

    /// <summary>
    /// Sums the floored RoomTimer of every room into WorldTimerAll and formats it as mm:ss, so 125
    /// gives 02:05; D2 only sets a minimum width, and minutes keep growing past 99.
    /// </summary>
    private void Set_WorldTimer()
    {
        MainNetwork.WorldTimerAll = 0;
        foreach (object obj in LevelMaster._Transform)
        {
            MainNetwork.WorldTimerAll += Mathf.FloorToInt(((Transform)obj).GetComponent<LevelSettings>().RoomTimer);
        }
        int minutes = Mathf.RoundToInt(Mathf.Floor(MainNetwork.WorldTimerAll / 60f));
        int seconds = MainNetwork.WorldTimerAll - Mathf.RoundToInt(Mathf.Floor(MainNetwork.WorldTimerAll / 60f)) * 60;
        MainNetwork.WorldTimer = string.Format("{0:D2}:{1:D2}", minutes, seconds);
    }

    /// <summary>
    /// Finds the room by its hash key: Zpos / 100 is integer division, so 250 gives 2 and key 200.
    /// </summary>
    [PunRPC]
    private void Set_RoomCurrentTime(int Zpos, float _Timer)
    {
        LevelSettings levelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt((float)(Zpos / 100)) * 100];
        levelSettings.RoomTimer = _Timer;
    }

    /// <summary>
    /// Sets a networked object's position and rotation to the given pose when that view exists on
    /// this client.
    /// </summary>
    [PunRPC]
    private void UpdateEnemyPositionToNewPlayers(int _viewID, Vector3 _pos, Quaternion _rot)
    {
        if (PhotonView.Find(_viewID) != null)
        {
            PhotonView.Find(_viewID).transform.position = _pos;
            PhotonView.Find(_viewID).transform.rotation = _rot;
        }
    }

    /// <summary>
    /// Only the client whose player ID matches merges the sent visited rooms and secret-taken rooms
    /// into its map sets.
    /// </summary>
    [PunRPC]
    private void Send_LevelArray_Visited(int PlayerID, Vector2[] LevelArray_Visited, Vector2[] LevelArray_ItemTaken)
    {
        if (PhotonNetwork.player.ID == PlayerID)
        {
            foreach (Vector2 visitedLevel in LevelArray_Visited)
            {
                IngameGui.LevelArray_Visited_Hash.Add(visitedLevel);
            }
            foreach (Vector2 itemTakenLevel in LevelArray_ItemTaken)
            {
                IngameGui.LevelArray_SomeSecretTaken_Hash.Add(itemTakenLevel);
            }
        }
    }

    /// <summary>
    /// A non-empty ItemName replaces ItemID with the index of the first item whose Icon equals it,
    /// and with no match the given ItemID stays. The item spawns as a scene object up to 5 units
    /// left or right of the view named by PlayerID.
    /// </summary>
    [PunRPC]
    private void DropItem(int PlayerID, int ItemID, string ItemName)
    {
        if (ItemName != string.Empty)
        {
            foreach (Dictionary<string, object> dictionary in ItemList.Items)
            {
                if ((string)dictionary["Icon"] == ItemName)
                {
                    ItemID = ItemList.Items.IndexOf(dictionary);
                    break;
                }
            }
        }
        
        List<object> itemOptions = new List<object>();
        itemOptions.Add("ItemID:" + ItemID.ToString());
        PhotonNetwork.InstantiateSceneObject("ItemNew", PhotonView.Find(PlayerID).transform.position + new Vector3(UnityEngine.Random.Range(-5f, 5f), 0f, 0f), Quaternion.identity, 0, itemOptions.ToArray());
    }

    /// <summary>
    /// Same lookup as DropItem, but the item is tagged OnlyForPlayerID and lands within 1 unit of
    /// the player.
    /// </summary>
    [PunRPC]
    private void DropItemForPlayerOnly(int PlayerID, int ItemID, string ItemName)
    {
        if (ItemName != string.Empty)
        {
            foreach (Dictionary<string, object> dictionary in ItemList.Items)
            {
                if ((string)dictionary["Icon"] == ItemName)
                {
                    ItemID = ItemList.Items.IndexOf(dictionary);
                    break;
                }
            }
        }
        List<object> itemOptions = new List<object>();
        itemOptions.Add("ItemID:" + ItemID.ToString());
        itemOptions.Add("OnlyForPlayerID:" + PlayerID.ToString());
        PhotonNetwork.InstantiateSceneObject("ItemNew", PhotonView.Find(PlayerID).transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, 0f), Quaternion.identity, 0, itemOptions.ToArray());
    }

    /// <summary>
    /// Local effect that flies from _Pos to _Target; it has no network identity.
    /// </summary>
    [PunRPC]
    private void MultCoins_DropAnim(Vector3 _Pos, Vector3 _Target)
    {
        GameObject dropAnim = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("MultCoins_DropAnim"), _Pos, Quaternion.identity);
        dropAnim.GetComponent<MultCoins_DropAnim>().Target = _Target;
    }

    /// <summary>
    /// Runs on the master, sent by the coin-drop code in Update. The stack carries
    /// DroppedByPlayerID, which is how Update later finds and grows that player's own stack.
    /// </summary>
    [PunRPC]
    private void DropCoinsB(int PlayerID, Vector3 Pos, int CoinCount)
    {
        List<object> coinOptions = new List<object>();
        coinOptions.Add("CoinCount:" + CoinCount.ToString());
        coinOptions.Add("DroppedByPlayerID:" + PlayerID.ToString());
        PhotonNetwork.Instantiate("MultCoins", Pos + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, 0f), Quaternion.identity, 0, coinOptions.ToArray());
    }

    /// <summary>
    /// Same as DropCoinsB but without an owner tag, so Update never adds to these stacks.
    /// </summary>
    [PunRPC]
    private void DropCoins(Vector3 Pos, int CoinCount)
    {
        List<object> coinOptions = new List<object>();
        coinOptions.Add("CoinCount:" + CoinCount.ToString());
        PhotonNetwork.Instantiate("MultCoins", Pos + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, 0f), Quaternion.identity, 0, coinOptions.ToArray());
    }

    /// <summary>
    /// Does nothing if the sender's view is gone. With AddToFullChat, "name: text" is added to the
    /// chat log on a new line, the log shows for 8 s, and the sender's chat sound plays. A floating
    /// text then appears at the player, or at their ghost if one exists, tinted with the player's
    /// colour.
    /// </summary>
    [PunRPC]
    private void SendMsg(int PlayerID, string text, float PushUp, bool AddToFullChat)
    {
        if (PhotonView.Find(PlayerID) != null)
        {
            if (AddToFullChat)
            {
                if (IngameGui.FullChat != string.Empty)
                {
                    IngameGui.FullChat += "\n";
                }
                IngameGui.FullChat = IngameGui.FullChat + PhotonView.Find(PlayerID).gameObject.name + ": " + text;
                IngameGui.ChatFade = 8f;
                PhotonView.Find(PlayerID).GetComponent<Player>().Audio_Chat.Play();
            }
            Player sender = PhotonView.Find(PlayerID).GetComponent<Player>();
            GameObject chatMsg = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ChatMsg"), sender.transform.position, Quaternion.identity);
            if (sender.GhostPlayer != null)
            {
                chatMsg.transform.position = sender.GhostPlayer.transform.position;
            }
            chatMsg.GetComponent<TextMesh>().text = text;
            chatMsg.GetComponent<TextMesh>().color = Color.white;
            chatMsg.GetComponent<TextMesh>().color = sender._Color;
            chatMsg.GetComponent<ChatMsg>().PushUp = PushUp;
        }
    }

    /// <summary>
    /// Floating text at a fixed position, tinted with the sender's colour, with no chat log entry.
    /// </summary>
    [PunRPC]
    private void SendMsgAtPos(Vector3 Pos, int PlayerID, string text)
    {
        if (PhotonView.Find(PlayerID) != null)
        {
            Player sender = PhotonView.Find(PlayerID).GetComponent<Player>();
            GameObject chatMsg = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ChatMsg"), Pos, Quaternion.identity);
            chatMsg.GetComponent<TextMesh>().text = text;
            chatMsg.GetComponent<TextMesh>().color = Color.white;
            chatMsg.GetComponent<TextMesh>().color = sender._Color;
        }
    }

    /// <summary>
    /// Same as SendMsg, but the floating text uses the given colour instead of the player's.
    /// </summary>
    [PunRPC]
    private void SendMsgColor(int PlayerID, string text, Color _Color, float PushUp, bool AddToFullChat)
    {
        if (PhotonView.Find(PlayerID) != null)
        {
            if (AddToFullChat)
            {
                if (IngameGui.FullChat != string.Empty)
                {
                    IngameGui.FullChat += "\n";
                }
                IngameGui.FullChat = IngameGui.FullChat + PhotonView.Find(PlayerID).gameObject.name + ": " + text;
                IngameGui.ChatFade = 8f;
                PhotonView.Find(PlayerID).GetComponent<Player>().Audio_Chat.Play();
            }
            Player sender = PhotonView.Find(PlayerID).GetComponent<Player>();
            GameObject chatMsg = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ChatMsg"), sender.transform.position, Quaternion.identity);
            if (sender.GhostPlayer != null)
            {
                chatMsg.transform.position = sender.GhostPlayer.transform.position;
            }
            chatMsg.GetComponent<TextMesh>().text = text;
            chatMsg.GetComponent<TextMesh>().color = _Color;
            chatMsg.GetComponent<ChatMsg>().PushUp = PushUp;
        }
    }

    /// <summary>
    /// Marks a room as visited, then refreshes the map from the visited set.
    /// </summary>
    [PunRPC]
    private void SetVisitedLevels(Vector2 _Level)
    {
        IngameGui.LevelArray_Visited_Hash.Add(_Level);
        IngameGui.SetVisitedLevels();
    }

    /// <summary>
    /// Spawns a local explosion. isMine follows the owner's view and keeps the prefab value if that
    /// view is gone. With ExplosiveLove in the room properties, the explosion's damage range object
    /// is destroyed at once.
    /// </summary>
    [PunRPC]
    private void DoExplode(int _Owner, Vector3 _Pos, float _Size, float _Dmg, float ColorR, float ColorG, float ColorB, bool _PlaySound, float _AudioPitch)
    {
        GameObject explosionObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Explosion"), _Pos, Quaternion.identity);
        Explosion explosion = explosionObject.GetComponent<Explosion>();
        explosion.Size = _Size;
        explosion._Color = new Color(ColorR, ColorG, ColorB);
        explosion.Dmg = _Dmg;
        explosion.PlaySound = _PlaySound;
        explosion.AudioPitch = _AudioPitch;
        if (PhotonView.Find(_Owner) != null)
        {
            explosion.isMine = PhotonView.Find(_Owner).isMine;
        }
        if (PhotonNetwork.room.CustomProperties.ContainsKey("ExplosiveLove"))
        {
            UnityEngine.Object.DestroyImmediate(explosion.DmgRange);
        }
    }

    /// <summary>
    /// Options are "Name:value" strings matched by substring. Size, Dmg and AudioPitch are
    /// invariant-culture floats. Color with one value is a hue at full saturation and value; with
    /// three it is RGB. DontPlaySound and DontDoClusterBombs are flags, and ClusterBombsChance:p
    /// sets the skip flag when a random draw is at most p. Unset options keep the defaults above.
    /// </summary>
    [PunRPC]
    private void DoExplodeNew(int PlayerID, Vector3 _Pos, string[] _options)
    {
        float size = 1f;
        float dmg = 1f;
        Color color = Color.white;
        bool playSound = true;
        float audioPitch = 1f;
        bool skipClusterBombs = false;
        if (_options != null && _options.Length > 0)
        {
            for (int i = 0; i < _options.Length; i++)
            {
                string option = _options[i];
                if (option.Contains("Size"))
                {
                    size = float.Parse(option.Split(":"[0])[1], CultureInfo.InvariantCulture);
                }
                if (option.Contains("Dmg"))
                {
                    dmg = float.Parse(option.Split(":"[0])[1], CultureInfo.InvariantCulture);
                }
                if (option.Contains("Color"))
                {
                    string[] colorParts = option.Split(":"[0]);
                    if (colorParts.Length == 2)
                    {
                        color = Color.HSVToRGB(float.Parse(colorParts[1], CultureInfo.InvariantCulture), 1f, 1f);
                    }
                    else if (colorParts.Length == 4)
                    {
                        color = new Color(float.Parse(colorParts[1], CultureInfo.InvariantCulture), float.Parse(colorParts[2], CultureInfo.InvariantCulture), float.Parse(colorParts[3], CultureInfo.InvariantCulture));
                    }
                }
                if (option.Contains("DontPlaySound"))
                {
                    playSound = false;
                }
                if (option.Contains("AudioPitch"))
                {
                    audioPitch = float.Parse(option.Split(":"[0])[1], CultureInfo.InvariantCulture);
                }
                if (option.Contains("DontDoClusterBombs"))
                {
                    skipClusterBombs = true;
                }
                if (option.Contains("ClusterBombsChance") && UnityEngine.Random.value <= float.Parse(option.Split(":"[0])[1], CultureInfo.InvariantCulture))
                {
                    skipClusterBombs = true;
                }
            }
        }
        GameObject explosionObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Explosion"), _Pos, Quaternion.identity);
        Explosion explosion = explosionObject.GetComponent<Explosion>();
        explosion.Size = size;
        explosion._Color = color;
        explosion.Dmg = dmg;
        explosion.PlaySound = playSound;
        explosion.AudioPitch = audioPitch;
        explosion.PlayerID = PlayerID;
        if (PhotonView.Find(PlayerID) != null)
        {
            explosion.isMine = PhotonView.Find(PlayerID).isMine;
            Player ownerPlayer = PhotonView.Find(PlayerID).GetComponent<Player>();
            // The owner's ExplosiveLove stat multiplies the damage by 1.5, so 2 becomes 3.
            if (ownerPlayer._PlayerStats.ExplosiveLove)
            {
                explosion.Dmg *= 1.5f;
            }
            // Only the owning client starts cluster bombs. It passes an increasing ID that every
            // client uses as the random seed, so all of them build the same bombs.
            if (ownerPlayer._PlayerStats.ClusterBombs && !skipClusterBombs && explosion.isMine)
            {
                this.ClusterBombID++;
                MainNetwork._PhotonView.RPC("DoClusterBomb", PhotonTargets.All, new object[]
                {
                    _Pos,
                    PlayerID,
                    this.ClusterBombID
                });
            }
        }
        // The room-wide ExplosiveLove property removes the damage range, as in DoExplode.
        if (PhotonNetwork.room.CustomProperties.ContainsKey("ExplosiveLove"))
        {
            UnityEngine.Object.DestroyImmediate(explosion.DmgRange);
        }
        // Every explosion shakes the local camera for 0.2 s at intensity 0.2.
        Cam.Shake_Timer = 0.2f;
        Cam.Shake_Intensity = 0.2f;
    }

    /// <summary>
    /// Every client seeds with _rnd, so the bomb count (1 to 3), the speeds (3 to 9) and the
    /// directions within 90° of up all match; bombs are named ClusterBomb plus _rnd plus the
    /// remaining count. The generator is then reseeded from real time in tenths of a second.
    /// </summary>
    [PunRPC]
    private void DoClusterBomb(Vector3 _pos, int PlayerID, int _rnd)
    {
        UnityEngine.Random.InitState(_rnd);
        int bombsLeft = UnityEngine.Random.Range(1, 4);
        while (bombsLeft > 0)
        {
            GameObject bombObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ClusterBomb"), _pos, Quaternion.identity);
            bombObject.name = "ClusterBomb" + (_rnd + bombsLeft).ToString();
            ClusterBomb clusterBomb = bombObject.GetComponent<ClusterBomb>();
            clusterBomb.PlayerID = PlayerID;
            clusterBomb.isMine = PhotonView.Find(PlayerID).isMine;
            clusterBomb.Speed = 6f + UnityEngine.Random.Range(-1f, 1f) * 3f;
            clusterBomb.Gravity = 15f;
            clusterBomb.Dir = (Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-90f, 90f)) * Vector3.up).normalized;
            clusterBomb.Size = 1f;
            clusterBomb.Damage = 2f;
            bombsLeft--;
        }
        UnityEngine.Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
    }

    /// <summary>
    /// Needs both views to exist, and nothing on the Default layer (mask 1) between the player and
    /// the centre of the enemy's combined renderer bounds, placed at its Zpos. The enemy is then
    /// swapped for a JumpyMagicStick scene object carrying its HP, the effect plays everywhere, its
    /// death effect is turned off, and it is destroyed.
    /// </summary>
    [PunRPC]
    private void DoMagicStick(int EnemyID, int PlayerID)
    {
        if (PhotonView.Find(EnemyID) != null && PhotonView.Find(PlayerID))
        {
            EnemyVars enemy = PhotonView.Find(EnemyID).GetComponent<EnemyVars>();
            Bounds bounds = enemy._Renderer[0].bounds;
            foreach (Renderer renderer in enemy._Renderer)
            {
                bounds.Encapsulate(renderer.bounds);
            }
            bounds.center = new Vector3(bounds.center.x, bounds.center.y, enemy.Zpos);
            Transform playerTransform = PhotonView.Find(PlayerID).transform;
            RaycastHit raycastHit;
            if (!Physics.Raycast(playerTransform.position, bounds.center - playerTransform.position, out raycastHit, Vector3.Distance(playerTransform.position, bounds.center), 1))
            {
                List<object> list = new List<object>();
                list.Add("HP:" + enemy.HP.ToString(CultureInfo.InvariantCulture));
                PhotonNetwork.InstantiateSceneObject("JumpyMagicStick", bounds.center, Quaternion.identity, 0, list.ToArray());
                MainNetwork._PhotonView.RPC("DoMagicStickEffect", PhotonTargets.All, new object[]
                {
                    bounds.center,
                    PlayerID
                });
                MainNetwork._PhotonView.RPC("EnemyDisableDeathEffect", PhotonTargets.All, new object[]
                {
                    EnemyID
                });
                PhotonNetwork.Destroy(PhotonView.Find(EnemyID));
            }
        }
    }

    /// <summary>
    /// Local effect that starts at _pos and is given the player's current position as its target.
    /// </summary>
    [PunRPC]
    private void DoMagicStickEffect(Vector3 _pos, int PlayerID)
    {
        GameObject effect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("MagicStickEffect"), _pos, Quaternion.identity);
        effect.GetComponent<MagicStickEffect>()._To = PhotonView.Find(PlayerID).transform.position;
    }

    /// <summary>
    /// Seeded by rnd so all clients agree. Three missiles start at _pos aimed within 50° of up;
    /// while a 6-unit ray hits Default or Lava, up to 30 new directions at any angle are tried,
    /// keeping the last one. Enemies needs three entries: -1 or a missing view leaves a missile
    /// unguided, otherwise it homes on that enemy's first hitbox after 0.4 to 1 s.
    /// </summary>
    [PunRPC]
    private void DoDarkMissiles(Vector3 _pos, int[] Enemies, int rnd)
    {
        UnityEngine.Random.InitState(rnd);
        for (int i = 0; i < 3; i++)
        {
            GameObject missileObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Missile"), _pos, Quaternion.identity);
            Missile missile = missileObject.GetComponent<Missile>();
            // Ownership comes from MainNetwork's own view, not from the caster.
            missile.isMine = MainNetwork._PhotonView.isMine;
            missile._Color = new Color(0.5f, 0f, 0.5f);
            missile.DefaultSize = new Vector3(0.9f, 0.6f, 1f) * 2f;
            missile.ShotSpeed = 0.6f;
            missile.Damage = 1.5f;
            missile.Range = 60f;
            missile.TargetDir = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-50f, 50f)) * Vector3.up;
            for (int attemptsLeft = 30; attemptsLeft > 0; attemptsLeft--)
            {
                RaycastHit raycastHit;
                if (!Physics.Raycast(_pos, missile.TargetDir, out raycastHit, 6f, LayerMask.GetMask(new string[]{"Default", "Lava"})))
                {
                    break;
                }
                missile.TargetDir = Quaternion.Euler(0f, 0f, 360f * UnityEngine.Random.value) * Vector3.up;
            }
            if (Enemies[i] != -1 && PhotonView.Find(Enemies[i]) != null)
            {
                missile.Target = PhotonView.Find(Enemies[i]).GetComponent<EnemyVars>().HitBox_List[0];
                missile.HomingShots = true;
                missile.HomingShots_Delayed = UnityEngine.Random.Range(0.4f, 1f);
            }
        }
        UnityEngine.Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
    }

    /// <summary>
    /// Destroys the first active object found with that name, immediately rather than at the end of
    /// the frame.
    /// </summary>
    [PunRPC]
    private void DoDestroyObject(string Name)
    {
        GameObject namedObject = GameObject.Find(Name);
        if (namedObject != null)
        {
            UnityEngine.Object.DestroyImmediate(namedObject);
        }
    }

    /// <summary>
    /// Turns off the enemy's death effect; DoMagicStick sends this before destroying the enemy.
    /// </summary>
    [PunRPC]
    private void EnemyDisableDeathEffect(int EnemyID)
    {
        if (PhotonView.Find(EnemyID) != null)
        {
            PhotonView.Find(EnemyID).GetComponent<EnemyVars>().DisableDeathEffect = true;
        }
    }

    [PunRPC]
    private void PlayMusicTrack(int Track)
    {
        Music.PlayTrack = Track;
    }

    /// <summary>
    /// After 0.2 s, each locally owned player rebuilds the item list and clears
    /// CorruptItem_ResetStats on dropped items. With option 0, each held item whose icon contains
    /// CorruptData is dropped through the master and removed, with i stepped back so no entry is
    /// skipped. The remaining list is written back to &lt;viewID&gt;ItemList.
    /// </summary>
    [PunRPC]
    private IEnumerator DoUltimateCorruption(int _option)
    {
        yield return new WaitForSeconds(0.2f);
        foreach (MyFunctions.PlayerComponents playerComponents in MainNetwork.PlayersComponents)
        {
            if (playerComponents._PhotonView.isMine)
            {
                ItemList.InitItemList();
                foreach (GameObject levelObject in LevelMaster.LevelObjects)
                {
                    if (levelObject != null && levelObject.name.Contains("ItemNew"))
                    {
                        levelObject.GetComponent<ItemNew>().CorruptItem_ResetStats = false;
                    }
                }
                ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
                List<short> itemIds = new List<short>();
                if (PhotonNetwork.room.CustomProperties.ContainsKey(playerComponents._PhotonView.viewID.ToString() + "ItemList"))
                {
                    itemIds = new List<short>((short[])PhotonNetwork.room.CustomProperties[playerComponents._PhotonView.viewID.ToString() + "ItemList"]);
                }
                if (_option == 0)
                {
                    for (int i = 0; i < itemIds.Count; i++)
                    {
                        if (((string)ItemList.Items[itemIds[i]]["Icon"]).Contains("CorruptData"))
                        {
                            MainNetwork._PhotonView.RPC("DropItem", PhotonTargets.MasterClient, new object[]
                            {
                                playerComponents._PhotonView.viewID,
                                (int)itemIds[i],
                                string.Empty
                            });
                            itemIds.RemoveAt(i);
                            i--;
                        }
                    }
                }
                properties.Add(playerComponents._PhotonView.viewID.ToString() + "ItemList", itemIds.ToArray());
                PhotonNetwork.room.SetCustomProperties(properties, null, false);
            }
        }
        yield break;
    }

    /// <summary>
    /// Spawns a networked TNT 3 units above the matching player's animation, carrying the throw
    /// direction and the player's view ID.
    /// </summary>
    [PunRPC]
    private void DoTNT(int _PlayerID, Vector3 _Dir)
    {
        if (PhotonView.Find(_PlayerID) != null)
        {
            foreach (MyFunctions.PlayerComponents playerComponents in MainNetwork.PlayersComponents)
            {
                if (playerComponents._PhotonView.viewID == _PlayerID)
                {
                    PhotonNetwork.Instantiate("TNT", playerComponents._Player._Animation.transform.position + Vector3.up * 3f, Quaternion.identity, 0, new object[]
                    {
                        _Dir,
                        _PlayerID
                    });
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Every 0.1 s a wider ring goes off: ring n has radius 3n and holds 6, 10, 14, 18 or 22
    /// explosions for n from 1 to 5, 70 in all, spaced evenly. Each uses the player's hue, allows
    /// cluster bombs 10% of the time, and is sent to all as DoExplodeNew.
    /// </summary>
    [PunRPC]
    private IEnumerator DoTNTExplosion(Vector3 _Pos, int _PlayerID)
    {
        if (PhotonView.Find(_PlayerID) != null)
        {
            Player _Player = PhotonView.Find(_PlayerID).GetComponent<Player>();
            int ExploSpawns = 6;
            int ExploDist = 0;
            float Timer = 0f;
            while (ExploDist < 5)
            {
                Timer -= Time.deltaTime;
                if (Timer <= 0f)
                {
                    Timer = 0.1f;
                    ExploDist++;
                    for (int i = 0; i < ExploSpawns; i++)
                    {
                        List<string> list = new List<string>();
                        list.Add("Size:4");
                        list.Add("Dmg:2");
                        list.Add("Color:" + _Player._HSV_Value.ToString(CultureInfo.InvariantCulture));
                        list.Add("AudioPitch:0.8");
                        if (UnityEngine.Random.value <= 0.9f)
                        {
                            list.Add("DontDoClusterBombs");
                        }
                        _PhotonView.RPC("DoExplodeNew", PhotonTargets.All, new object[]
                        {
                            _PlayerID,
                            _Pos + Quaternion.Euler(0f, 0f, 360f * ((float)i / (float)ExploSpawns)) * Vector3.up * (float)ExploDist * 3f,
                            list.ToArray()
                        });
                    }
                    ExploSpawns += 4;
                }
                yield return new WaitForEndOfFrame();
            }
        }
        yield return new WaitForEndOfFrame();
        yield break;
    }

    /// <summary>
    /// Every client shows particles 15 units back on z, turned 180°, tinted halfway between white
    /// and the hue, and removed after 2 s. After 0.8 s the master sends a central blast plus eight
    /// more at 45°, 135°, 225° and 315°, at 5 and 8 units; the outer ring leaves out
    /// DontDoClusterBombs, so it can spawn cluster bombs.
    /// </summary>
    [PunRPC]
    private IEnumerator ExplodeOnKill(Vector3 _Pos, float _Color, int PlayerID)
    {
        Color _ExploColor = Color.HSVToRGB(_Color, 1f, 1f);
        GameObject _Particles = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ExplodeOnKillParticles"), _Pos - Vector3.forward * 15f, Quaternion.identity);
        _Particles.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        _Particles.GetComponent<ParticleSystem>().startColor = Color.Lerp(Color.white, _ExploColor, 0.5f);
        _Particles.GetComponent<ParticleSystem>().Play();
        UnityEngine.Object.Destroy(_Particles, 2f);
        if (PhotonNetwork.isMasterClient)
        {
            yield return new WaitForSeconds(0.8f);
            List<string> _options = new List<string>
            {
                "Size:4",
                "Dmg:6",
                "Color:" + _ExploColor.r.ToString(CultureInfo.InvariantCulture) + ":" + _ExploColor.g.ToString(CultureInfo.InvariantCulture) + ":" + _ExploColor.b.ToString(CultureInfo.InvariantCulture),
                "DontDoClusterBombs"
            };
            List<string> _options2 = new List<string>
            {
                "Size:3.5",
                "Dmg:6",
                "Color:" + _ExploColor.r.ToString(CultureInfo.InvariantCulture) + ":" + _ExploColor.g.ToString(CultureInfo.InvariantCulture) + ":" + _ExploColor.b.ToString(CultureInfo.InvariantCulture),
                "DontPlaySound",
                "DontDoClusterBombs"
            };
            List<string> _options3 = new List<string>
            {
                "Size:3",
                "Dmg:6",
                "Color:" + _ExploColor.r.ToString(CultureInfo.InvariantCulture) + ":" + _ExploColor.g.ToString(CultureInfo.InvariantCulture) + ":" + _ExploColor.b.ToString(CultureInfo.InvariantCulture),
                "DontPlaySound"
            };
            _PhotonView.RPC("DoExplodeNew", PhotonTargets.All, new object[]
            {
                PlayerID,
                _Pos,
                _options.ToArray()
            });
            float RndRot = 0f;
            for (int i = 0; i < 4; i++)
            {
                _PhotonView.RPC("DoExplodeNew", PhotonTargets.All, new object[]
                {
                    PlayerID,
                    _Pos + Quaternion.Euler(0f, 0f, RndRot + 45f + (float)(90 * i)) * Vector3.up * 5f,
                    _options2.ToArray()
                });
                _PhotonView.RPC("DoExplodeNew", PhotonTargets.All, new object[]
                {
                    PlayerID,
                    _Pos + Quaternion.Euler(0f, 0f, RndRot + 45f + (float)(90 * i)) * Vector3.up * 8f,
                    _options3.ToArray()
                });
            }
        }
        yield return new WaitForEndOfFrame();
        yield break;
    }

    /// <summary>
    /// Spawns the chain effect only while the target enemy exists, storing the enemy, owner,
    /// ownership and hue on it.
    /// </summary>
    [PunRPC]
    private void DoElectricShots(Vector3 pos, float hsv, int PlayerID, int EnemyID)
    {
        if (PhotonView.Find(EnemyID) != null)
        {
            GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ElectricShots"), pos, Quaternion.identity);
            ElectricShots component = gameObject.GetComponent<ElectricShots>();
            component.EnemyID = EnemyID;
            component.isMine = PhotonView.Find(PlayerID).isMine;
            component.PlayerID = PlayerID;
            component.HSV = hsv;
        }
    }

    /// <summary>
    /// Spawns a poison shot moving along dir; ownership follows the player's view, which must
    /// exist.
    /// </summary>
    [PunRPC]
    private void DoPoisonShots(Vector3 pos, Vector3 dir, int PlayerID)
    {
        GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("PoisonShots"), pos, Quaternion.identity);
        PoisonShots component = gameObject.GetComponent<PoisonShots>();
        component.Dir = dir;
        component.isMine = PhotonView.Find(PlayerID).isMine;
        component.PlayerID = PlayerID;
    }

    /// <summary>
    /// Fills the room with a burst sized to its doubled bounds: a 40x30 room gives an 80x60 area
    /// and 4800 particles. The effect sits 20 units in front on z and lasts 10 s, and the sound
    /// plays at the local player for 6 s.
    /// </summary>
    [PunRPC]
    private void DoExtraEnemyWaveParticles(int Zpos)
    {
        LevelSettings levelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt((float)(Zpos / 100)) * 100];
        GameObject particlesObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("EnemyWaveGlitchParticles"), Vector3.zero, Quaternion.identity);
        particlesObject.transform.position = new Vector3(levelSettings.LevelBounds.center.x, levelSettings.LevelBounds.center.y, Zpos - 20f);
        particlesObject.transform.localScale = new Vector3(levelSettings.LevelBounds.size.x * 2f, levelSettings.LevelBounds.size.y * 2f, 1f);
        ParticleSystem.EmissionModule emission = particlesObject.GetComponent<ParticleSystem>().emission;
        emission.SetBursts(new ParticleSystem.Burst[]
        {
            new ParticleSystem.Burst(0f, (short)Mathf.RoundToInt(levelSettings.LevelBounds.size.x * 2f * (levelSettings.LevelBounds.size.y * 2f)))
        });
        particlesObject.GetComponent<ParticleSystem>().Play();
        UnityEngine.Object.Destroy(particlesObject, 10f);
        GameObject audioObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Audio/Audio_ExtraEnemyWave"), MainNetwork.MyPlayer.position, Quaternion.identity);
        UnityEngine.Object.Destroy(audioObject, 6f);
    }

    [PunRPC]
    private void DoEndingScene()
    {
        // Sets the static flag that other code reads to enter the ending scene.
        MainNetwork.IsEndingScene = true;
    }

    [PunRPC]
    private void DoUnlockChallenge(string _ChallengeName)
    {
        // Passes the challenge name to the manager found in Awake.
        MainNetwork._ChallengesManager.DoUnlock(_ChallengeName);
    }

    public float bla;

    public static string GameVersion = "v1.1e 'QoL Update'";

    public static string ESKey = "ES3_ENCRYPTION_KEY_PLACEHOLDER";

    /// <summary>
    /// Assigned in Awake; every ES3 call here passes it, so it must be set before GenerateLevel
    /// loads a continue.
    /// </summary>
    public static ES3Settings _ES3Settings = null;

    public static AudioMixer _AudioMixer = null;

    /// <summary>
    /// Stops the master's room clock from advancing in Update; Update clears it unless a solo
    /// client has the menu open.
    /// </summary>
    public static bool GamePaused = false;

    public static int CustomSeed = -1;

    /// <summary>
    /// Used up by the next GenerateLevel on the master, which then loads the saved run into room
    /// properties.
    /// </summary>
    public static bool DoContinue = false;

    /// <summary>
    /// Raised by RoomCleared once for each room this client saw cleared.
    /// </summary>
    public static int RoomsCleared = 0;

    public static bool AllowDebug = false;

    public static bool Debug = false;

    public static bool DebugSuperStrong = false;

    public static bool BypassSteamVerification = false;

    public static bool DoRejoin = false;

    public static bool IsVillainScene = false;

    public static bool IsEndingScene = false;

    public static bool IsEndingSceneAlsoPlayersDownTakeDmg = false;

    private float MakeRoomVisibleDelayed = 0f;

    public static PhotonView _PhotonView = null;

    /// <summary>
    /// Recomputed each frame while joined with a level loaded, and false outside that state.
    /// </summary>
    public static bool AllPlayersDead = false;

    /// <summary>
    /// Countdown to the next Set_RoomCurrentTime broadcast, reset to 1 s after each send.
    /// </summary>
    private float TimerToSendCurrentRoomTime = 0f;

    /// <summary>
    /// Arms the one-time DeathTime stamp: set while anyone lives, cleared once the stamp is
    /// written.
    /// </summary>
    private bool SetDeathTime = false;

    public Transform MainCamera_Transform = null;

    private Camera MainCamera_Camera = null;

    /// <summary>
    /// Several Update sections check this for null before reading MyPlayerScript.
    /// </summary>
    public static Transform MyPlayer = null;

    public static Player MyPlayerScript = null;

    public static PhotonView MyPlayerPhotonView = null;

    /// <summary>
    /// Followed by non-master clients when it is in another room.
    /// </summary>
    public static Transform MasterClientPlayer = null;

    public static Player MasterClientPlayerScript = null;

    public static AudioSource ButtonClick = null;

    public static Transform DoCustomize = null;

    public static string DoCustomizeWhat = string.Empty;

    /// <summary>
    /// Whole seconds summed over all rooms by Set_WorldTimer; the live display adds the running
    /// room timer to it.
    /// </summary>
    public static int WorldTimerAll = 0;

    /// <summary>
    /// Display text in mm:ss form, written by Set_WorldTimer and by the running clock in Update.
    /// </summary>
    public static string WorldTimer = string.Empty;

    public static bool Do_SetLevelObjectsActive = false;

    /// <summary>
    /// Set by OnPhotonCustomRoomPropertiesChanged on the master and cleared by Update when it runs
    /// SpawnLevelEnemys.
    /// </summary>
    public static bool Do_SpawnLevelEnemys = false;

    public static int PlayerMaxItems = -1;

    public static Transform _Players = null;

    public static Transform _Level_Transform = null;

    public Material Blocks = null;

    public Material BG_Blocks = null;

    public Material Lava_Blocks = null;

    private LevelMaster _LevelMaster = null;

    public static GameObject _MainMenu = null;

    public static MyInputManager _MyInputManager = null;

    public static GameObject _MouseCursor = null;

    public GameObject ZoneUnlockMsg = null;

    public static GameObject _ZoneUnlockMsg = null;

    public static ChallengesManager _ChallengesManager = null;

    /// <summary>
    /// Filled from Screen.resolutions in Awake; the Alt+Enter toggle reads its last entry.
    /// </summary>
    public Resolution[] Resolutions = null;

    private float LevelSlider = 0f;

    /// <summary>
    /// Every asset under Resources/Levels; the first one's name seeds LevelToLoad.
    /// </summary>
    private UnityEngine.Object[] Levels = null;

    private Vector2 StartScreenSize = new Vector2(0f, 0f);

    public Texture whitePixel = null;

    public Texture Gamepad_Guide;

    private int PlayerInputToEdit = 0;

    /// <summary>
    /// Counted down each frame in Update and kept between 0 and 99 s.
    /// </summary>
    private float WaitDelayBeforeGameStart = 0f;

    /// <summary>
    /// Most per-player logic here loops over this array; it starts empty.
    /// </summary>
    public static MyFunctions.PlayerComponents[] PlayersComponents = new MyFunctions.PlayerComponents[0];

    public static int DoDropItem = 0;

    public static int DoChat = 0;

    public static string _Level_Name = "-0";

    public static Hashtable PickupsThatCouldNotBeDropped = new Hashtable();

    /// <summary>
    /// Four local co-op slots, with only slot 0 enabled at start. Update spawns or removes slots 1
    /// to 3 in the hub, and OnJoinedRoom publishes how many are enabled.
    /// </summary>
    public static bool[] LocalPlayersEnabled = new bool[]
    {
        true,
        false,
        false,
        false
    };

    public static bool SimpleEnemyColors = false;

    public static bool ExtraEnemyOutline = true;

    public static bool ExtraPlayerOutline = false;

    public static int ImageQuality = 0;

    public static float PlayerColor = 0.53f;

    public static bool DmgNumbers = false;

    public static bool FreeRoam = false;

    public static string LevelToLoad = string.Empty;

    /// <summary>
    /// Time of the last sudden disconnect parsed in Awake, or year 1111 when none was recorded.
    /// </summary>
    public static DateTime SuddenRoomDisconnect;

    /// <summary>
    /// Client count of the current room, refreshed in Update; a value above 1 makes quitting or a
    /// lost connection record SuddenRoomDisconnect.
    /// </summary>
    public static int SuddenRoomDisconnect_PlayerCount = 0;

    /// <summary>
    /// Set back to 60 s whenever the client is not joined to a room.
    /// </summary>
    public static float PublicRoomCloseTimer = 0f;

    public string RoomName = string.Empty;

    /// <summary>
    /// Room Zpos mapped to Start or End; it makes RoomCleared run once per room and is emptied
    /// outside levels.
    /// </summary>
    private Hashtable RoomsClearedHash = new Hashtable();

    private int[] CoinDrop = new int[4];

    private float[] CoinDropTime = new float[4];

    /// <summary>
    /// Increased before each cluster-bomb RPC and used as that RPC's shared random seed.
    /// </summary>
    private int ClusterBombID = 1;

    /// <summary>
    /// Saved play time rebuilt by GenerateLevel when a run is continued.
    /// </summary>
    public static TimeSpan Continue_TimeInterval = new TimeSpan(0, 0, 0, 0);

    /// <summary>
    /// Arms the one-time NibbleAlive reset; set while anyone lives, cleared once a wipe has been
    /// handled.
    /// </summary>
    private bool NibbleSetDeath = true;
}
