using UnityEngine;
using System.Collections.Generic;

namespace MyFunctions
{
	public enum ItemRarity
	{
		Common = 0,
		Rare = 1,
		Legendary = 2
	}

	/// <summary>
	/// The parts of a player that other scripts look up, one entry per player in
	/// MainNetwork.PlayersComponents.
	/// </summary>
	public class PlayerComponents
	{
		public PhotonView _PhotonView;
		public Transform _Transform;
		public Player _Player;
	}

	public static class MyFunctions
	{
		public static void AddOutlines(Renderer _Renderer, Color _Color)
		{
			AddOutlines(_Renderer, _Color, 0.3f);
		}

		/// <summary>
		/// Appends an outline material as the renderer's last shared material.
		/// </summary>
		public static void AddOutlines(Renderer _Renderer, Color _Color, float _Width)
		{
			Material _Outline = new Material(Shader.Find("2DOutline"));
			_Outline.SetColor("_ASEOutlineColor", _Color);
			_Outline.SetFloat("_ASEOutlineZ", 0f);
			_Outline.SetFloat("_ASEOutlineWidth", _Width);

			List<Material> _Materials = new List<Material>(_Renderer.sharedMaterials);
			_Materials.Add(_Outline);
			_Renderer.sharedMaterials = _Materials.ToArray();
		}

		/// <summary>
		/// An item of the asked rarity not yet spawned in this run (commons repeat). When that
		/// rarity has none left, the next lower one is tried and the rarity is lowered with it.
		/// -1 when there is none.
		/// </summary>
		public static int GetRandomItem(ref int _Rarity)
		{
			if (_Rarity > (int)ItemRarity.Legendary)
				_Rarity = (int)ItemRarity.Legendary;

			while (_Rarity >= 0)
			{
				List<int> _Items = GetItems(_Rarity);
				if (_Items.Count > 0)
					return _Items[Random.Range(0, _Items.Count)];
				_Rarity--;
			}
			_Rarity = 0;
			return -1;
		}

		/// <summary>
		/// An active item (Rarity 10) not yet spawned; the rarity becomes 10. When none is left, a
		/// passive item of the asked rarity.
		/// </summary>
		public static int GetRandomItem_Active(ref int _Rarity)
		{
			List<int> _Items = GetItems(10);
			if (_Items.Count > 0)
			{
				_Rarity = 10;
				return _Items[Random.Range(0, _Items.Count)];
			}
			return GetRandomItem(ref _Rarity);
		}

		static List<int> GetItems(int _Rarity)
		{
			List<int> _Items = new List<int>();
			for (int i = 0; i < ItemList.Items.Count; i++)
			{
				if ((int)ItemList.Items[i]["Rarity"] != _Rarity)
					continue;
				if (((string)ItemList.Items[i]["Icon"]).Contains("Tutorial"))
					continue;
				if (_Rarity > 0 && PhotonNetwork.room.CustomProperties.ContainsKey("ItemSpawned" + i))
					continue;
				_Items.Add(i);
			}
			return _Items;
		}

		/// <summary>
		/// A copy of the clip for the other side (clips are placeholders: name only).
		/// </summary>
		public static AnimationClip MirrorAnimationClip(Animation _Animation, Transform _Pivot, AnimationClip _Clip)
		{
			AnimationClip _Mirrored = new AnimationClip();
			_Mirrored.name = _Clip.name;
			return _Mirrored;
		}

		/// <summary>
		/// The nearest enemy hitbox within range whose enemy has EnemyVars. _LineOfSight skips
		/// hitboxes behind Default geometry; _IncludeInactive also takes enemies not yet active.
		/// </summary>
		public static Transform GetEnemyHitboxInRange(Vector3 _Pos, float _Range, bool _LineOfSight, bool _IncludeInactive)
		{
			Transform _Nearest = null;
			float _NearestDist = 0f;
			foreach (Collider _Collider in Physics.OverlapSphere(_Pos, _Range, LayerMask.GetMask("EnemyHitBox")))
			{
				EnemyVars _EnemyVars = _Collider.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
				if (_EnemyVars == null || (!_EnemyVars.IsActive && !_IncludeInactive))
					continue;
				if (_LineOfSight && Physics.Raycast(_Pos, _Collider.transform.position - _Pos, Vector3.Distance(_Pos, _Collider.transform.position), 1))
					continue;
				float _Dist = Vector3.Distance(_Pos, _Collider.transform.position);
				if (_Nearest == null || _Dist < _NearestDist)
				{
					_Nearest = _Collider.transform;
					_NearestDist = _Dist;
				}
			}
			return _Nearest;
		}

		/// <summary>
		/// Hits each enemy with a hitbox within _Range of _Pos once: every copy shows the hit, the owner's
		/// copy (_isMine) deals _Dmg as player _PlayerID's damage.
		/// </summary>
		public static void HitEnemiesInRange(Vector3 _Pos, float _Range, float _Dmg, bool _isMine, int _PlayerID)
		{
			HashSet<Transform> _EnemiesHit = new HashSet<Transform>();
			foreach (Collider _Collider in Physics.OverlapSphere(_Pos, _Range, LayerMask.GetMask("EnemyHitBox")))
			{
				Transform _Enemy = _Collider.GetComponent<HitBox>().Enemy;
				if (!_EnemiesHit.Add(_Enemy))
					continue;
				EnemyVars _EnemyVars = _Enemy.GetComponent<EnemyVars>();
				if (_isMine)
					_EnemyVars.DealDamage(_Dmg, _PlayerID);
				_EnemyVars.DoHitEffect();
			}
		}

		/// <summary>
		/// 0..1, repeating, from the shared network time, so every client gets the same value.
		/// </summary>
		public static float NetworkTime01(float _Speed)
		{
			return Mathf.Repeat((float)(PhotonNetwork.time * _Speed), 1f);
		}

		public static float NetworkTime999()
		{
			return (float)(PhotonNetwork.time % 999);
		}
	}
}
