/*
 * A splash blob flies along Dir, with a vertical speed that GravitySpeed changes over time. Each
 * frame it raycasts back along its last step against the "Default" and "Lava" layers. A hit on
 * anything not on layer 10 turns it into a flat decal with a material shared per room LevelIndex,
 * z slice and color. The decal takes the slice's LevelSettings alpha settings, a sound plays and
 * the blob removes itself. A layer 10 hit only removes it. Either way the particles are unparented
 * and live two more seconds.
 */
using UnityEngine;
using System.Collections;

public class SplashDecal : MonoBehaviour {

	/// <summary>
	/// Static, so materials are reused by every splash. The key is the room's LevelIndex, then the
	/// z slice, then the color text, e.g. "3" + "200" + the color's string.
	/// </summary>
	public static Hashtable SharedMaterials = new Hashtable();

	public Color _Color;
	
	public Vector3 Dir = Vector3.zero;
	public float Speed = 1f;
	public float Gravity;
	public float GravitySpeed;
	
	public Transform DecalTransform;
	public Renderer DecalRenderer;
	
	public ParticleSystem Particles;
	
	Transform _Transform;
	
	void Start () {
		_Transform = transform;
		
		// Snaps z to the nearest multiple of 100 (149 gives 100, 151 gives 200), so the blob sits
		// on one slice's plane.
		_Transform.position = new Vector3(_Transform.position.x, _Transform.position.y, Mathf.Round(_Transform.position.z/100f) * 100 );
		
		_Color.a = 0.3f;
		Particles.startColor = _Color;
		
		if(Random.value <= 0.14f) {
			IgnoreOnce = true;
		}
		
		// A blob that never hits anything is removed after 10 seconds.
		Destroy(gameObject, 10f);
	}
	
	Vector3 LastPos = Vector3.zero;
	
	RaycastHit hit;
	
	bool IgnoreOnce;
	
	void Update () {
		
		LastPos = _Transform.position;
		
		// Gravity acts as a vertical speed that builds up by GravitySpeed each second.
		Gravity += GravitySpeed * Time.deltaTime;
		
		_Transform.position += Dir.normalized * (Speed * Time.deltaTime) + Vector3.up * (Gravity * Time.deltaTime);
		
		// The ray runs from the new position back toward LastPos, so it covers exactly this
		// frame's step. Its length counts only x and y.
		if(Physics.Raycast(_Transform.position, LastPos - _Transform.position, out hit, Vector2.Distance(_Transform.position, LastPos), LayerMask.GetMask("Default", "Lava"))) {
			
			if(hit.transform.gameObject.layer != 10 && !IgnoreOnce) {
				
				LevelSettings _LevelSettings = (LevelSettings) LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(_Transform.position.z/100f) * 100];
				
				if(Random.value <= 0.3f) {
					// Darkening scales alpha too, but the next line resets alpha to 0.9.
					_Color = _Color * 0.5f;	
				}
				
				_Color.a = 0.9f;
				
				// On a new key, reading .material gives this renderer its own copy, which is
				// tinted and stored. On a known key the renderer adopts the stored one, so
				// matching decals share a single material.
				if(!SharedMaterials.ContainsKey(PhotonNetwork.room.CustomProperties["LevelIndex"].ToString() + (Mathf.RoundToInt(_Transform.position.z/100f) * 100).ToString() + _Color.ToString())) {
					DecalRenderer.material.color = _Color;
					SharedMaterials.Add(PhotonNetwork.room.CustomProperties["LevelIndex"].ToString() + (Mathf.RoundToInt(_Transform.position.z/100f) * 100).ToString() + _Color.ToString(), DecalRenderer.material);
				}
				else {
					DecalRenderer.sharedMaterial = (Material) SharedMaterials[PhotonNetwork.room.CustomProperties["LevelIndex"].ToString() + (Mathf.RoundToInt(_Transform.position.z/100f) * 100).ToString() + _Color.ToString()];
				}

				// These are set on the shared material, so every decal using it takes this slice's
				// values.
				DecalRenderer.sharedMaterial.SetTexture("_WorldAlphaTex", _LevelSettings.WorldAlphaTex);
				DecalRenderer.sharedMaterial.SetVector("_AlphaScale", _LevelSettings.AlphaScale);
				DecalRenderer.sharedMaterial.SetVector("_AlphaDisplace", _LevelSettings.AlphaDisplace);
				
				
				// Unparenting keeps the decal alive when the blob is destroyed below.
				DecalTransform.parent = null;
				DecalTransform.transform.localScale = Vector3.one * 10f;

				DecalTransform.transform.eulerAngles = new Vector3(0f, 0f, (Random.value * 360f));
				
				// Places the decal 0.05 off the slice plane, then shifts it by up to one unit
				// along the travel direction.
				DecalTransform.transform.position = new Vector3(_Transform.position.x, _Transform.position.y, Mathf.Round(_Transform.position.z/100f) * 100 + 0.05f);
				
				DecalTransform.transform.position += (_Transform.position-LastPos).normalized * Random.Range(-1f,1);
				
				LevelMaster.LocalLevelObjects.Add(DecalTransform.gameObject);

				GameObject _AudioObject = (GameObject) Instantiate(Resources.Load("Audio/Audio_SplashDecal"), _Transform.position, Quaternion.identity);
				
				_AudioObject.GetComponent<AudioSource>().pitch = Random.Range(0.2f, 0.7f);
				_AudioObject.GetComponent<AudioSource>().Play();
				
				Destroy(_AudioObject, 10f);
				
				Particles.transform.parent = null;
				Destroy(Particles.gameObject, 2f);
				// DestroyImmediate stops this blob before another Update or hit can run.
				DestroyImmediate(gameObject);
				
			}
			else if(hit.transform.gameObject.layer == 10) { 
				Particles.transform.parent = null;
				Destroy(Particles.gameObject, 2f);
				DestroyImmediate(gameObject);
			}
			IgnoreOnce = false;
		}
	}
}
