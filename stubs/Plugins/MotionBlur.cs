// Stand-in for the MotionBlur camera image effect: it can be switched on and off, nothing is drawn.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
}
