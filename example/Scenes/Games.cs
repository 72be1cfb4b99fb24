// Scenes Poker (J12), Cave (J13) and Detonate (J14), and the in-round item button (J28).
// Scenes.GameItemButton(root) builds the item button (GameItemController; its Button's onClick is Trigger) for any game scene.
using Quariro.BambooBattle;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.UI.EarnCoins;
using Quariro.Unity.Audio;
using UnityEngine;
using UnityEngine.UI;
using Cave = Quariro.BambooBattle.Cave;
using Detonate = Quariro.BambooBattle.Detonate;
using Poker = Quariro.BambooBattle.Poker;

namespace Example
{
	public static partial class Scenes
	{
		// Started on its own the scene deploys the Cloud and a standalone host; returns Root with the lives under it.
		static GameObject GameScene(out LocalGameLife life)
		{
			Obj<NetworkDebugger>("NetworkDebugger").Cloud = CloudPrefab();
			Obj<GameDebugger>("GameDebugger").NetworkManager = NetworkManagerPrefab();
			GameObject root = RoundObjects();
			life = LocalGameLifeObject().GetComponent<LocalGameLife>();
			life.transform.SetParent(root.transform);
			GameItemButton(root);
			return root;
		}

		public static GameItemController GameItemButton(GameObject root)
		{
			GameItemController item = Obj<GameItemController>("GameItem", root);
			item.TemporalAudioEffectPlayer = AudioPlayerPrefab();
			item.AnimatorController = item.gameObject.AddComponent<Animator>();
			item.Icon = Obj<Image>("Icon", item.gameObject);
			item.gameObject.AddComponent<Button>().onClick.AddListener(item.Trigger);
			return item;
		}

		static GameObject MissWarnPrefab()
		{
			GameObject warn = Host.CreatePrefab("MissWarn");
			warn.AddComponent<Text>();
			return warn;
		}

		static void MainCamera()
		{
			Obj<Camera>("MainCamera", null, "MainCamera").transform.position = new Vector3(0, 0, -10);
		}

		// A tap anywhere but the screen's corners slaps; the hands reach for the Kbom between them.
		static void BuildPoker()
		{
			GameObject root = GameScene(out LocalGameLife life);
			Obj<Text>("CountdownText");
			Obj("Ground").transform.position = new Vector3(0, -1, 0);
			GameObject kbom = Obj("Kbom");
			kbom.AddComponent<Renderer>();
			kbom.AddComponent<AudioEffectPlayer>();
			Obj("LocalHand");
			Obj("RemoteHand");

			Poker.CardGenerator cards = Obj<Poker.CardGenerator>("CardGenerator", root, "GameClient");
			cards.Card = Host.CreatePrefab("Card");
			cards.Card.AddComponent<Rigidbody>();
			cards.Card.AddComponent<AudioEffectPlayer>();
			cards.Card.AddComponent<Poker.CardNumber>();
			cards.Card.AddComponent<Poker.CardTurn>();
			cards.Card.AddComponent<Poker.CardController>();
			Obj<TPHelper>("Down", cards.Card);

			Poker.PokerGameClient client = Obj<Poker.PokerGameClient>("PokerGameClient", root, "GameClient");
			client.gameObject.AddComponent<Poker.UserSelect>();
			client.LocalGameLifeInstance = life;
			client.GameOver = GameOverPrefab();
			client.MissWarn = MissWarnPrefab();
			client.OtherScoreBase = GameObject.Find("OtherScoreBase");
			client.FakeButton = Obj("FakeButton", root);
			client.FakeButton.AddComponent<Button>().onClick.AddListener(client.UserFake);
		}

		// Nine holes in a 3x3 grid; a target is hit by a tap whose ray meets its collider.
		static void BuildCave()
		{
			GameObject root = GameScene(out LocalGameLife life);
			MainCamera();
			for (int i = 0; i < 9; i++)
			{
				Obj("Hole" + i).transform.position = new Vector3(i % 3 * 2 - 2, i / 3 * 2 - 2, 0);
			}
			Obj<RectTransform>("UI");
			RectTransform added = Obj<RectTransform>("LocalScoreAddedBase");
			Obj<RectTransform>("AddNumber", added.gameObject).gameObject.AddComponent<Text>().gameObject.AddComponent<AddNumberEffect>();

			GameObject target = Host.CreatePrefab("Target");
			target.AddComponent<BoxCollider>();
			target.AddComponent<AudioEffectPlayer>();
			target.AddComponent<Cave.TargetController>();
			Obj<TPHelper>("Image", Obj("ImageContainer", target));
			Obj<Renderer>("Bom", target);

			Cave.CaveGameClient client = Obj<Cave.CaveGameClient>("CaveGameClient", root, "GameClient");
			client.Target = target;
			client.LocalGameLifeInstance = life;
			client.GameOver = GameOverPrefab();
			client.MissWarn = MissWarnPrefab();
			client.OtherScoreBase = GameObject.Find("OtherScoreBase");
		}

		// Coins and bombs fall between x -2.25 and 2.25; the frog below catches them (the host delivers the collision).
		static void BuildDetonate()
		{
			GameObject root = GameScene(out LocalGameLife life);
			MainCamera();
			Obj("Ground").transform.position = new Vector3(0, -4, 0);
			Detonate.FrogController frog = Obj<Detonate.FrogController>("Frog");
			frog.transform.position = new Vector3(0, -3, 0);
			frog.gameObject.AddComponent<TPHelper>();
			frog.LocalGameLifeInstance = life;

			GameObject target = Host.CreatePrefab("Target");
			target.transform.position = new Vector3(0, 6, 0);
			target.AddComponent<Rigidbody>();
			target.AddComponent<BoxCollider>();
			target.AddComponent<AudioEffectPlayer>();
			target.AddComponent<Detonate.TargetController>().TemporaryAudioEffectPlayer = AudioPlayerPrefab();
			Obj<Renderer>("Image", target).gameObject.AddComponent<TPHelper>();
			Obj<Renderer>("Explode", target);

			Detonate.DetonateGameClient client = Obj<Detonate.DetonateGameClient>("DetonateGameClient", root, "GameClient");
			client.Target = target;
			client.LocalGameLifeInstance = life;
			client.GameOver = GameOverPrefab();
			client.OtherScoreBase = GameObject.Find("OtherScoreBase");
		}
	}
}
