using UnityEngine;

public class Drone2 : MonoBehaviour
{
	public Transform ToFollow;
	public bool isMine;
	public Color _Color;
	public Vector3 RelPos;
	public float speed;

	// Follows its player at RelPos, the faster the higher speed.
	void Update()
	{
		if (ToFollow != null)
			transform.position = Vector3.Lerp(transform.position, ToFollow.position + RelPos, speed * 5f * Time.deltaTime);
	}
}
