using UnityEngine;
using UnityEngine.UI;

namespace Quariro.Unity.UI
{
	/// <summary>
	/// Sets the Text on its object to the localized message of Key.
	/// </summary>
	public class LocalizedTextHelper : MonoBehaviour
	{
		public string Key;

		void Start()
		{
			UpdateText();
		}

		public void UpdateText()
		{
			GetComponent<Text>().text = QuariroUtils.GetMessageBundle().Get(Key);
		}
	}
}
