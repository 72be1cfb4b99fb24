/*
 * When its object wakes, it makes sure the Facebook SDK is initialized and its app activation is
 * sent. It then creates the Cloud prefab only if no game user exists yet.
 */
using UnityEngine;

namespace Quariro.BambooBattle.UI.Home {
	public class CloudDeployer : MonoBehaviour {
		public GameObject Cloud;

		private void DeployCloud() {
			if (Utils.GetGameUser() == null) {
				// The version is written to the prefab before Instantiate, so the new copy carries
				// it.
				Cloud.GetComponent<GoogleAnalyticsV3>().bundleVersion = TrackedBundleVersion.Current.version;
				Instantiate(Cloud);
				Debug.Log("Deploy a new Cloud object");
			}
		}

		private void Awake() {
			if (Facebook.Unity.FB.IsInitialized) {
				Debug.Log("FB.ActivateApp");
				Facebook.Unity.FB.ActivateApp();
				DeployCloud();
			} else {
				//Handle FB.Init
				Facebook.Unity.FB.Init( delegate() {
					Debug.Log("FB.ActivateApp");
					Facebook.Unity.FB.ActivateApp();
					DeployCloud();
				} ,null ,null
				);
			}
			// The deployer is destroyed at once, whether or not Init has finished.
			Destroy(gameObject);
		}
	}
}
