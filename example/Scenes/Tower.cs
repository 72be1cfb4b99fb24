// Scene Tower (J10): frogs sway in turn under the ceiling; a tap drops the swaying one, and each frog that settles
// above the best height scores. The remote player's stack is drawn from its score events.
using Quariro.BambooBattle;
using Quariro.BambooBattle.Tower;
using Quariro.Unity.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		static void BuildTower()
		{
			GameObject root = GameScene(out LocalGameLife life);
			GameObject camera = Obj("MainCamera", null, "MainCamera");
			camera.AddComponent<Camera>();
			camera.AddComponent<CameraMove>();
			camera.transform.position = new Vector3(0, 2.55f, -10);
			Obj<CeilMove>("Ceil");

			FrogGenerator generator = Obj<FrogGenerator>("BambooGenerator", root);
			generator.bambooObject = TowerFrogPrefab();
			generator.LocalGameLifeInstance = life;
			generator.GameOver = GameOverPrefab();
			RemotePlayerScoreController remote = Obj<RectTransform>("RemotePlayerScore", root).gameObject.AddComponent<RemotePlayerScoreController>();
			Obj<RectTransform>("RemoteFrog", remote.gameObject).gameObject.AddComponent<Image>();
			remote.RemoteFrog = Host.CreatePrefab("RemoteFrog");
			remote.RemoteFrog.AddComponent<RectTransform>();
			remote.RemoteFrog.AddComponent<Image>();
			generator.RemotePlayerScoreControllerInstance = remote;

			GameObject cloud = Host.CreatePrefab("SkyCloud");
			cloud.AddComponent<TPHelper>();
			cloud.AddComponent<CloudAnimator>();
			Obj<CloudGenerator>("CloudGenerator").Cloud = cloud;
		}

		// A frog: sways until dropped, then falls; the look is three textured parts under "Apperance".
		static GameObject TowerFrogPrefab()
		{
			GameObject frog = Host.CreatePrefab("Bamboo");
			frog.tag = "Bamboo";
			frog.AddComponent<Rigidbody>();
			frog.AddComponent<AudioEffectPlayer>();
			frog.AddComponent<FrogSway>();
			frog.AddComponent<ObjectFall>();
			FrogController controller = frog.AddComponent<FrogController>();
			GameObject look = Obj("Apperance", frog);
			foreach (string part in new[] { "Eye", "Mouth", "Body" })
			{
				Obj<TPHelper>(part, look);
			}
			controller.AngelCircle = Obj("AngelCircle", frog);
			controller.AngelCircle.SetActive(false);
			return frog;
		}
	}
}
