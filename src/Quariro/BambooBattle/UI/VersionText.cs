/*
 * On start, sets this object's Text to "V " plus the tracked bundle version.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI
{
	public class VersionText : MonoBehaviour {
		private void Start()
		{
			gameObject.GetComponent<Text>().text = "V " + TrackedBundleVersion.Current.version;
		}
	}
}
