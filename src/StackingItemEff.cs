/*
 * Pops up an item icon with an "x" stack count. Each enable rebuilds the effect from
 * ItemList[ItemID]: texture, rarity color, aspect-correct width and text placement. It also adds a
 * ring of 16 dark copies behind the icon as an outline. Update scales it in with an overshoot,
 * flashes the icon color, then shrinks it to zero and deactivates it, so it can be reused by
 * enabling it again.
 */
using UnityEngine;

public class StackingItemEff : MonoBehaviour {
	
	Transform _Transform;
	
	public int Stacks;
	public int ItemID = -1;
	public Texture IconTex;
	
	public GameObject Icon;
	Renderer Icon_Renderer;
	
	int State;
	float Timer;
	float TimerB;
	
	Color IconColor;
	Material EffMaterial;
	public TextMesh _Text;
	
	// Use this for initialization
	void Awake () {
		_Transform = transform;
		// Starts invisible. Update drives the scale from Timer and TimerB.
		_Transform.localScale = Vector3.zero;
		
		Icon_Renderer = Icon.GetComponent<Renderer>();
	}
	
	void OnEnable () {
		// ItemID and Stacks must be set before the object is enabled.
		IconTex = (Texture) ItemList.Items[ItemID]["IconTex"];
		
		
		// Removes the ring copies left from the previous enable.
		while (Icon.transform.childCount > 0) {
			DestroyImmediate(Icon.transform.GetChild(0).gameObject);
		}
		Icon_Renderer.material.mainTexture = IconTex;
		
		int ItemRarity = (int) ItemList.Items[ItemID]["Rarity"];
		// Rarities other than 0, 1, 2, 10 and 20 keep the previous IconColor.
		if(ItemRarity == 0) {
			IconColor = new Color(174f/255f, 190f/255f, 203f/255f) * 0.9f;
		}
		
		if(ItemRarity == 1) {
			IconColor = new Color(0f, 200f/255f, 17f/255f);	
		}
		
		if(ItemRarity == 2) {
			IconColor = new Color(255f/255f, 0f, 0f);	
		}
		
		if(ItemRarity == 10) {
			IconColor = new Color(216f/255f, 112f/255f, 0f);	
		}
		
		
		if(ItemRarity == 20) {
			IconColor = new Color(209f/255f, 0f, 1f);	
		}
		
		if(IconTex != null) {
			// Width follows the texture's aspect, e.g. a 128×64 texture at height 1 gets width 2.
			Icon.transform.localScale = new Vector3((float) IconTex.width / (float) IconTex.height * Icon.transform.localScale.y, Icon.transform.localScale.y, Icon.transform.localScale.y);
		}

		// Puts the text 0.2 units right of the icon's right edge.
		_Text.transform.localPosition = Icon.transform.localPosition + Vector3.right * (Icon.transform.localScale.x * 0.5f + 0.2f);
		
		
		
		_Text.color = IconColor;
		
		_Text.text = "x" + Stacks.ToString();
		
		
		
		// The copies of the last enable are gone, so their material goes too.
		if(EffMaterial != null) {
			Destroy(EffMaterial);
		}
		EffMaterial = (Material) Instantiate(Icon_Renderer.material);
		EffMaterial.color = new Color(0.1f, 0.1f, 0.1f, 0.1f);
		
		
		// Places copies at 22.5° steps on a 0.11 radius, 0.1 behind the icon. Each copy clones the
		// icon's children too, so the loop below removes them.
		for(int i = 16;i > 0;i--) {
			GameObject Eff = (GameObject) Instantiate(Icon, Icon.transform.position, Quaternion.identity);
			Eff.transform.parent = Icon.transform;
			Eff.transform.localScale = Vector3.one;
			
			Eff.transform.localPosition = Quaternion.Euler(0f, 0f, 360f * ((float) i / 16f)) * Vector3.up * 0.11f + Vector3.forward * 0.1f;
			Eff.GetComponent<Renderer>().sharedMaterial = EffMaterial;
			
			while (Eff.transform.childCount > 0) {
				DestroyImmediate(Eff.transform.GetChild(0).gameObject);
			}
		}
		
		State = 0;
		Timer = 0;
		TimerB = 2f;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(State == 0) {
			// Scale grows at 6 per second to 1.3 (about 0.22 s), then settles back to 1 at 2 per
			// second.
			Timer += (6f) * Time.deltaTime;
			if(Timer >= 1.3f) {
				Timer = 1.3f;
				State = 1;
			}
		}
		
		if(State == 1) {
			Timer -= 2.0f * Time.deltaTime;
			if(Timer <= 1f) {
				Timer = 1f;
			}
			
		}
		
		// Only the icon flashes, because the ring uses the separate EffMaterial.
		Icon_Renderer.material.color = Color.Lerp(IconColor, Color.white, Mathf.PingPong(Time.time * 4f, 1f));
		
		TimerB -= Time.deltaTime;
		// Clamp01(TimerB × 7) stays 1 until TimerB drops below 1/7. The icon then shrinks to 0
		// over about 0.14 s, roughly 2 seconds after enabling.
		_Transform.localScale = Vector3.one * Timer * Mathf.Clamp01(TimerB * 7f);
		
		if(_Transform.localScale.x <= 0) {
			gameObject.SetActive(false);
		}
	}
}
