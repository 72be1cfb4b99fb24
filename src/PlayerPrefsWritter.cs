/*
 * Stores a string in PlayerPrefs under the configurable Key, either directly or from the text of
 * an InputField found by object name; a missing object, a missing InputField or empty text writes
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;


public class PlayerPrefsWritter : MonoBehaviour {
	public string Key = "username";

	public void WritePrefsFromInputField(string inputFieldName) {
		print (inputFieldName);
		GameObject go = GameObject.Find (inputFieldName);

		if (go != null) {
			print ("XXX");
			InputField input = go.GetComponent<InputField> ();
			if (input != null) {
				print ("AAA");
				if (input.text != null && input.text.Length > 0) {
					WritePrefs (input.text);
				}
			}
		}
	}

	public void WritePrefs(string value) {
		PlayerPrefs.SetString (Key, value);
	}
}
