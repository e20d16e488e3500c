using UnityEngine;

/// <summary>
/// An item icon flying from a player into the item machine; it goes when it arrives.
/// </summary>
public class Drop_Item : MonoBehaviour
{
	public Vector3 Target;
	public int ItemID = -1;

	public Renderer Icon_Renderer;

	private Transform _Transform;

	void Start()
	{
		_Transform = transform;
		Icon_Renderer.material.mainTexture = (Texture)ItemList.Items[ItemID]["IconTex"];
		Destroy(gameObject, 3f);
	}

	void Update()
	{
		_Transform.position = Vector3.MoveTowards(_Transform.position, Target, 15f * Time.deltaTime);
		if(_Transform.position == Target)
		{
			Destroy(gameObject);
		}
	}
}
