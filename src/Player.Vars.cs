/*
 * Awake runs for each copy of a player on every client. It caches the components, unpacks the
 * instantiation data and parents the player under MainNetwork._Players. It then picks the
 * LevelSettings for the level band its z position falls in and appends the player to
 * MainNetwork.PlayersComponents. Only on the owner's client does it send the character, colour and
 * skin as RPCs to all clients and then call DoSetStats.
 */
using UnityEngine;
using System.Collections.Generic;
using MyFunctions;

/// <summary>
/// The player's fields and its own start: it caches its parts, reads its instantiation data
/// [float hsv, string name, int LocalPlayer], registers itself with MainNetwork and, on the owner,
/// sends its character, colour and skin and publishes its starting stats.
/// </summary>
public partial class Player : MonoBehaviour
{
	//Components
	public PhotonView _PhotonView;
	public Transform _Transform;
	public PlayerStats _PlayerStats;
	public PlayerItems _PlayerItems;
	CharacterController _CharacterController;
	public TextMesh PlayerName;
	public TrailRenderer PlayerTrail;

	//Identity and look
	public int LocalPlayer;
	public int OwnerID;
	public Color _Color;
	public float _HSV_Value;

	public Animation _Animation;
	public Transform _Animation_Pivot;
	public Transform _Animation_Transform;
	public Transform _Animation_Parent;
	public Renderer _Animation_Renderer;

	public int _Character;
	public string _CharacterName = string.Empty;
	public int _CharLevel;

	/// <summary>
	/// These start at the same defaults that the owner's PlayerPrefs lookups in Awake fall back on.
	/// </summary>
	public string __Skin = "Default";
	public float __SkinColor;
	public float __SkinIntensity;

	public float PlayerNameY = 2f;
	float RunSpeed = 1f;
	float IdleSpeed = 1f;
	bool DoXMirrorScale;
	int DoXMirrorScaleDir = 1;

	int NibbleRnd;
	Transform Nibble_BodypartsFolder;

	//Effects
	public ParticleSystem PlayerTrailParticles;
	public ParticleSystem DiveParticles;
	public ParticleSystem DashParticles;
	public ParticleSystem SawMassacreParticles;
	public Transform CharLevelParticles;
	ParticleSystem.EmissionModule DiveParticles_EmissionModule;
	ParticleSystem.EmissionModule DashParticles_EmissionModule;
	ParticleSystem.EmissionModule SawMassacreParticles_EmissionModule;
	public GameObject HeartsEffect;
	int HeartsOld;

	//Audio
	public AudioSource Audio_DiveImpact;
	public AudioSource Audio_ShowStats;
	public AudioSource Audio_ActiveItem;
	public AudioSource Audio_ActiveItemReady;
	public AudioSource Audio_ActiveItemError;
	public AudioSource Audio_SawMassacre;
	public AudioSource Audio_SawMassacreTimer;
	public AudioSource Audio_Dive;
	public AudioSource Audio_Jump;
	public AudioSource Audio_JumpFloorImpact;
	public AudioSource Audio_Hit;
	public AudioSource Audio_HitB;
	public AudioSource Audio_Walk;
	public AudioSource Audio_Dash;
	public AudioSource Audio_Lava;
	public AudioSource Audio_Chat;

	//Level and targets
	public LevelSettings Current_LevelSettings;
	public Transform GhostPlayer;
	public Transform ToAttack;
	RaycastHit hit;

	//Movement
	Vector3 moveDirection;
	float jumpspeed;
	float fallspeed;
	float JumpIncrease;
	float JumpIncreaseTime;
	float DoJumpStop;
	int DoJump;
	int DoDoubleJump;
	bool DoDive;
	bool DidDive;
	int DoDive_PressedDown;
	float DoDiveDelay;
	int DiveBounces;
	bool DoHover;
	bool isGrounded;
	int walltouch;
	int walltouch_forAnim;
	float wallreleaseDelay;
	float makeMovementSteady;
	float Input_MoveDir;
	float ZPos;
	Vector3 LastPos;
	public Vector3 LastStablePos;
	float LastStablePos_Timer;
	float LastTouchY;

	//Lava
	public bool IsInLava;
	public Vector3 IsInLava_Pos;
	public float IsInLava_Timer;
	float DisableLava;
	int LavaBootsNumb;

	//Hits
	float Hit;
	float Hit_shakingTimer;
	Vector3 Hit_shakingVec;
	public float Invincible;
	public bool HasTakenDamage;
	public bool isDead;

	//Animation and sync
	int AnimState;
	float LandingSqueezeTime;
	float DashVal;
	Vector3 DashDir;
	bool DoAudio_Dash;
	int Do_Audio;
	bool IsTyping;
	float DoSlow;
	float GlitchHSVTimer;
	Vector3 SpiderStickToCeiling;
	float SpiderStickToCeilingDelay;
	bool SpiderStickToCeilingAnim;
	bool Remote_PlayerIsPorting;
	float IsSendingData;

	//Platforms
	public int IsStandingOnPlatform_ID = -1;
	int IsStandingOnPlatform_oldID = -1;
	Transform IsStandingOnPlatform_Transform;
	public Vector2 IsStandingOnPlatform_RelPos;

	//Portal
	bool WentThroughPortalAnim;
	float WentThroughPortalAnim_Timer;
	Vector3 WentThroughPortalAnim_Pos;

