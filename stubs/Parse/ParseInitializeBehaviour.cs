// Stand-in for Parse's ParseInitializeBehaviour: the component whose Awake initialises the Parse client with its keys.
using UnityEngine;

namespace Parse {
	public class ParseInitializeBehaviour : MonoBehaviour {
		public string applicationID;
		public string dotnetKey;

		public virtual void Awake() {
			ParseClient.Initialize(applicationID, dotnetKey);
		}
	}
}
