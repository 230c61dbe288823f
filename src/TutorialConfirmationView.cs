/*
 * Holds the yes and no buttons of a tutorial confirmation prompt for other code to use.
 */
using UnityEngine;

public class TutorialConfirmationView : MonoBehaviour
{
		public UIButton button_yes;
		public UIButton button_no;
}