	//HookRope
	Vector3 Rope_Pos;
	float Rope_Anim;
	float Rope_Dist;

	//Items
	bool BoostedJumps_Active;
	float BoostedJumps_Val;
	float ShowStats_Timer;
	bool ShowActiveItemReady;
	public int ActiveItemCooldown;
	public int ActiveItemCooldownMax;
	float ActiveItemCooldownTimer;
	public string ActiveItemCooldownType = string.Empty;
	public bool SetInitialItemCD;
	float BombShake;
	float DoDmgBoost;
	float Do_SawMassacre;
	Vector2 SawMassacreDir;
	Vector2 SawMassacreDirLerp;
	bool LaserCannonIsRunning;
	bool CrazyBombs;
	float CrazyBombsMsgTimer;
	public string RandomUpgradeWhat = string.Empty;
	public float CritRing_FireRateScale;
	public float CritRing_Timer;
	public int FuriousStacks;
	public float FuriousTimer;
	public int ToughCoinsStacks;
	public float ToughCoinsTimer;
	float AttackTimer;
	public int DoDeterminedShots;
	float CacophonyTimer;
	float PlasmaGunTimer;

	//Feel
	int DoDoubleJumpSpinReset;
	float DoubleJumpRot;
	float DoubleJumpDir = 1f;
	float AudioWalkTimer;
	bool PlayLavaSound;
	bool DoLavaParticles;
	float Skin_GlitchTimer;
	float Skin_GlitchVal;

	/// <summary>
	/// Reads instantiationData[0] to [2] with unboxing casts, so they must hold a float, a string
	/// and an int in that order; any other type throws InvalidCastException.
	/// </summary>
	private void Awake()
	{
		_PhotonView = GetComponent<PhotonView>();
		_Transform = transform;
		_PlayerStats = GetComponent<PlayerStats>();
		_PlayerItems = GetComponent<PlayerItems>();
		_CharacterController = GetComponent<CharacterController>();

		_HSV_Value = (float)_PhotonView.instantiationData[0];
		gameObject.name = (string)_PhotonView.instantiationData[1];
		LocalPlayer = (int)_PhotonView.instantiationData[2];
		// Taken from the Photon owner, not from the instantiation data.
		OwnerID = _PhotonView.owner.ID;

		_Transform.parent = MainNetwork._Players;
		ZPos = _Transform.position.z;
		LastPos = _Transform.position;
		LastStablePos = _Transform.position;
		LastTouchY = _Transform.position.y;

		// Levels are 100 units apart in z. For example, z 205 gives 2.05, which rounds to 2, so
		// the key is 200. z 350 gives 3.5, which Mathf.RoundToInt rounds to the even 4, so the key
		// is 400. If the hash has no entry for the key, LevelMaster._LevelSettings is used
		// instead.
		int _LevelKey = Mathf.RoundToInt(_Transform.position.z / 100f) * 100;
		if (LevelMaster._LevelSettings_Hash.ContainsKey(_LevelKey))
			Current_LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[_LevelKey];
		else Current_LevelSettings = LevelMaster._LevelSettings;

		PlayerComponents _Components = new PlayerComponents();
		_Components._PhotonView = _PhotonView;
		_Components._Transform = _Transform;
		_Components._Player = this;
		// Builds a new array one entry longer and swaps it in, so code holding the old array does
		// not see this player. Nothing here checks whether the player is already listed.
		List<PlayerComponents> _List = new List<PlayerComponents>(MainNetwork.PlayersComponents);
		_List.Add(_Components);
		MainNetwork.PlayersComponents = _List.ToArray();

		// Only the owner's slot-0 player becomes MyPlayer; other local players of the same client
		// are registered only in PlayersComponents.
		if (_PhotonView.isMine && LocalPlayer == 0)
		{
			MainNetwork.MyPlayer = _Transform;
			MainNetwork.MyPlayerScript = this;
			MainNetwork.MyPlayerPhotonView = _PhotonView;
		}

		// EmissionModule is a struct, but it still refers to its particle system, so later changes
		// made through these cached copies reach the systems.
		DiveParticles_EmissionModule = DiveParticles.emission;
		DashParticles_EmissionModule = DashParticles.emission;
		SawMassacreParticles_EmissionModule = SawMassacreParticles.emission;

		_PlayerItems.PlayerButtonGuide_Script.LocalPlayer = LocalPlayer;
		SetHostNameIndicator();

		// PhotonTargets.All also delivers each RPC to this client, so the owner applies its own
		// character, colour and skin the same way remote copies do.
		if (_PhotonView.isMine)
		{
			string _Char = PlayerPrefs.GetString("PlayerChar", "Chap");
			// The character name defaults to Chap. Its level is loaded from the ES3 key made of
			// that name plus Level_V2, or 0 if the key is missing.
			_PhotonView.RPC("DoSetChar", PhotonTargets.All, _Char, ES3.Load<int>(_Char + "Level_V2", 0, MainNetwork._ES3Settings));
			// Sends the hue read from instantiationData[0].
			_PhotonView.RPC("DoSetColor", PhotonTargets.All, _HSV_Value);
			_PhotonView.RPC("DoSetSkin", PhotonTargets.All, PlayerPrefs.GetString("PlayerSkin", "Default"), PlayerPrefs.GetFloat("SkinColor", 0f), PlayerPrefs.GetFloat("SkinIntensity", 0f));
			DoSetStats(false);
		}
	}
}
