/*
 * These tests drive the game through World's Host: a scene is started, sign-in is awaited, frames
 * or seconds are run, and then UI objects found by name and the user row read back from the query
 * are checked. SignIn starts a scene and waits through LoggedIn. Click fires a button on the host
 * and then runs frames so its follow-up work lands. Stored reads the saved row, so checks see what
 * reached storage and not the GameUser held in memory. The language test changes
 * Application.systemLanguage and must put it back, because the tests share one world.
 */
using Example;
using Parse;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.UI.Dialog;
using Quariro.Unity;
using Quariro.Unity.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
	[Collection("World")]
	public class HomeTests
	{
		static GameUser SignIn(string scene)
		{
			// Start has to come before LoggedIn, which only waits for a sign-in that the started
			// scene sets off.
			Program.Start(scene);
			return LoggedIn();
		}

		static GameUser LoggedIn()
		{
			SignedIn();
			// Five frames let the work queued by the sign-in run before the user is read.
			Host.RunFrames(5);
			return Utils.GetGameUser();
		}

		/// <summary>
		/// GameObject.Find returns null for missing or inactive objects, so this throws a
		/// NullReferenceException when the name is not active in the scene.
		/// </summary>
		static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

		static void Click(string name)
		{
			// The handler runs inside Host.Invoke, and the five frames give its follow-up work
			// time to finish before the test asserts.
			Host.Invoke(() => Find<Button>(name).onClick.Invoke());
			Host.RunFrames(5);
		}

		static ParseObject Stored(GameUser user) => ParseUser.Query.GetAsync(user.objectId).Result;

		static string Toast() => Object.FindObjectOfType<ToastController>().TextComponent.text;

		[Fact]
		public void DeviceAccountSignsUpOnceAndLogsInOnALaterStart()
		{
			GameUser user = SignIn("Home");
			string id = user.objectId;
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, user.username);
			ParseUser.LogOutAsync();
			// Reset and reload stand for a later start; the device id still matches, so this is a
			// log-in and no new sign-up: the objectId is the same, there is one row for the
			// username, and loginCount counts both starts.
			Host.Reset();
			Host.LoadScene("Home");
			user = LoggedIn();
			Assert.Equal(id, user.objectId);
			Assert.Equal(1, ParseUser.Query.WhereEqualTo("username", SystemInfo.deviceUniqueIdentifier).CountAsync().Result);
			Assert.Equal(2, Stored(user).Get<int>("loginCount"));
		}

		[Fact]
		public void FightNeedsAThousandCoinsAndGoesToTheBet()
		{
			GameUser user = SignIn("Home");
			// The fight button opens at 1000 coins; after 999 is set and Home reloads, it is off,
			// so the threshold is exactly 1000.
			Assert.Equal("1000", Find<Text>("CoinsLabel").text);
			Assert.True(Find<Button>("fightButton").interactable);
			Click("fightButton");
			Assert.True(Host.RunUntil(() => QuariroUtils.activeSceneName == "SelectBet", 2));
			user.coins = 999;
			Host.Invoke(() => SceneManager.LoadScene("Home"));
			Host.RunFrames(5);
			Assert.False(Find<Button>("fightButton").interactable);
		}

		[Fact]
		public void FirstRunAsksForANameThenShowsTheAvatar()
		{
			GameUser user = SignIn("Home");
			// On the first run the name dialog cannot be cancelled, and confirming with an empty
			// field keeps it open with a prompt in its title.
			Assert.False(Find<Button>("CancelButton").interactable);
			Click("ConfirmButton");
			Assert.Equal("Please enter a name.", Find<Text>("Title").text);
			Find<InputField>("username").text = "Ann";
			Click("ConfirmButton");
			Assert.Equal("Ann", PlayerPrefs.GetString(Config.KEY_PLAYER_DISPLAY_NAME));
			Assert.Equal("Ann", Stored(user).Get<string>("displayName"));
			Assert.Equal("Ann", Find<Text>("UserName").text);
			Assert.Null(GameObject.Find("InputNameDialog"));
			// After six seconds the next ConfirmButton on screen belongs to the avatar dialog, and
			// clicking it closes that dialog.
			Host.RunSeconds(6);
			Click("ConfirmButton");
			Assert.Null(Object.FindObjectOfType<AvatarDialog>());
		}

		[Fact]
		public void SettingsSwitchWritesItsKeyWithAToastAndTheNameChanges()
		{
			GameUser user = SignIn("Settings");
			Host.RunSeconds(1);
			// The toggle is set on the host so its listeners run there; two frames are enough for
			// the PlayerPrefs key and the toast.
			Host.Invoke(() => Find<Toggle>("SoundToggle").isOn = true);
			Host.RunFrames(2);
			Assert.Equal(1, PlayerPrefs.GetInt(Config.KEY_IS_AUDIO_EFFECT_ENABLED));
			Assert.Equal("Sound on", Toast());
			Click("NameButton");
			Find<InputField>("username").text = "Bob";
			Click("SaveButton");
			Assert.Equal("Bob", Stored(user).Get<string>("displayName"));
		}

		// J36: a text fills in its arguments; a Chinese device reads the Traditional Chinese sheet and stores that language.
		[Fact]
		public void LocalizedTextFillsInItsArgumentsInTheDevicesLanguage()
		{
			ParseUser friend = new ParseUser();
			friend["displayName"] = "Ann";
			SignIn("Home");
			Host.Invoke(() => Utils.GetFriendsCache().ShowAddFriendToast(friend));
			Host.RunFrames(1);
			Assert.Equal("Ann is now your friend.", Toast());
			Application.systemLanguage = SystemLanguage.Chinese;
			try
			{
				// A second SignIn restarts the game, so the Chinese setting is read at start,
				// which picks the sheet and the stored lang.
				GameUser user = SignIn("Home");
				Host.Invoke(() => Utils.GetFriendsCache().ShowAddFriendToast(friend));
				Host.RunFrames(1);
				Assert.Equal("Ann 已成為你的好友。", Toast());
				Assert.Equal("ChineseTraditional", Stored(user).Get<string>("lang"));
			}
			finally
			{
				// This runs in finally so later tests see English even when an assertion above
				// fails.
				Application.systemLanguage = SystemLanguage.English;
			}
		}
	}
}
