/*
 * Changes to mSceneName after mDelayTime seconds. LoadScene starts this from a UI callback, or,
 * when ListenBackKey is set, the Escape key does, which Unity reports for the Android back button.
 */
using UnityEngine;
using System.Collections;
using Quariro.Unity;

namespace Quariro.BambooBattle.UI
{
	public class SceneLoader : MonoBehaviour 
	{
		public string mSceneName = "Home";
		public float mDelayTime = 0.862f;

		public bool ListenBackKey = false;

		IEnumerator LoadSceneImpl()
		{
			yield return new WaitForSeconds(mDelayTime);
			Quariro.BambooBattle.Utils.ChangeScene(mSceneName);
		}

		public void LoadScene()
		{
			StartCoroutine(LoadSceneImpl());
		}

		public void Update()
		{
			if(ListenBackKey && Input.GetKeyDown(KeyCode.Escape))
			{
				LoadScene();
			}
		}
	}
}
