// Scene Push (J11): three frogs wait in a row; an upward swipe pushes the front one down the field, and where it stops
// scores the last flag it passed. The remote player's frog is shown as a marker between the field's bounds.
using Quariro.BambooBattle;
using Quariro.BambooBattle.Push;
using Quariro.Unity.Audio;
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		// Flags (score, z) along the field; the field ends at z 14, from x -2 to 2.
		static readonly (int score, float z)[] PushFlags = { (1, 3), (3, 6), (5, 9) };

		static void BuildPush()
		{
			GameObject root = GameScene(out LocalGameLife life);
			Obj("End", Obj("Ground")).transform.position = new Vector3(0, 0, 14);
			Obj("Left").transform.position = new Vector3(-2, 0, 0);
			Obj("Right").transform.position = new Vector3(2, 0, 0);
			foreach ((int score, float z) in PushFlags)
			{
				GameObject flag = Obj("Flag" + score, null, "Flag");
				flag.transform.position = new Vector3(0, 0, z);
				flag.AddComponent<AudioEffectPlayer>();
				flag.AddComponent<FlagScore>().Score = score;
			}

			FrogGenerator generator = Obj<FrogGenerator>("BambooGenerator", root);
			generator.Bamboo = PushFrogPrefab();
			generator.LocalGameLifeInstance = life;
			generator.GameOver = GameOverPrefab();
			generator.AudioEffectPlayerInstance = generator.gameObject.AddComponent<AudioEffectPlayer>();
			generator.OtherScoreBase = GameObject.Find("OtherScoreBase");
			generator.MissWarn = MissWarnPrefab();
			generator.Star = Host.CreatePrefab("Star");
			generator.Wall = Obj("Wall");
			Obj<BoxCollider>("Board", generator.Wall);
			generator.Wall.SetActive(false);

			Obj<RectTransform>("RemotePlayerFrog", root).gameObject.AddComponent<RemotePlayerScoreController>();
			Obj<RectTransform>("RemoteFrogEnd", root).anchoredPosition = new Vector2(0, 400);
			Obj<RectTransform>("RemoteFrogRight", root).anchoredPosition = new Vector2(120, 0);
		}

		// A frog waiting in the row: a trigger until it is the one to push, resting on its "Bottom".
		static GameObject PushFrogPrefab()
		{
			GameObject frog = Host.CreatePrefab("Bamboo");
			frog.AddComponent<CapsuleCollider>().isTrigger = true;
			frog.AddComponent<Rigidbody>();
			frog.AddComponent<AudioEffectPlayer>();
			frog.AddComponent<FrogController>();
			frog.AddComponent<PositionSync>();
			Obj("Bottom", frog).transform.localPosition = new Vector3(0, -1, 0);
			return frog;
		}
	}
}
