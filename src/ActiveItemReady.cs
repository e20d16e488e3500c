using UnityEngine;

public class ActiveItemReady : MonoBehaviour
{
	public Player _Player;
	public Texture IconTex;
}
