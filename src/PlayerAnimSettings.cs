/*
 * Prepares a character's legacy Animation on Awake. It applies per-clip speed multipliers and adds
 * an opposite-side clip for each clip with Left or Right in its name, mirrored by
 * MirrorAnimationClip unless DoXMirrorScale reuses the clip as is. It also adds black and white
 * outlines. LateUpdate optionally squares the pivot's local scale each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerAnimSettings : MonoBehaviour {
	public Renderer _Renderer;
	public float PlayerNameY;
	public bool DoPivotScale;
	public Transform PivotOrJoint1;
	public bool DoXMirrorScale;
	public int DoXMirrorScaleDir = 1;
	public float TrailY, TrailWidth;
	public GameObject _TrailDustParticles;
	public float
		idle = 1, jumpUp = 1, jumpUpIdle = 1,
		run = 1,
		jump = 1,
		wall = 1,
		jumpSide = 1;

	private void Awake() {
		Animation _Animation = GetComponent<Animation>();

		_Animation["idle"].speed = idle;
		_Animation["jumpUp"].speed = jumpUp;
		_Animation["jumpUpIdle"].speed = jumpUpIdle;

		List<string> AnimNames = new List<string>();
		List<string> NewAnimNames = new List<string>();
		// Names are gathered first and clips are added in a second loop, so states are not added
		// while the animation's states are being enumerated.
		foreach (AnimationState _State in _Animation) {
			if (_State.name.Contains("Left") || _State.name.Contains("Right")) {
				string NewName = _State.name;
				// For example, runLeft becomes runRight. A name containing both words has every
				// Left changed to Right and nothing else.
				if (NewName.Contains("Left")) {
					NewName = NewName.Replace("Left", "Right");
				} else {
					NewName = NewName.Replace("Right", "Left");
				}
				AnimNames.Add(_State.name);
				NewAnimNames.Add(NewName);
			}
		}
		for (int a = 0; a < AnimNames.Count; a++) {
			if (!DoXMirrorScale)
				_Animation.AddClip(MyFunctions.MyFunctions.MirrorAnimationClip(_Animation, PivotOrJoint1, _Animation[AnimNames[a]].clip), NewAnimNames[a]);
			else _Animation.AddClip(_Animation[AnimNames[a]].clip, NewAnimNames[a]);
		}

		_Animation["runLeft"].speed = run;
		_Animation["runRight"].speed = run;

		_Animation["jumpLeft"].speed = jump;
		_Animation["jumpRight"].speed = jump;

		_Animation["wallLeft"].speed = wall;
		_Animation["wallRight"].speed = wall;

		_Animation["jumpLeft"].speed = jumpSide;
		_Animation["jumpRight"].speed = jumpSide;

		//add outline
		MyFunctions.MyFunctions.AddOutlines(_Renderer, Color.black);
		MyFunctions.MyFunctions.AddOutlines(_Renderer, Color.white);

		// These changes go to sharedMaterials, so they affect the material asset and every
		// renderer that shares it.
		_Renderer.sharedMaterials[_Renderer.sharedMaterials.Length-1].SetColor("_ASEOutlineColor", Color.white);
		_Renderer.sharedMaterials[_Renderer.sharedMaterials.Length-1].SetFloat("_ASEOutlineZ", -17);
		_Renderer.sharedMaterials[_Renderer.sharedMaterials.Length-1].SetFloat("_ASEOutlineWidth", .49f);
	}

	private void LateUpdate() {
		if(DoPivotScale){
			Vector3 NewScale = PivotOrJoint1.localScale;
			// Zero or oversized components are replaced with 1e-6 before squaring.
			if(NewScale.x == 0 || Mathf.Abs(NewScale.x) > 9999) NewScale.x = .000001f;
			if(NewScale.y == 0 || Mathf.Abs(NewScale.y) > 9999) NewScale.y = .000001f;
			if(NewScale.z == 0 || Mathf.Abs(NewScale.z) > 9999) NewScale.z = .000001f;
			// Squares each component: 0.5 becomes 0.25, -2 becomes 4 (the sign is lost), and a
			// zero becomes 1e-12.
			PivotOrJoint1.localScale = Vector3.Scale(NewScale, NewScale);
		}
	}
}
