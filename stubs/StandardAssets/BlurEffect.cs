// Stand-in for Unity Standard Assets' BlurEffect image effect: draws nothing.
using UnityEngine;

public class BlurEffect : MonoBehaviour {
}
