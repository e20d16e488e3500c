/*
 * Builds a player's visible character and skin from Photon RPCs. DoSetChar activates the child of
 * _Animation_Pivot whose name matches the requested character and hides the rest. It copies that
 * child's PlayerAnimSettings into the player's animation, name label, trail, speed and
 * level-particle fields. For the "Nibble" character it also builds a seeded set of body parts.
 * DoSetSkin uses the _Animation_Renderer that DoSetChar picked, so the character must be set
 * before the skin. The local owner with LocalPlayer 0 saves the chosen character and skin to
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using MyFunctions;

/// <summary>
/// Mafia - Photon Multiplayer 3D Online Game
/// </summary>
public partial class Player : MonoBehaviour
{
	/// <summary>
	/// Set character model
	/// </summary>
	[PunRPC]
	void DoSetChar(string _Char, int _Level)
	{
		// CharId counts every child visited, active or not, so _Character ends up as the matching
		// child's sibling index.
		int CharId = 0;
		foreach (Transform Child in _Animation_Pivot)
		{
			if (Child.gameObject.name == _Char)
			{
				Child.gameObject.SetActive(true);
				_Animation = Child.GetComponent<Animation>();
				_Animation_Transform = _Animation.transform;
				_Animation_Renderer = Child.GetComponent<PlayerAnimSettings>()._Renderer;

				DoXMirrorScale = Child.GetComponent<PlayerAnimSettings>().DoXMirrorScale;
				DoXMirrorScaleDir = Child.GetComponent<PlayerAnimSettings>().DoXMirrorScaleDir;
				PlayerNameY = Child.GetComponent<PlayerAnimSettings>().PlayerNameY;
				PlayerName.transform.localPosition = Vector3.up * Child.GetComponent<PlayerAnimSettings>().PlayerNameY;

				PlayerTrail.transform.localPosition = Vector3.up * Child.GetComponent<PlayerAnimSettings>().TrailY;
				PlayerTrail.widthMultiplier = Child.GetComponent<PlayerAnimSettings>().TrailWidth;
				PlayerTrailParticles.transform.localPosition = Vector3.up * Child.GetComponent<PlayerAnimSettings>().TrailY;

				RunSpeed = Child.GetComponent<PlayerAnimSettings>().run;
				IdleSpeed = Child.GetComponent<PlayerAnimSettings>().idle;

				CharLevelParticles.transform.localPosition = new Vector3(0f, Child.GetComponent<PlayerAnimSettings>().TrailY, -1f);
				// Child 0 is never played or stopped; child i plays only when i + 1 equals _Level.
				// Level 3 plays child 2 and stops the rest, while level 1 matches no child and
				// stops every one from index 1 on.
				for (int i = 0; i < CharLevelParticles.childCount; i++)
				{
					if (i > 0)
					{
						if (i + 1 == _Level)
						{
							CharLevelParticles.GetChild(i).GetComponent<ParticleSystem>().Play();
						}
						else
						{
							CharLevelParticles.GetChild(i).GetComponent<ParticleSystem>().Stop();
						}
					}
				}

				_Character = CharId;
				_CharacterName = Child.gameObject.name;
				_CharLevel = _Level;

				// Only the owning instance with LocalPlayer 0 saves the choice, so remote copies
				// and other local players leave the saved character alone.
				if (_PhotonView.isMine && LocalPlayer == 0)
				{
					PlayerPrefs.SetString("PlayerChar", _CharacterName);
				}

				//Nibble Character
				if (Child.gameObject.name == "Nibble")
				{
					// The owner publishes a random seed as a room property keyed by its view ID
					// plus "NibbleRnd", so other clients can read the same value for this player.
					if(_PhotonView.isMine)
					{
						ExitGames.Client.Photon.Hashtable RoomProps = new ExitGames.Client.Photon.Hashtable();
						RoomProps.Add(_PhotonView.viewID.ToString() + "NibbleRnd", Random.Range(0, 99999));
						PhotonNetwork.room.SetCustomProperties(RoomProps);
					}

					if(PhotonNetwork.room.CustomProperties.ContainsKey(_PhotonView.viewID.ToString() + "NibbleRnd"))
					{
						NibbleRnd = (int)PhotonNetwork.room.CustomProperties[_PhotonView.viewID.ToString() + "NibbleRnd"];
					}

					// A positive "NibbleInit" in PlayerPrefs replaces the room seed on this
					// client.
					if(PlayerPrefs.GetInt("NibbleInit", 0) > 0)
					{
						NibbleRnd = PlayerPrefs.GetInt("NibbleInit", 0);
					}

					// Seeding the shared Unity random generator makes the part counts, types,
					// positions and rotations below come from one repeatable sequence for a given
					// seed.
					Random.InitState(NibbleRnd);

					// Any earlier BodypartsFolder is destroyed immediately, not at end of frame,
					// so calling this again does not leave two part sets under the character.
					foreach (Transform NibbleChild in Child)
					{
						if (NibbleChild.gameObject.name == "BodypartsFolder")
						{
							DestroyImmediate(NibbleChild.gameObject);
							break;
						}
					}

					Nibble_BodypartsFolder = new GameObject().transform;
					Nibble_BodypartsFolder.gameObject.name = "BodypartsFolder";
					Nibble_BodypartsFolder.parent = Child;
					Nibble_BodypartsFolder.localPosition = Vector3.zero;

					Nibble_Bodyparts Nibble_Bodyparts_C = Nibble_BodypartsFolder.gameObject.AddComponent<Nibble_Bodyparts>();
					Nibble_Bodyparts_C.Nibble_BodypartsPos.Clear();
					Nibble_Bodyparts_C._Player = this;

					int TotalBodyParts = 0;
					// The integer overload excludes the upper bound, so this gives 1 to 3 feet
					// parts. When "NibbleAlive" is 0, the code forces one part here, type 7 below,
					// and no arms or blocks.
					TotalBodyParts = Random.Range(1, 4);
					if(PlayerPrefs.GetInt("NibbleAlive", 0) == 0)
					{
						TotalBodyParts = 1;
					}

					for (int i = 0; i < TotalBodyParts; i = i + 1)
					{
						GameObject Nibble_Bodypart_G = (GameObject)Instantiate(Resources.Load("PlayerNibble_Bodyparts"));
						Nibble_Bodypart_G.transform.parent = Nibble_BodypartsFolder;
						Nibble_Bodypart_G.transform.localPosition = Vector3.zero;
						Nibble_Bodypart_G.transform.localScale = Vector3.one * 0.5f;

						Nibble_Bodyparts_C.Nibble_Animations.Add(Nibble_Bodypart_G.GetComponent<Animation>());

						// This gives a feet type from 1 to 8. The loop keeps only the prefab
						// children whose names contain this digit and "Feet", and destroys all
						// others.
						int Body_Type = Random.Range(1, 9);
						if(PlayerPrefs.GetInt("NibbleAlive", 0) == 0)
						{
							Body_Type = 7; //Disable
						}

						foreach (Transform Child2 in Nibble_Bodypart_G.transform)
						{
							if (Child2.gameObject.name.Contains(Body_Type.ToString()) && Child2.gameObject.name.Contains("Feet") == true)
							{
								// Names with an underscore become joints that get positioned; the
								// rest become outlined renderers. After two AddOutlines calls, the
								// last shared material gets a white outline colour, Z -17 and
								// width 0.49.
								if (Child2.gameObject.name.Contains("_") == true)
								{
									Nibble_Bodyparts_C.Nibble_BodypartsJoints.Add(Child2);
								}
								else
								{
									Nibble_Bodyparts_C.Nibble_BodypartsRenderers.Add(Child2.GetComponent<Renderer>());
									MyFunctions.MyFunctions.AddOutlines(Child2.GetComponent<Renderer>(), Color.black);
									MyFunctions.MyFunctions.AddOutlines(Child2.GetComponent<Renderer>(), Color.white);
									Child2.GetComponent<Renderer>().sharedMaterials[Child2.GetComponent<Renderer>().sharedMaterials.Length - 1].SetColor("_ASEOutlineColor", Color.white);
									Child2.GetComponent<Renderer>().sharedMaterials[Child2.GetComponent<Renderer>().sharedMaterials.Length - 1].SetFloat("_ASEOutlineZ", -17f);
									Child2.GetComponent<Renderer>().sharedMaterials[Child2.GetComponent<Renderer>().sharedMaterials.Length - 1].SetFloat("_ASEOutlineWidth", 0.49f);
								}
							}
							else
							{
								Destroy(Child2.gameObject);
							}
						}

						// The parts are spaced 3.3 apart and centred on x = 0. With three parts, x
						// is -3.3, 0 and 3.3.
						Vector3 Pos = new Vector3(-(TotalBodyParts - 1) * 3.3f * 0.5f + i * 3.3f, 2.5f, 0f);
						Nibble_Bodyparts_C.Nibble_BodypartsPos.Add(Pos);
						// The position goes to the last joint in the list, so each prefab must
						// have added a joint in this pass.
						Nibble_Bodyparts_C.Nibble_BodypartsJoints[Nibble_Bodyparts_C.Nibble_BodypartsJoints.Count - 1].localPosition = Pos;
						Nibble_Bodyparts_C.Nibble_BodypartsRot.Add(0f);
					}

					// TempN copies the joints gathered so far and is not read again in this
					// method.
					List<Transform> TempN = new List<Transform>(Nibble_Bodyparts_C.Nibble_BodypartsJoints);
					int TotalTempArms = TotalBodyParts;
					if(PlayerPrefs.GetInt("NibbleAlive", 0) == 0)
					{
						TotalTempArms = 0; //Disable arms
					}
					
					for (int i = 0; i < TotalTempArms; i = i + 1)
					{
						GameObject Nibble_Bodypart_G = (GameObject)Instantiate(Resources.Load("PlayerNibble_Bodyparts"));
						Nibble_Bodypart_G.transform.parent = Nibble_BodypartsFolder;
						Nibble_Bodypart_G.transform.localPosition = Vector3.zero;
						Nibble_Bodypart_G.transform.localScale = Vector3.one * 0.4f;

						// Arm types run from 1 to 7 and are matched against "Body" children. Each
						// arm uses the same x column as the feet part with the same index.
						int Body_Type = Random.Range(1, 8);

						foreach (Transform Child2 in Nibble_Bodypart_G.transform)
						{
							if (Child2.gameObject.name.Contains(Body_Type.ToString()) && Child2.gameObject.name.Contains("Body") == true)
							{
								if (Child2.gameObject.name.Contains("_") == true)
								{
									Nibble_Bodyparts_C.Nibble_BodypartsJoints.Add(Child2);
								}
								else
								{
									Nibble_Bodyparts_C.Nibble_BodypartsRenderers.Add(Child2.GetComponent<Renderer>());
									MyFunctions.MyFunctions.AddOutlines(Child2.GetComponent<Renderer>(), Color.black);
									MyFunctions.MyFunctions.AddOutlines(Child2.GetComponent<Renderer>(), Color.white);
									Child2.GetComponent<Renderer>().sharedMaterials[Child2.GetComponent<Renderer>().sharedMaterials.Length - 1].SetColor("_ASEOutlineColor", Color.white);
									Child2.GetComponent<Renderer>().sharedMaterials[Child2.GetComponent<Renderer>().sharedMaterials.Length - 1].SetFloat("_ASEOutlineZ", -17f);
									Child2.GetComponent<Renderer>().sharedMaterials[Child2.GetComponent<Renderer>().sharedMaterials.Length - 1].SetFloat("_ASEOutlineWidth", 0.49f);
								}
							}
							else
							{
								Destroy(Child2.gameObject);
							}
						}
						// Arms sit at a random height from 2.5 to 4. Their rotation entry is 180
						// degrees plus or minus up to 20.
						Vector3 Pos = new Vector3(-(TotalBodyParts - 1) * 3.3f * 0.5f + i * 3.3f, Random.Range(2.5f, 4f), 0f);
						Nibble_Bodyparts_C.Nibble_BodypartsPos.Add(Pos);
						Nibble_Bodyparts_C.Nibble_BodypartsJoints[Nibble_Bodyparts_C.Nibble_BodypartsJoints.Count - 1].localPosition = Pos;
						Nibble_Bodyparts_C.Nibble_BodypartsRot.Add(180f + Random.Range(-20f, 20f));
					}

					// This makes 1 to 3 blocks, each with a random scale from 0.3 to 0.8.
					int TotalBlocks = Random.Range(1, 4);
					if (PlayerPrefs.GetInt("NibbleAlive", 0) == 0)
					{
						TotalBlocks = 0; //Disable blocks
					}

					for (int i = 0; i < TotalBlocks; i = i + 1)
					{
						GameObject Nibble_Bodypart_G = (GameObject)Instantiate(Resources.Load("PlayerNibble_Bodyparts"));
						Nibble_Bodypart_G.transform.parent = Nibble_BodypartsFolder;
						Nibble_Bodypart_G.transform.localPosition = Vector3.zero;
						Nibble_Bodypart_G.transform.localScale = Vector3.one * Random.Range(0.3f, 0.8f);

						int Body_Type = Random.Range(1, 3);

						foreach (Transform Child2 in Nibble_Bodypart_G.transform)
						{
							// A block of type 1 or 2 has no separate joint, so the same transform
							// is both the joint that gets positioned and the outlined renderer.
							if (Child2.gameObject.name.Contains(Body_Type.ToString()) && Child2.gameObject.name.Contains("Block") == true)
							{
								Nibble_Bodyparts_C.Nibble_BodypartsJoints.Add(Child2);

								Nibble_Bodyparts_C.Nibble_BodypartsRenderers.Add(Child2.GetComponent<Renderer>());
								MyFunctions.MyFunctions.AddOutlines(Child2.GetComponent<Renderer>(), Color.black);
								MyFunctions.MyFunctions.AddOutlines(Child2.GetComponent<Renderer>(), Color.white);
								Child2.GetComponent<Renderer>().sharedMaterials[Child2.GetComponent<Renderer>().sharedMaterials.Length - 1].SetColor("_ASEOutlineColor", Color.white);
								Child2.GetComponent<Renderer>().sharedMaterials[Child2.GetComponent<Renderer>().sharedMaterials.Length - 1].SetFloat("_ASEOutlineZ", -17f);
								Child2.GetComponent<Renderer>().sharedMaterials[Child2.GetComponent<Renderer>().sharedMaterials.Length - 1].SetFloat("_ASEOutlineWidth", 0.49f);
							}
							else
							{
								Destroy(Child2.gameObject);
							}
						}
						// Each block goes above a random feet column, but with spacing 4 instead
						// of 3.3. With three feet parts, x is -4, 0 or 4, and y is 2.5 to 5.
						Vector3 Pos = new Vector3(-(TotalBodyParts - 1) * 4f * 0.5f + Random.Range(0, TotalBodyParts) * 4f, Random.Range(2.5f, 5f), 0f);
						Nibble_Bodyparts_C.Nibble_BodypartsPos.Add(Pos);
						Nibble_Bodyparts_C.Nibble_BodypartsJoints[Nibble_Bodyparts_C.Nibble_BodypartsJoints.Count - 1].localPosition = Pos;
						Nibble_Bodyparts_C.Nibble_BodypartsRot.Add(180f + Random.Range(-20f, 20f));
					}

					// The generator is reseeded from elapsed real time, so later random calls in
					// the game do not follow the Nibble seed.
					Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 100f)); //Restore Random
				}
			}
			else
			{
				Child.gameObject.SetActive(false);
			}
			CharId = CharId + 1;
		}
	}

	//Skins
	[PunRPC]
	void DoSetSkin(string _Skin, float _SkinColor, float _SkinIntensity)
	{
		//Add Materials if not exists
		Material Mat = null;
		// The named skin is looked up under Materials/PlayerSkins. If it is not found, "Default"
		// is used instead. Instantiate makes a copy, so changing colour and intensity does not
		// alter the shared asset.
		if (Resources.Load("Materials/PlayerSkins/" + _Skin) != null)
		{
			Mat = (Material)Instantiate(Resources.Load("Materials/PlayerSkins/" + _Skin));
		}

		if (Mat == null)
		{
			Mat = (Material)Instantiate(Resources.Load("Materials/PlayerSkins/Default"));
		}

		if (Mat.HasProperty("_SkinColor") == true)
		{
			// _SkinColor is a hue at full saturation and value. The value 0, which would give red,
			// is treated as no tint and gives white.
			Mat.SetColor("_SkinColor", Color.HSVToRGB(_SkinColor, 1f, 1f));
			if (_SkinColor == 0f)
			{
				Mat.SetColor("_SkinColor", Color.white);
			}
		}

		if (Mat.HasProperty("_SkinIntensity") == true)
		{
			Mat.SetFloat("_SkinIntensity", _SkinIntensity);
		}

		// The renderer's material array is copied, slot 0 is replaced, and the array is assigned
		// back. Only the first material changes; any others stay as they were.
		List<Material> TempSharedMaterials = new List<Material>(_Animation_Renderer.materials);
		TempSharedMaterials[0] = Mat;
		_Animation_Renderer.materials = TempSharedMaterials.ToArray();
		//Rename
		_Animation_Renderer.materials[0].name = _Skin;

		// As with the character, only the owning instance with LocalPlayer 0 saves the skin. It
		// also keeps the values in the __Skin fields.
		if (_PhotonView.isMine == true && LocalPlayer == 0)
		{
			PlayerPrefs.SetString("PlayerSkin", _Skin);
			PlayerPrefs.SetFloat("SkinColor", _SkinColor);
			PlayerPrefs.SetFloat("SkinIntensity", _SkinIntensity);

			__Skin = _Skin;
			__SkinColor = _SkinColor;
			__SkinIntensity = _SkinIntensity;
		}
	}
}
