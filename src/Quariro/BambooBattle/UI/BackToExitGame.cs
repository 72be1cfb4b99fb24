using UnityEngine;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI
{
	public class BackToExitGame:MonoBehaviour
	{
		
		// Update is called once per frame
		void Update ()
		{
			// Escape is also raised by the Android back button.
			if (Input.GetKeyDown (KeyCode.Escape)) {
				// Has no effect in the editor.
				Application.Quit ();
			}
		}
	}
}
