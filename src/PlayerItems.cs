/*
 * Holds references and timer values for a player's items and has no methods, so it only stores
 * state and does nothing itself. The three collections are the only fields given a starting value,
 * and every float starts at zero.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The item objects a player carries (children of the Player prefab) and the item timers the
/// Player scripts keep.
/// </summary>
public class PlayerItems : MonoBehaviour
{
	/// <summary>
	/// Static, so one list is shared by every PlayerItems instance, and with it every player. It
	/// stays when any single player object is destroyed, and it starts empty when the class is
	/// first used.
	/// </summary>
	public static List<GameObject> HomingMissile_List = new List<GameObject>();

	//Popups
	public GameObject ActiveItemReady;
	public GameObject StackingItemEff;
	public GameObject ShowStats;
	public GameObject ShowIsTyping;
	public GameObject PlayerButtonGuide_GameObject;
	/// <summary>
	/// Kept next to its GameObject so callers can use the script without a GetComponent call. The
	/// two fields are assigned separately, and nothing here checks that the script belongs to that
	/// object.
	/// </summary>
	public PlayerButtonGuide PlayerButtonGuide_Script;

	//Particles
	public ParticleSystem SuperJumpBoots;
	public ParticleSystem DamageBoost;
	public ParticleSystem CrazyBombs_Particles;
	public ParticleSystem GlitchHSV_Particles;
	public AudioSource GlitchHSV_Audio;

	//Spawned objects
	public GameObject Drone1;
	public GameObject Drone2;
	public GameObject Drone3;
	public GameObject HomingMissile1;
	public GameObject SuperMissile;
	public GameObject KamikazeBomb_GameObject;
	public GameObject MeleeDrone_GameObject;
	/// <summary>
	/// Unlike the static missile list above, each PlayerItems instance has its own list, created
	/// empty along with the component.
	/// </summary>
	public List<GameObject> WhimsicalStar_List = new List<GameObject>();

	//Timers
	public float HomingMissile1_Timer;
	/// <summary>
	/// These timers start at zero, and nothing here decides their units or whether they count up or
	/// down.
	/// </summary>
	public float SuperMissile_Timer;
	public float BurstShots_Timer;
	public float EmitSpikes_Timer;
	public float SnowFlakes_Timer;
	public float MagicStick_Timer;
	public float SpikedBall_Timer;
	public float Grenade_Timer;
	public float TNT_Timer;

	//BoostedJumps
	public Renderer BoostedJumpsRamp_Renderer;

	//GatlingGun
	public Renderer GatlingGunCharge_Renderer;
	public float GatlingGun_ChargeTimer;
	public float GatlingGun_FireTimer;
	public float GatlingGun_ShootTimer;
	/// <summary>
	/// Starts as Vector3.zero until something assigns a direction.
	/// </summary>
	public Vector3 GatlingGun_ToAttackDir;

	//ElectricField
	public GameObject ElectricField_GameObject;
	public ElectricField ElectricField_Script;

	//SpinningMace
	public GameObject SpinningMace_GameObject;

	//HoverPack
	public GameObject HoverPack_GameObject;
	public HoverPack HoverPack_Script;

	//ProjectileShield
	public GameObject ProjectileShield_GameObject;

	//SafetyBubble
	public GameObject SafetyBubble_GameObject;
	public Renderer SafetyBubble_Renderer;

	//SafetyDuck
	public GameObject SafetyDuck_GameObject;
	public Renderer SafetyDuck_Renderer;

	//SwirlShots
	public GameObject SwirlShots_GameObject;

	//GlitchPixel
	public GameObject GlitchPixelEff_GameObject;

	//LaserCannon
	public GameObject LaserCannonParent_GameObject;
	public Transform LaserCannon_Transform;
	public Transform Laser_Transform;
	public ParticleSystem Laser_Particles;
	public AudioSource Laser_Audio;

	//HeadPlant
	public GameObject HeadPlantParent_GameObject;
	public HeadPlantParent HeadPlantParent_Script;
	public Transform HeadPlantParent_Transform;
	public Transform HeadPlant_Pivot;
	public Transform HeadPlant_MouthPivot;
	public Transform HeadPlant_WireMidPoint;
	public Transform HeadPlant_ToAttack;
	public Animation HeadPlant_Animation;
	public AudioSource HeadPlant_Audio;
	public float HeadPlant_AttackTimer;
	public float HeadPlant_DamageTimer;
	public float HeadPlant_DirTimer;
	public float HeadPlant_DoAttackAnim;

	//HookRope
	public GameObject HookRope_GameObject;
	public Transform HookRope_Hook;
	public Transform HookRope_Rope;
	public Renderer HookRope_Hook_Renderer;
	public Renderer HookRope_Rope_Renderer;
	public float HookRope_AttackTimer;

	//GlitchLaser
	public GameObject GlitchBossLaser_GameObject;
	public Transform GlitchBossLaser_Transform;
	public Transform GlitchBossLaser_Joint1;
	/// <summary>
	/// Typed as SkinnedMeshRenderer rather than Renderer, so blend-shape calls such as
	/// SetBlendShapeWeight can be made on it without a cast.
	/// </summary>
	public SkinnedMeshRenderer GlitchBossLaser_Renderer;
	public Renderer GlitchBossLaser_LaserGlowRenderer;
	public AudioSource GlitchBossLaser_Audio;
	/// <summary>
	/// Being a set, adding the same enemy twice keeps a single entry. It starts empty, and nothing
	/// here ever clears it.
	/// </summary>
	public HashSet<GameObject> GlitchBossLaser_EnemiesHit = new HashSet<GameObject>();
	public float GlitchBossLaser_Timer;
	public float GlitchBossLaser_Rot;
	public float GlitchBossLaser_RotLerp;
	public float GlitchBossLaser_Length;
	public float GlitchBossLaser_Bend;
	public float GlitchBossLaser_BendReduce;
	public float GlitchBossLaser_LaserHitTimer;
}
