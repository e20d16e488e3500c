/*
 * Connects to a Twitch channel's chat and lets viewers steer a networked game. Chat lines are
 * appended to an on-screen log, short numeric messages become votes, and Bits cheers become
 * spawned items. Update runs two kinds of poll. An item poll is opened by StartItemVote and, when
 * its timer ends, keeps only the winning item. An enemy poll rolls on, and AddMoreEnemies turns
 * its winner into spawned enemies. OnGUI draws whichever poll is active with live percentages from
 * GetVotePerc, and most of the state is static and shared through the _Twitch reference set in
 * Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Twitch : MonoBehaviour
{	
	public float bla;
	public float bla2;

	void Start () 
	{
		// AddMoreEnemies is static and reaches the instance method GetVotePerc through this
		// reference, so Start must have run before it is called.
		_Twitch = this;

        // Chat, server and error events from the IRC client are routed to the handlers below;
        // OnChannelMessage is where votes and Bits are read.
        TwitchIrc.Instance.OnChannelMessage += OnChannelMessage;
        TwitchIrc.Instance.OnServerMessage += OnServerMessage;
        TwitchIrc.Instance.OnExceptionThrown += OnExceptionThrown;

        // Five tiers of enemy names, one per level starting at level 1. Update draws candidates
        // from EnemyList[LevelIndex - 1], so the level index used there must lie between 1 and the
        // tier count. Names may repeat across tiers. Each name must match a network prefab name
        // for AddMoreEnemies and, ignoring case, a texture name in EnemyTextures.
        EnemyList = new List<List<string>>();
        EnemyList.Add(new List<string>());
        EnemyList[EnemyList.Count - 1].Add("jumpy");
        EnemyList[EnemyList.Count - 1].Add("EaterPlant");
        EnemyList[EnemyList.Count - 1].Add("dog");
        EnemyList[EnemyList.Count - 1].Add("spitter");
        EnemyList[EnemyList.Count - 1].Add("fly");
        EnemyList[EnemyList.Count - 1].Add("littlebuffdude");
        EnemyList.Add(new List<string>());
        EnemyList[EnemyList.Count - 1].Add("jumpy2");
        EnemyList[EnemyList.Count - 1].Add("floorchomper");
        EnemyList[EnemyList.Count - 1].Add("copter");
        EnemyList[EnemyList.Count - 1].Add("bouncer");
        EnemyList[EnemyList.Count - 1].Add("crusher");
        EnemyList[EnemyList.Count - 1].Add("EaterPlant");
        EnemyList[EnemyList.Count - 1].Add("spitter");
        EnemyList[EnemyList.Count - 1].Add("fly");
        EnemyList[EnemyList.Count - 1].Add("MaceDude");
        EnemyList[EnemyList.Count - 1].Add("bee");
        EnemyList.Add(new List<string>());
        EnemyList[EnemyList.Count - 1].Add("fatty");
        EnemyList[EnemyList.Count - 1].Add("spitter");
        EnemyList[EnemyList.Count - 1].Add("worm"); 
        EnemyList[EnemyList.Count - 1].Add("hidingdude");
        EnemyList[EnemyList.Count - 1].Add("bugspawner");
        EnemyList[EnemyList.Count - 1].Add("orbguy");
        EnemyList[EnemyList.Count - 1].Add("dog");
        EnemyList[EnemyList.Count - 1].Add("jumpy2");
        EnemyList.Add(new List<string>());
        EnemyList[EnemyList.Count - 1].Add("runningbombdude");
        EnemyList[EnemyList.Count - 1].Add("bee");
        EnemyList[EnemyList.Count - 1].Add("funkydude");
        EnemyList[EnemyList.Count - 1].Add("spitter2");
        EnemyList[EnemyList.Count - 1].Add("dropper");
        EnemyList[EnemyList.Count - 1].Add("MaceDude");
        EnemyList.Add(new List<string>());
        EnemyList[EnemyList.Count - 1].Add("DashGhost");
        EnemyList[EnemyList.Count - 1].Add("sniper");
        EnemyList[EnemyList.Count - 1].Add("copter");
        EnemyList[EnemyList.Count - 1].Add("wanderdrone");
        EnemyList[EnemyList.Count - 1].Add("LavaBeast");
		EnemyList[EnemyList.Count - 1].Add("mush");
        EnemyList[EnemyList.Count - 1].Add("hidingdude");
        EnemyList[EnemyList.Count - 1].Add("bugspawnerbig");
        EnemyList[EnemyList.Count - 1].Add("fatty");
		EnemyList[EnemyList.Count - 1].Add("EaterPlant2");

		// Keys are lower-cased so OnGUI can look textures up with
		// EnemyVote_EnemyList[i].ToLower(); two textures whose names differ only by case would
		// make Hashtable.Add throw.
		foreach(Texture Tex in EnemyTextures)
		{
			EnemyTexturesHash.Add(Tex.name.ToLower(), Tex);
		}
	}

	/// <summary>
	/// Credentials and channel are set before Connect so the client connects with them; the channel
	/// name is also kept for the one-time Discord message sent from Update.
	/// </summary>
	public static void Connect(string ChannelName)
	{
		TwitchIrc.Instance.Username = "SampleChannelHelper";
        TwitchIrc.Instance.OauthToken = "oauth:YOUR_OAUTH_TOKEN";
        
		TwitchIrc.Instance.Channel = ChannelName;	// Twitch Account to join
		CurrentChannelName = ChannelName;
		
        TwitchIrc.Instance.Connect();
	}	
	
	/// <summary>
	/// Cleared after the first Discord message, so that message is sent at most once per instance.
	/// </summary>
	bool DoDiscordShoutout = true;
	
	public static string CurrentChannelName = string.Empty;

	void Update () 
	{
		if(!IsActive)
			return;

		// Fires once the world timer reaches 40 or the level index reaches 2, whichever comes
		// first.
		if(MainNetwork.WorldTimerAll >= 40 || LevelMaster.LevelIndex >= 2)
		{
			if(DoDiscordShoutout)
			{
				DoDiscordShoutout = false;
				StartCoroutine(GameObject.Find("Discord").GetComponent<DiscordController>().TwitchModMsg(CurrentChannelName));
			}
		}
		
		//if twitch got disconnected, try to reconnect
		if(LevelMaster.LevelIndex >= 0)
		{
			// Checked every frame, so while the state stays Error or Disconnected a new Connect
			// call is made each frame until the state changes.
			if(TwitchIrc.State == "Error" || TwitchIrc.State == "Disconnected")
			{
				TwitchIrc.Instance.Connect();
			}
		}
		
		//Fix votings if levelindex is 0
		if(LevelMaster.LevelIndex <= 0)
		{
			// A running item poll is dropped here without choosing a winner, so its candidate
			// objects are left as they are.
			ItemVote = false;
		}
		
		if(ItemVote)
		{
			// Refreshes each candidate's vote label every frame. GetVotePerc indexes
			// ItemVote_VoteResultList by i, so that list needs at least as many entries as
			// ItemVote_GameObjectList.
			for(int i=0; i<ItemVote_GameObjectList.Count; i++)
			{
				ItemVote_GameObjectList[i].GetComponent<ItemNew>().TwitchCurrentVotes = GetVotePerc(i, ItemVote_VoteResultList) + "%";
			}


			
			VoteTimer -= Time.deltaTime;
			if(VoteTimer <= 0)
			{
				ItemVote = false;
				VoteEndedTime = Time.time;
				
				
				
				//Get Highest percentage
				int BestPerc = 0;
				// Only the highest value matters here, so using >= instead of > changes nothing.
				for(int i=0; i<ItemVote_GameObjectList.Count; i++)
				{
					if(GetVotePerc(i, ItemVote_VoteResultList) >= BestPerc)
					{
						BestPerc = GetVotePerc(i, ItemVote_VoteResultList);
					}
				}
				
				
				//Check to see if multiple has the same highest percentage, + add them to array
				List<GameObject> ItemVote_BestChoose = new List<GameObject>();
				// Every candidate matching the top percentage is collected. With no votes every
				// percentage is 0, so all candidates tie. Example: tallies 2, 2, 1 give 40, 40,
				// 20, and the first two tie.
				for(int i=0; i<ItemVote_GameObjectList.Count; i++)
				{
					if(GetVotePerc(i, ItemVote_VoteResultList) >= BestPerc)
					{
						ItemVote_BestChoose.Add(ItemVote_GameObjectList[i]);
					}
				}
				
				
				//Actions
				if(ItemVote_BestChoose.Count > 0)
				{
					
					// Random.Range with int arguments excludes the upper bound, so each tied
					// candidate is equally likely to win.
					GameObject BestGO = ItemVote_BestChoose[Random.Range(0, ItemVote_BestChoose.Count)];
									
					for(int i=0; i<ItemVote_GameObjectList.Count; i++)
					{
						if(ItemVote_GameObjectList[i] != BestGO)
						{
							// Losing candidates are destroyed across the network; the winner stays
							// until its replacement has spawned below.
							PhotonNetwork.Destroy(ItemVote_GameObjectList[i]);
						}
					}
					
					List<object> Options = new List<object>();
					Options.Add("ItemID:" + BestGO.GetComponent<ItemNew>().ItemID.ToString());

					// The winner is replaced by a fresh scene-owned ItemNew at the same position,
					// carrying its ID as an "ItemID:<n>" option string.
					GameObject GO = PhotonNetwork.InstantiateSceneObject("ItemNew", BestGO.transform.position, Quaternion.identity, 0, Options.ToArray());
					
					
					// When GlitchChests is set, a second copy spawns 1 unit to the right. The flag
					// is cleared after every resolved poll, so it applies to one poll only.
					if(GlitchChests)
					{
						GameObject GO2 = PhotonNetwork.InstantiateSceneObject("ItemNew", BestGO.transform.position + Vector3.right * 1f, Quaternion.identity, 0, Options.ToArray());
					}
					GlitchChests = false;
					

					ExitGames.Client.Photon.Hashtable TagsHashtable = new ExitGames.Client.Photon.Hashtable();
					// Records in the room's custom properties, with value 0, that this item ID has
					// been spawned.
					TagsHashtable.Add("ItemSpawned" + BestGO.GetComponent<ItemNew>().ItemID.ToString(), 0);
					PhotonNetwork.room.SetCustomProperties(TagsHashtable, null, false);

					PhotonNetwork.Destroy(BestGO);
				}
			}
		}
		else
		if(LevelMaster.LevelIndex >= 1)
		{
			// A new enemy poll is built whenever the candidate list is empty, which is at first
			// and after AddMoreEnemies clears it. Voters from the previous poll are forgotten
			// here.
			if(EnemyVote_EnemyList.Count == 0)
			{
				EnemyVote_VoteResultList.Clear();
				EnemyVote_ViewersVoted.Clear();
				
				// Int Random.Range excludes the maximum, so each poll has 3 or 4 candidates.
				int Til = Random.Range(3, 5);
				while(EnemyVote_EnemyList.Count < Til)
				{
					string AttemptName = EnemyList[LevelMaster.LevelIndex - 1][Random.Range(0, EnemyList[LevelMaster.LevelIndex - 1].Count)];
					
					// Half the time the pick is redrawn from a random tier, mixing in enemies from
					// any level.
					if(Random.value <= 0.5f)
					{
						int Ind = Random.Range(0, EnemyList.Count);
						AttemptName = EnemyList[Ind][Random.Range(0, EnemyList[Ind].Count)];
					}
					
					// Candidates are distinct within a poll and exclude the previous poll's names.
					// Each added name gets a zero tally at the same index, keeping the two lists
					// in step.
					if(!EnemyVote_EnemyList.Contains(AttemptName) && !EnemyVote_EnemyListLAST.Contains(AttemptName))
					{
						EnemyVote_EnemyList.Add(AttemptName);
						EnemyVote_VoteResultList.Add(0);
					}
				}
			}
			
			if(MainNetwork.MyPlayer != null && MainNetwork.MyPlayerScript.Current_LevelSettings != null)
			{
				// While the current level settings report no enemies, the timer is reset to 10
				// each frame. It counts down only while enemies remain.
				if(MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount <= 0)
				{
					VoteTimer = 10;
				}
			}
			
			// This countdown only feeds the header number in OnGUI; the enemy poll itself is
			// closed by AddMoreEnemies.
			VoteTimer -= Time.deltaTime;
		}
	}
		
	private void OnGUI () 
	{
		if(!IsActive)
			return;

		// A depth of -9999 draws this GUI in front of OnGUI output with a higher depth.
		GUI.skin.font = _Font;
		
		GUI.depth = -9999;
		
		// Layout uses a virtual screen 1080 units tall. The matrix scales everything by mult, so w
		// and h are the screen size in those units. Example: 3840x2160 gives mult 2, w 1920 and h
		// 1080.
		float mult = (Screen.height / 1080f);
		float w = Screen.width * (1f / mult);
		float h = Screen.height * (1f / mult);
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1f * mult, 1f * mult, 1f));
		
		Color Purple = new Color(132f/255f, 67f/255f, 255f/255f);
		
		// The chat log is discarded whenever the client is not connected, so it starts empty after
		// each reconnect.
		if(TwitchIrc.State != "Connected")
		{
			FullChat = string.Empty;
			FullChatBlack = string.Empty;
		}
		
		//Draw chat
		if(TwitchIrc.State == "Connected" && MainMenu.Open)
		{

			GUI.skin.label.alignment = TextAnchor.LowerRight;
			GUI.skin.label.fontSize = 22;
			GUI.color = Color.black;
			// Chat sits in the bottom-right quarter. The untagged black copy, offset by 2 units
			// and drawn first, is a drop shadow under the white colored text.
			GUI.Label(new Rect(w*0.75f + 2, h - 242f - 50 + 2, w*0.25f - 50f, 242), FullChatBlack);
			GUI.color = Color.white;
			GUI.Label(new Rect(w*0.75f, h - 242f - 50, w*0.25f - 50f, 242), FullChat);

			GUI.skin.label.alignment = TextAnchor.UpperLeft;
		}
		
		
		
		
		if(ItemVote && ItemVote_GameObjectList.Count > 0)
		{
			//HEADER
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			GUI.skin.label.fontSize = 70;
			// Floor(t + 1) shows the countdown rounded up: 19.3 shows 20 and 0.2 shows 1.
			string Header = "Item Voting! " + Mathf.Floor(VoteTimer + 1);
			int XOff = 3;
			GUI.color = Color.black;
			// Four black copies offset diagonally by 3 units form an outline behind the colored
			// header.
			GUI.Label(new Rect(100 + XOff, h - 300f + XOff, w, 200), Header);
			GUI.Label(new Rect(100 - XOff, h - 300f + XOff, w, 200), Header);
			GUI.Label(new Rect(100 - XOff, h - 300f - XOff, w, 200), Header);
			GUI.Label(new Rect(100 + XOff, h - 300f - XOff, w, 200), Header);
			// PingPong(t, 1) rises from 0 to 1 and back every 2 seconds, so the header pulses
			// between a half purple, half white mix and full white.
			GUI.color = Color.Lerp(Purple, Color.white, 0.5f + Mathf.PingPong(Time.time, 1) * 0.5f);
			GUI.Label(new Rect(100, h - 300f, w, 200f), Header);
			
			float AddW = 0;
			// Candidates are laid out left to right, and AddW holds the horizontal offset of the
			// current column.
			for(int i=0; i<ItemVote_GameObjectList.Count; i++)
			{
				GUI.skin.label.fontSize = 0;
				GUI.skin.label.alignment = TextAnchor.UpperCenter;
				int ItemID = ItemVote_GameObjectList[i].GetComponent<ItemNew>().ItemID;
				string ItemName = ItemList.GetStatText(ItemID, 1f);
				string ItemDescription = ItemList.GetStatText(ItemID, 1f, 0.9f);
				
				// The name width is capped at 350 to match the 350-wide description box, and the
				// column is centred on that width.
				float WidthCalcd = GUI.skin.label.CalcSize(new GUIContent(ItemName)).x;
				if(WidthCalcd >= 350f)
					WidthCalcd = 350f;
				
				XOff = 2;
				//SHADOW
				GUI.color = Color.black;
				GUI.Label(new Rect(100f - (350f * 0.5f) + WidthCalcd * 0.5f + AddW + XOff, h - 150f + XOff, 350f, 600f), ItemDescription);
				GUI.Label(new Rect(100f - (350f * 0.5f) + WidthCalcd * 0.5f + AddW + XOff, h - 150f - XOff, 350f, 600f), ItemDescription);
				GUI.Label(new Rect(100f - (350f * 0.5f) + WidthCalcd * 0.5f + AddW - XOff, h - 150f + XOff, 350f, 600f), ItemDescription);
				GUI.Label(new Rect(100f - (350f * 0.5f) + WidthCalcd * 0.5f + AddW - XOff, h - 150f- XOff, 350f, 600f), ItemDescription);
				
				GUI.Label(new Rect(100f - (350f * 0.5f) + WidthCalcd * 0.5f + AddW + XOff, h - 150f, 350f, 600f), ItemDescription);
				GUI.Label(new Rect(100f - (350f * 0.5f) + WidthCalcd * 0.5f + AddW - XOff, h - 150f, 350f, 600f), ItemDescription);
				GUI.Label(new Rect(100f - (350f * 0.5f) + WidthCalcd * 0.5f + AddW, h - 150f + XOff, 350f, 600f), ItemDescription);
				GUI.Label(new Rect(100f - (350f * 0.5f) + WidthCalcd * 0.5f + AddW, h - 150f - XOff, 350f, 600f), ItemDescription);
				
				GUI.color = Color.white;
				GUI.Label(new Rect(100f - (350f * 0.5f) + WidthCalcd * 0.5f + AddW, h - 150f, 350f, 600f), ItemName);
				
				
				
				
				
				
				// Each ItemList.Items entry must hold a Texture under "IconTex" and an int under
				// "Rarity", or these casts throw. The aspect ratio keeps the icon in proportion at
				// 75 units high.
				Texture ItemIcon = (Texture)ItemList.Items[ItemID]["IconTex"];
				float Aspecto = (float)ItemIcon.width / (float)ItemIcon.height;
				
				int Rarity = (int)ItemList.Items[ItemID]["Rarity"];
				Color RayColor = Color.black;	
				// Rarity values other than 0, 1, 2, 10 and 20 leave the ray color black.
				if(Rarity == 0)
				{
					RayColor = new Color(174f/255f, 190f/255f, 203f/255f);
				}
				if(Rarity == 1)
				{
					RayColor = new Color(0f/255f, 200f/255f, 17f/255f);
				}
				if(Rarity == 2)
				{
					RayColor = new Color(255f/255f, 0f/255f, 0f/255f);
				}
				if(Rarity == 10)
				{
					RayColor = new Color(216f/255f, 112f/255f, 0f/255f);
				}
				if(Rarity == 20)
				{
					RayColor = new Color(209f/255f, 0f/255f, 255f/255f);
				}
				
				//Rays
				if(Rarity > 0)
				{
					// Sixteen copies of the icon in the rarity color, shifted 7.5 units every 22.5
					// degrees around a circle, form a colored glow. They are skipped for rarity 0.
					for(int j=16; j>0; j--)
					{
						Vector3 Offset = Quaternion.Euler(0, 0, 360 * (1f/16) * j) * Vector3.up;
						Offset *= 7.5f;
						
						GUI.color = RayColor;
						GUI.DrawTexture(new Rect(100 + (WidthCalcd * 0.5f) - (Aspecto * 75f * 0.5f) + AddW + Offset.x, h - 150f - 88 + Offset.y, Aspecto * 75f, 75), ItemIcon, ScaleMode.StretchToFill);
					}
				}
				
				XOff = 3;
				GUI.color = Color.black;
				// Eight black copies offset by 3 units in the diagonal and straight directions
				// form a dark outline between the glow and the icon.
				GUI.DrawTexture(new Rect(100 + (WidthCalcd * 0.5f) - (Aspecto * 75f * 0.5f) + AddW + XOff, h - 150f - 88 + XOff, Aspecto * 75f, 75), ItemIcon, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(100 + (WidthCalcd * 0.5f) - (Aspecto * 75f * 0.5f) + AddW + XOff, h - 150f - 88 - XOff, Aspecto * 75f, 75), ItemIcon, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(100 + (WidthCalcd * 0.5f) - (Aspecto * 75f * 0.5f) + AddW - XOff, h - 150f - 88 + XOff, Aspecto * 75f, 75), ItemIcon, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(100 + (WidthCalcd * 0.5f) - (Aspecto * 75f * 0.5f) + AddW - XOff, h - 150f - 88 - XOff, Aspecto * 75f, 75), ItemIcon, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(100 + (WidthCalcd * 0.5f) - (Aspecto * 75f * 0.5f) + AddW + XOff, h - 150f - 88, Aspecto * 75f, 75), ItemIcon, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(100 + (WidthCalcd * 0.5f) - (Aspecto * 75f * 0.5f) + AddW - XOff, h - 150f - 88, Aspecto * 75f, 75), ItemIcon, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(100 + (WidthCalcd * 0.5f) - (Aspecto * 75f * 0.5f) + AddW, h - 150f - 88 + XOff, Aspecto * 75f, 75), ItemIcon, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(100 + (WidthCalcd * 0.5f) - (Aspecto * 75f * 0.5f) + AddW, h - 150f - 88 - XOff, Aspecto * 75f, 75), ItemIcon, ScaleMode.StretchToFill);
				//RealIcons
				GUI.color = RayColor;
				// Color.Lerp clamps t to 0..1. Here t is negative until PingPong exceeds 0.8, so
				// the icon keeps its rarity color and only flashes toward white near each peak
				// (PingPong 1 gives t = 0.8). Subtracting a multiple of i shifts each candidate's
				// phase, so the flashes ripple across the row.
				GUI.color = Color.Lerp(GUI.color, Color.white, (-4f + Mathf.PingPong(Time.time * 0.3f - ((float)i * 0.04f * 1.5f), 1) * 5f) * 0.8f);
				GUI.color = Color.Lerp(GUI.color, Color.white, (-4f + Mathf.PingPong(Time.time * 0.4f - ((float)i * 0.06f * 1.5f), 1) * 5f) * 0.8f);
				GUI.color = Color.Lerp(GUI.color, Color.white, (-4f + Mathf.PingPong(Time.time * 0.4f - ((float)i * 0.1f * 1.5f), 1) * 5f) * 0.8f);
				GUI.DrawTexture(new Rect(100 + (WidthCalcd * 0.5f) - (Aspecto * 75f * 0.5f) + AddW, h - 150f - 88, Aspecto * 75f, 75), ItemIcon, ScaleMode.StretchToFill);
				
				
				//PERCENTAGE
				GUI.skin.label.alignment = TextAnchor.UpperRight;
				GUI.skin.label.fontSize = 61;
				XOff = 3;
				GUI.skin.label.alignment = TextAnchor.UpperLeft;
				// The "#n" label is the number viewers type. n is i + 1, and OnChannelMessage
				// subtracts 1 to get the index back.
				string Tex = "#" + (i+1) + "\n" + GetVotePerc(i, ItemVote_VoteResultList) + "%";
				
				//SHADOW
				GUI.color = Color.black;
				GUI.Label(new Rect(100 + (WidthCalcd * 0.5f) + (Aspecto * 75f * 0.5f) + 15f + AddW + XOff, h - 150f - 88 + XOff, 200, 200), Tex);
				GUI.Label(new Rect(100 + (WidthCalcd * 0.5f) + (Aspecto * 75f * 0.5f) + 15f + AddW + XOff, h - 150f - 88 - XOff, 200, 200), Tex);
				GUI.Label(new Rect(100 + (WidthCalcd * 0.5f) + (Aspecto * 75f * 0.5f) + 15f + AddW - XOff, h - 150f - 88 + XOff, 200, 200), Tex);
				GUI.Label(new Rect(100 + (WidthCalcd * 0.5f) + (Aspecto * 75f * 0.5f) + 15f + AddW - XOff, h - 150f - 88 - XOff, 200, 200), Tex);
				//ORG
				GUI.color = Color.white;
				GUI.Label(new Rect(100 + (WidthCalcd * 0.5f) + (Aspecto * 75f * 0.5f) + 15f + AddW, h - 150f - 88, 200, 200), Tex);
				
				GUI.skin.label.alignment = TextAnchor.UpperLeft;
				
				
				
				//Next AddW
				AddW += WidthCalcd + 50f;
			}
		}
		else
		if(LevelMaster.LevelIndex >= 1)
		{
			// Nothing is drawn until Update has filled the enemy poll.
			if(EnemyVote_EnemyList.Count <= 0)
			{
				return;
			}
			
			// Moves the whole enemy panel 31 units below where the item panel is drawn.
			int HeightOverall = 31;
			
			//Means EnemyVoting
			//HEADER
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			GUI.skin.label.fontSize = 70;
			string Header = "Enemy Voting! ";
			if(VoteTimer > 0)
			{
				Header = "Enemy Voting! " + Mathf.Floor(VoteTimer + 1);
			}
			int XOff = 3;
			GUI.color = Color.black;
			GUI.Label(new Rect(100 + XOff, h - 300f + HeightOverall + XOff, w, 200), Header);
			GUI.Label(new Rect(100 - XOff, h - 300f + HeightOverall + XOff, w, 200), Header);
			GUI.Label(new Rect(100 - XOff, h - 300f + HeightOverall - XOff, w, 200), Header);
			GUI.Label(new Rect(100 + XOff, h - 300f + HeightOverall - XOff, w, 200), Header);
			GUI.color = Color.Lerp(Purple, Color.white, 0.5f + Mathf.PingPong(Time.time, 1) * 0.5f);
			GUI.Label(new Rect(100, h - 300f + HeightOverall, w, 200f), Header);
			
			//PERCENTAGE
			GUI.skin.label.fontSize = 30;
			
			
			float AddW = 0;
			for(int i=0; i<EnemyVote_EnemyList.Count; i++)
			{
				Texture Tex = null;
				
				// The Hashtable indexer yields null for a missing key, so a name with no texture
				// is logged and skipped. AddW is not advanced for it, so later candidates move
				// left but keep their numbers i + 1.
				Tex = (Texture)EnemyTexturesHash[EnemyVote_EnemyList[i].ToLower()];
				
				if(Tex == null)
				{
					print(EnemyVote_EnemyList[i]);
					continue;
				}
				
				float Aspecto = (float)Tex.width / (float)Tex.height;
				
				// Sixteen black copies shifted 6.5 units around a circle draw a silhouette outline
				// behind the enemy picture.
				for(int j=16; j>0; j--)
				{
					Vector3 Offset = Quaternion.Euler(0, 0, 360 * (1f/16) * j) * Vector3.up;
					Offset *= 6.5f;
					GUI.color = Color.black;
					GUI.DrawTexture(new Rect(100 + AddW + Offset.x, h - 150f - 88 + HeightOverall + Offset.y, Aspecto * 160f, 160f), Tex, ScaleMode.StretchToFill);
				}
				
				GUI.color = Purple;
				GUI.color = Color.Lerp(GUI.color, Color.white, (-4f + Mathf.PingPong(Time.time * 0.3f - ((float)i * 0.04f * 1.5f), 1) * 5f) * 0.8f);
				GUI.color = Color.Lerp(GUI.color, Color.white, (-4f + Mathf.PingPong(Time.time * 0.4f - ((float)i * 0.06f * 1.5f), 1) * 5f) * 0.8f);
				GUI.DrawTexture(new Rect(100 + AddW, h - 150f - 88 + HeightOverall, Aspecto * 160f, 160f), Tex, ScaleMode.StretchToFill);
				
				
				//PERCENTAGE
				GUI.skin.label.alignment = TextAnchor.UpperRight;
				GUI.skin.label.fontSize = 61;
				XOff = 3;
				GUI.skin.label.alignment = TextAnchor.UpperLeft;
				string SuperTex = "#" + (i+1) + "\n" + GetVotePerc(i, EnemyVote_VoteResultList) + "%";
				
				//SHADOW
				GUI.color = Color.black;
				GUI.Label(new Rect(100 + AddW + (Aspecto * 160f) + 10 + XOff, h - 150f - 88 + 40 + HeightOverall + XOff, 200, 200), SuperTex);
				GUI.Label(new Rect(100 + AddW + (Aspecto * 160f) + 10 + XOff, h - 150f - 88 + 40 + HeightOverall - XOff, 200, 200), SuperTex);
				GUI.Label(new Rect(100 + AddW + (Aspecto * 160f) + 10 - XOff, h - 150f - 88 + 40 + HeightOverall + XOff, 200, 200), SuperTex);
				GUI.Label(new Rect(100 + AddW + (Aspecto * 160f) + 10 - XOff, h - 150f - 88 + 40 + HeightOverall - XOff, 200, 200), SuperTex);
				//ORG
				GUI.color = Color.white;
				GUI.Label(new Rect(100 + AddW + (Aspecto * 160f) + 10, h - 150f - 88 + 40 + HeightOverall, 200, 200), SuperTex);
				
				GUI.skin.label.alignment = TextAnchor.UpperLeft;
				
				
				
				//Next AddW
				AddW += Aspecto * 160f + 150f;
			}
		}
	}
	
	void OnServerMessage(string message)
    {
        // Server messages are only logged.
        Debug.Log(message);
    }
	
	public string FullChat = string.Empty;
	public string FullChatBlack = string.Empty;

    void OnChannelMessage(Irc.ChannelMessageEventArgs channelMessageArgs, string _BadgeInfo)
    {
        // FullChat carries rich-text color tags while FullChatBlack holds the same text without
        // them, so the black shadow label drawn under it shows no colored text. Both strings grow
        // with every message and are only emptied when the connection state is not "Connected".
        // A zero-width space after each "<" shows the viewer's tags as text.
        string Message = channelMessageArgs.Message.Replace("<", "<\u200B");
        FullChat += channelMessageArgs.From + ": <color=#9E9E9EFF>" + Message + "</color>\n";
        FullChatBlack += channelMessageArgs.From + ": " + Message + "\n";
		
		// Badge info is read as semicolon-separated key=value pairs, and the first pair containing
		// "bits=" supplies the count. Example: "badges=x;bits=100;color=y" yields 100, which goes
		// to AddViewerBits. Values that are not numbers, or are 0 or less, are ignored.
		if(_BadgeInfo.Length > 0)
		{
			if(_BadgeInfo.Contains("bits="))
			{
				string[] BadgeParts = _BadgeInfo.Split(';');
				string MonstaTex = string.Empty;
				foreach(string part in BadgeParts)
				{
					if(part.Contains("bits="))
					{
						// Split('=')[1] takes the text between the first and second '=' of that
						// pair.
						MonstaTex = part.Split('=')[1];
						break;
					}
				}
				
				if(MonstaTex != string.Empty)
				{
					int CheN = -1;
					bool ChBool = int.TryParse(MonstaTex, out CheN);
					if(ChBool)
					{
						if(CheN > 0)
						{
							StartCoroutine(AddViewerBits(channelMessageArgs.From, CheN));
						}
					}
				}
			}
		}
		
		// Only messages of 3 characters or fewer can vote, and only the digits 1-9 in them are
		// kept. "#2" becomes 2, "12" parses to 12 and is rejected by the <= 9 check, and "0"
		// leaves empty text so TryParse fails. Every accepted vote is therefore an index from 0 to
		// 8 after the decrement.
		if(channelMessageArgs.Message.Length <= 3)
		{
		
			string FilterText = string.Empty;
			foreach (char Character in channelMessageArgs.Message)
			{
				if (Character == '1' || Character == '2' || Character == '3' || Character == '4' || Character == '5' || Character == '6' || Character == '7' || Character == '8' || Character == '9')
						FilterText += Character;
			}
			
			int VoteResult = -1;
			bool Result = int.TryParse(FilterText, out VoteResult);
			if(Result && VoteResult <= 9) 
			{
				VoteResult--;
				
				//VotenClasses
				if(ItemVote)
				{		
					// Each viewer counts once per poll, by name. Later messages from the same
					// viewer are ignored even if they name another option, and numbers beyond the
					// candidate count are dropped.
					if(VoteResult < ItemVote_VoteResultList.Count)
					if(!ItemVote_ViewersVoted.Contains(channelMessageArgs.From))
					{
						ItemVote_ViewersVoted.Add(channelMessageArgs.From);
						
						ItemVote_VoteResultList[VoteResult]++;
					}
				}
				else
				{
					// When no item poll is open, votes go to the enemy poll, but only once it has
					// candidates.
					if(EnemyVote_EnemyList.Count > 0)
					if(VoteResult < EnemyVote_VoteResultList.Count)
					if(!EnemyVote_ViewersVoted.Contains(channelMessageArgs.From))
					{
						EnemyVote_ViewersVoted.Add(channelMessageArgs.From);
						
						EnemyVote_VoteResultList[VoteResult]++;
					}
				}
			}
		}
    }
    
    void OnExceptionThrown (System.Exception exeption) 
	{
        Debug.Log(exeption);
    }

	/// <summary>
	/// Gates Update and OnGUI. While false, nothing is drawn and no poll advances, but the chat
	/// handlers still log, count votes and handle Bits.
	/// </summary>
	public static bool IsActive = false;

	public Font _Font;

	public static Twitch _Twitch;

	/// <summary>
	/// In seconds and shared by both polls: StartItemVote sets it to 20, and the enemy phase resets
	/// it to 10 while no enemies are left.
	/// </summary>
	public static float VoteTimer = 0;
	public static float VoteEndedTime = 0;
	public static bool ItemVote = false;
	/// <summary>
	/// Parallel lists: entry i of ItemVote_VoteResultList is the tally for object i of
	/// ItemVote_GameObjectList.
	/// </summary>
	public static List<GameObject> ItemVote_GameObjectList = new List<GameObject>();
	public static List<int> ItemVote_VoteResultList = new List<int>();
	
	public static bool GlitchChests = false;
		
	/// <summary>
	/// Names of viewers who have voted in the current item poll; StartItemVote clears it.
	/// </summary>
	public static HashSet<string> ItemVote_ViewersVoted = new HashSet<string>();
	
	
	
	//Enemy stuff
	public static List<string> EnemyVote_EnemyList = new List<string>();
	/// <summary>
	/// Tallies for the enemy poll, index-aligned with EnemyVote_EnemyList.
	/// </summary>
	public static List<int> EnemyVote_VoteResultList = new List<int>();
	public static List<List<string>> EnemyList;
	public Texture[] EnemyTextures;
	/// <summary>
	/// The previous poll's candidates, which Update keeps out of the next poll.
	/// </summary>
	public static List<string> EnemyVote_EnemyListLAST = new List<string>();

	public static HashSet<string> EnemyVote_ViewersVoted = new HashSet<string>();
	
	/// <summary>
	/// Each viewer's leftover Bits after every full 10 has been spent on items, kept across polls.
	/// </summary>
	public static Hashtable ViewerBits = new Hashtable();
	public static Hashtable ViewerBitsDrones = new Hashtable();
	Hashtable EnemyTexturesHash = new Hashtable();
	
	
	
	/// <summary>
	/// Returns the share of all votes in the list that went to entry _numb, rounded to the nearest
	/// whole percent, or 0 when nobody has voted. Example: tallies 3, 1 give 75 and 25, while 1, 1,
	/// 1 give 33 each, so the shares need not add up to 100.
	/// </summary>
	private int GetVotePerc(int _numb, List<int> _VoteList)
	{
		int DivideBy = 0;
		foreach(int Numb in _VoteList)
		{
			DivideBy += Numb;
		}
		
		if(DivideBy <= 0)
			return 0;
		
		return Mathf.RoundToInt((float)_VoteList[_numb] / (float)DivideBy * 100f);
	}
	
	
	/// <summary>
	/// Opens a 20-second item poll with empty lists. The caller must then fill
	/// ItemVote_GameObjectList and ItemVote_VoteResultList in step, one tally per object, before
	/// Update reads them.
	/// </summary>
	public static void StartItemVote()
	{
		ItemVote = true;
		VoteTimer = 20;

		ItemVote_GameObjectList.Clear();
		ItemVote_VoteResultList.Clear();
		ItemVote_ViewersVoted.Clear();
	}


	
	
	/// <summary>
	/// Picks the enemy winner with the same tie rule as the item poll, then moves the candidates
	/// into EnemyVote_EnemyListLAST and clears the poll so Update builds a new one. Spawning
	/// happens only if there was a winner and level settings exist for Zpos.
	/// </summary>
	public static void AddMoreEnemies(int Zpos)
	{
		string LeType = string.Empty;
		
		//Get Highest percentage
		if(EnemyVote_EnemyList.Count > 0)
		{
			int BestPerc = 0;
			for(int i=0; i<EnemyVote_EnemyList.Count; i++)
			{
				if(_Twitch.GetVotePerc(i, EnemyVote_VoteResultList) >= BestPerc)
				{
					BestPerc = _Twitch.GetVotePerc(i, EnemyVote_VoteResultList);
				}
			}
			
			//Check to see if multiple has the same highest percentage, + add them to array
			List<string> ItemVote_BestChoose = new List<string>();
			for(int i=0; i<EnemyVote_EnemyList.Count; i++)
			{
				if(_Twitch.GetVotePerc(i, EnemyVote_VoteResultList) >= BestPerc)
				{
					ItemVote_BestChoose.Add(EnemyVote_EnemyList[i]);
				}
			}
			
			if(ItemVote_BestChoose.Count > 0)
			{
				LeType = ItemVote_BestChoose[Random.Range(0, ItemVote_BestChoose.Count)];
			}
		}
		
		
		
		
		EnemyVote_EnemyListLAST = new List<string>(EnemyVote_EnemyList);
		EnemyVote_EnemyList.Clear();
		EnemyVote_VoteResultList.Clear();


		// Zpos / 100 is integer division before the float cast, so Zpos rounds down to a multiple
		// of 100: 257 and 299 both look up 200. A missing key yields null, which returns here.
		LevelSettings LSett = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt((float)(Zpos / 100)) * 100];
		if(LSett == null || LeType == string.Empty)
			return;
		
		List<Vector2> Spawns = LSett.EnemySpawnPoints;
		

		List<object> Options = new List<object>();

		// Spawned enemies get a 2.1 spawn delay and a TwitchEnemy marker in their instantiation
		// data.
		Options.Add("SpawnDelay:2.1");
		Options.Add("TwitchEnemy");
		
		// Five enemies spawn by default, three for MaceDude, LavaBeast and bugspawner, and one for
		// bugspawnerbig.
		int SpawnY = 5;
		if(LeType == "MaceDude"){
			SpawnY = 3;
		}
		
		if(LeType == "LavaBeast"){
			SpawnY = 3;
		}
		
		if(LeType == "bugspawner"){
			SpawnY = 3;
		}
		
		if(LeType == "bugspawnerbig"){
			SpawnY = 1;
		}
		
		for(; SpawnY > 0; SpawnY--)
		{
		
			// Each enemy takes a random spawn point, so points can repeat, at depth Zpos;
			// EnemySpawnPoints must not be empty.
			Vector3 SpawnAT = (Vector3)Spawns[Random.Range(0, Spawns.Count)];
			SpawnAT.z = Zpos;
			
			
			// Ground types are scattered up to 3 units sideways, flying types are also raised 2 to
			// 7 units, and LavaBeast and worm are moved 999 units down. A type in none of these
			// lists spawns exactly on the point.
			if(LeType == "jumpy" || LeType == "jumpy2" || LeType == "EaterPlant" || LeType == "dog" || LeType == "spitter" || LeType == "littlebuffdude" || LeType == "floorchomper" || LeType == "bouncer" || LeType == "runner" || LeType == "fatty" || LeType == "hidingdude" || LeType == "bugspawner" || LeType == "bugspawnerbig" || LeType == "runningbombdude" || LeType == "funkydude" || LeType == "spitter2" || LeType == "sniper" || LeType == "EaterPlant2" )
			{
				SpawnAT += Vector3.right * Random.Range(-3f, 3f);
			}
			if(LeType == "DashGhost" || LeType == "copter" || LeType == "crusher" || LeType == "MaceDude" || LeType == "bee" || LeType == "orbguy" || LeType == "dropper" || LeType == "wanderdrone" || LeType == "mush")
			{
				SpawnAT += Vector3.right * Random.Range(-3f, 3f) + Vector3.up *  Random.Range(2f, 7f);
			}
			if(LeType == "LavaBeast" || LeType == "worm")
			{
				SpawnAT -= Vector3.up * 999f;
			}

			GameObject GO = PhotonNetwork.InstantiateSceneObject(LeType, SpawnAT, Quaternion.identity, 0, Options.ToArray());
		}
		
	}
	
	/// <summary>
	/// Adds the cheered Bits to the viewer's total and spawns one TwitchBits item per full 10, 0.3
	/// s apart and within 5 units sideways of the local player, keeping the remainder. Example: 7
	/// Bits and then 25 Bits make 32, giving three items with 2 left. MainNetwork.MyPlayer must
	/// exist while items spawn.
	/// </summary>
	public static IEnumerator AddViewerBits(string _ViewerName, int _Bits)
	{
		if(!ViewerBits.Contains(_ViewerName))
		{
			ViewerBits.Add(_ViewerName, 0);
		}
		
		ViewerBits[_ViewerName] = (int)ViewerBits[_ViewerName] + _Bits;
		
		while((int)ViewerBits[_ViewerName] >= 10)
		{
			// The 10 is subtracted before the yield, so another cheer arriving during the wait
			// adds to the reduced total rather than being counted twice.
			ViewerBits[_ViewerName] = (int)ViewerBits[_ViewerName] - 10;
			
			List<object> _Options = new List<object>();
			_Options.Add("ItemID:" + ItemList.ItemNameToID("TwitchBits").ToString());
			_Options.Add("TwitchBits" + ":" + _ViewerName);
			GameObject _Item = PhotonNetwork.InstantiateSceneObject("ItemNew", MainNetwork.MyPlayer.transform.position + new Vector3(Random.Range(-5f, 5f), 0, 0), Quaternion.identity, 0, _Options.ToArray());

			yield return new WaitForSeconds(0.3f);
		}
		
		yield return new WaitForEndOfFrame();
	}
}
