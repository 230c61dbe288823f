// Stand-in for Parse's ParseInitializeBehaviour: the component the game gives its Parse keys (the stand-in client needs none).
using UnityEngine;

namespace Parse {
	public class ParseInitializeBehaviour : MonoBehaviour {
		public string applicationID;
		public string dotnetKey;
	}
}
