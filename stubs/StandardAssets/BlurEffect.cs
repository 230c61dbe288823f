// Stand-in for Unity Standard Assets' BlurEffect image effect: holds its settings and draws nothing.
using UnityEngine;

public class BlurEffect : MonoBehaviour {
	public int iterations = 3;
	public float blurSpread = 0.6f;
}
