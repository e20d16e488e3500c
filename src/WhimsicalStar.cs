using UnityEngine;

public class WhimsicalStar : MonoBehaviour
{
}
