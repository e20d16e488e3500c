using UnityEngine;

/// <summary>
/// Makes a child follow its place under the parent smoothly instead of at once.
/// </summary>
public class MoveInterpolate : MonoBehaviour
{
	public float SmoothLerpSpeed = 10f;

	private Transform _Transform;
	private Transform _Parent;
	private Vector3 LocalPos;
	private Vector3 Pos;

	void Start()
	{
		_Transform = transform;
		_Parent = _Transform.parent;
		LocalPos = _Transform.localPosition;
		Pos = _Transform.position;
	}

	void LateUpdate()
	{
		if(_Parent == null)
		{
			return;
		}
		Pos = Vector3.Lerp(Pos, _Parent.TransformPoint(LocalPos), Mathf.Clamp01(Time.deltaTime * SmoothLerpSpeed));
		_Transform.position = Pos;
	}
}
