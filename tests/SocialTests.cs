// Facebook login and progress sync, friends' scores, social requests; devices share one server folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit makes a new instance per test, so each test gets its own server folder, and Dispose clears
/// the environment afterwards.
/// </summary>
public class SocialTests : IDisposable
{
	// A fresh server folder with Facebook users 1 Pat (friend of 2 and 3), 2 Alex and 3 Sam, written as the README shows.
	public SocialTests()
	{
		string server = Path.Combine(Path.GetTempPath(), "billiards-server-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(server);
		// Only user 1 has a friends list, which names users 2 and 3.
		File.WriteAllText(Path.Combine(server, "facebook.json"), "{\"users\": [{\"id\": \"1\", \"name\": \"Pat Player\", \"email\": \"pat@localhost\", \"friends\": [\"2\", \"3\"]}, "
			+ "{\"id\": \"2\", \"name\": \"Alex Friend\"}, {\"id\": \"3\", \"name\": \"Sam Friend\"}]}");
		// Every launch, whether a new device or a restart, reads the folder from HOST_SERVER and
		// so sees the same users and requests.
		Environment.SetEnvironmentVariable("HOST_SERVER", server);
	}

	public void Dispose()
	{
		// Clearing both variables keeps a later test from inheriting this test's server or user.
		Environment.SetEnvironmentVariable("HOST_SERVER", null);
		Environment.SetEnvironmentVariable("HOST_FB_USER", null);
	}

	// A launch of a returning player (to the map) on a device (new when data is null); progress is {level id: score}.
	static string Returning(string data = null, Dictionary<int, int> progress = null, int lives = 15)
	{
		return Launch.Game(dataPath: data, beforeLoad: () =>
		{
			PlayerPrefs.SetInt(PersistanceConstants.LEVELS_PLAYED_COUNT, 1);
			PlayerPrefs.SetInt(PersistanceConstants.LIVES_NUMBER_KEY, lives);
			if (progress != null)
			{
				// All entries go under package "0", which matches Saved's level / 15 only for ids
				// 0 to 14.
				JSONClass levels = new JSONClass();
				foreach (KeyValuePair<int, int> p in progress)
				{
					levels[p.Key.ToString()]["status"].AsBool = true;
					levels[p.Key.ToString()]["score"].AsInt = p.Value;
				}
				JSONClass packages = new JSONClass();
				packages["0"] = levels;
				SPersistanceManager.Instance.Persist(PersistanceConstants.LEVELS_PACKAGES, (JSONNode)packages);
			}
		});
	}

	static int Saved(int level)
	{
		JSONNode node = SPersistanceManager.Instance.GetPersistedJSONValue(PersistanceConstants.LEVELS_PACKAGES, new JSONClass())[(level / 15).ToString()][level.ToString()];
		// Returns -1 for a level with no entry or one not marked won, otherwise its score; the
		// default empty object covers a device with nothing saved.
		return node == null || !node["status"].AsBool ? -1 : node["score"].AsInt;
	}

	// Signs in from the landing view as the Facebook user `user`.
	static void Login(string user = "1")
	{
		// The id is set before the tap so the sign-in acts as that user; the variable stays set
		// afterwards.
		Environment.SetEnvironmentVariable("HOST_FB_USER", user);
		Launch.Tap("ConnectButton");
		Engine.RunSeconds(2);
	}

	// User `user`'s progress reaches the server from a device of theirs.
	static void Player(string user, Dictionary<int, int> progress)
	{
		// A new device holding only this progress signs in, which leaves that progress on the
		// server.
		Returning(progress: progress);
		Login(user);
	}

	// From the settings popup, whose buttons show the player is signed in.
	static void Logout()
	{
		Launch.Tap("Canvas/MainHud/MapButtons/SettingsButton");
		Engine.RunSeconds(1);
		Assert.True(Launch.Find("Canvas/SettingsPopup/Container/LogoutFB").activeSelf);
		// transform.Find reaches LoginFB even though it is inactive, which this check needs.
		Assert.False(Launch.Find("Canvas/SettingsPopup/Container").transform.Find("LoginFB").gameObject.activeSelf);
		Launch.One<SettingsPopup>().DisconnectFromSocial();
		Engine.RunSeconds(1);
	}

	static string[] Row(FriendListCell c)
	{
		return new[] { c.RankLabel.text, c.NameLabel.text, c.ScoreLabel.text };
	}

	static FriendListCell[] Board()
	{
		// Sorted by the rank text as a string, which matches numeric order only while every rank
		// has one digit.
		return Launch.Find("Canvas/SocialFriendsPanel").GetComponentsInChildren<FriendListCell>().OrderBy(c => c.RankLabel.text).ToArray();
	}

	static MapPoint Point(int level)
	{
		return UnityEngine.Object.FindObjectsOfType<MapPoint>().First(p => p.LevelToPlay.Id == level);
	}

	[Fact]
	public void LoginFromTheLandingViewSyncsAndLogoutDisconnects()
	{
		Returning(progress: new Dictionary<int, int> { { 0, 500 } });
		bool? connected = null;
		GlobalEventManager.AddListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, (n, m, ok) => connected = ok);
		Login();
		Assert.True(connected);
		Assert.False(Launch.One<UILandingView>().socialPanel.activeSelf);
		Assert.False(Launch.Find("Canvas").transform.Find("SocialFriendsPanel/LoginFB").gameObject.activeSelf);
		Assert.Equal(500, SocialGlobalData.Player.GetLevelScore(0));
		Launch.NoErrors();

		// Another device reads the progress from the server; its later start logs in by itself.
		string data = Returning();
		Login();
		Assert.Equal(500, Saved(0));
		Returning(data);
		Assert.True(Facebook.Unity.FB.IsLoggedIn);
		Assert.Equal(500, SocialGlobalData.Player.GetLevelScore(0));
		Assert.False(Launch.One<UILandingView>().socialPanel.activeSelf);

		// A new server folder: the user the device remembers is added to its users.
		string server = Path.Combine(Path.GetTempPath(), "billiards-server-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("HOST_SERVER", server);
		Returning(data);
		Assert.Equal(GameSetup.HomeScene, Application.loadedLevelName);
		Assert.Contains("\"User 1\"", File.ReadAllText(Path.Combine(server, "facebook.json")));
		Launch.NoErrors();

		// A second listener, so a disconnect event sets connected to false.
		GlobalEventManager.AddListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, (n, m, ok) => connected = ok);
		Logout();
		Assert.False(Facebook.Unity.FB.IsLoggedIn);
		Assert.False(connected);
		Assert.Empty(SocialGlobalData.UsersLevelsMap);
		Assert.True(Launch.One<UILandingView>().socialPanel.activeSelf);
		Launch.NoErrors();
	}

	[Fact]
	public void FriendsScoresShowOnTheStartPanelAndFriendsOnTheMap()
	{
		Player("2", new Dictionary<int, int> { { 0, 900 }, { 1, 400 } });
		Player("3", new Dictionary<int, int> { { 0, 500 } });
		Returning(progress: new Dictionary<int, int> { { 0, 500 } });
		Login();

		Launch.Tap(Point(0).transform.Find("EnabledState/Button"));
		Engine.RunSeconds(1);
		// Opening level 0 shows three cells with user 2 first at 900; names show only their first
		// word.
		FriendListCell[] cells = Board();
		Assert.Equal(new[] { "1", "Alex", "900" }, Row(cells[0]));
		Assert.Equal(3, cells.Length);
		Assert.Equal("Alex", Point(1).GetComponentInChildren<FriendMapCell>().NameLabel.text);
		Assert.True(SocialGlobalData.CachedImages.ContainsKey("2"));
		Assert.True(cells[0].FriendImage.GetComponent<Image>().enabled);

		// The list scrolls the player's cell (second) to the left edge, then the best one's (first).
		RectTransform content = Launch.One<FriendsList>().container.GetComponent<RectTransform>();
		// MeButton moves the content by -150 to bring the player's second-place cell to the left
		// edge; NoOneButton brings it back to zero.
		Assert.Equal(Vector2.zero, content.anchoredPosition);
		Launch.Tap("Canvas/SocialFriendsPanel/Container/MeButton");
		Engine.RunSeconds(1);
		Assert.Equal(new Vector2(-150, 0), content.anchoredPosition);
		Launch.Tap("Canvas/SocialFriendsPanel/Container/NoOneButton");
		Engine.RunSeconds(1);
		Assert.Equal(Vector2.zero, content.anchoredPosition);
		Launch.NoErrors();
	}

	// Pat, out of chalks, asks the friends; Alex, on another device, accepts the ask; Pat's next start has Alex's chalk.
	[Fact]
	public void AsksReachFriendsWhoseAcceptSendsTheGift()
	{
		string pat = Returning(lives: 0);
		Login();
		Launch.Tap(Point(0).transform.Find("EnabledState/Button"));
		Launch.Tap(Launch.One<NeedMoreLivesPopup>().askFriendsButton);
		Engine.RunSeconds(1);

		// A second device signed in as user 2 sees one request, accepts it, and its gifts count
		// drops to 0.
		Returning();
		Login("2");
		Assert.Equal("1", Launch.Text("Canvas/MainHud/MapButtons/GiftsButton/Text"));
		Assert.Equal(new[] { "Pat requested a chalk" }, Accept());
		Assert.Equal("0", Launch.Text("Canvas/MainHud/MapButtons/GiftsButton/Text"));

		// User 1's device restarts, still with no chalks, and accepting the gift gives one chalk.
		Returning(pat, lives: 0);
		Assert.Equal("1", Launch.Text("Canvas/MainHud/MapButtons/GiftsButton/Text"));
		Assert.Equal(new[] { "Alex sent you a chalk" }, Accept());
		Assert.Equal("1", Launch.Text("Canvas/MainHud/LivesPanel/Count/Text"));
		Launch.NoErrors();
	}

	[Fact]
	public void MergeKeepsTheHigherScoreAndAnotherAccountReplacesTheDevicesProgress()
	{
		// The server has levels 0 to 2 and the device has 0, 2 and 3. The merge keeps the higher
		// score per level plus each side's other levels: 800, 300, 400, 250.
		Player("1", new Dictionary<int, int> { { 0, 500 }, { 1, 300 }, { 2, 400 } });
		Returning(progress: new Dictionary<int, int> { { 0, 800 }, { 2, 200 }, { 3, 250 } });
		Login();
		Assert.Equal(new[] { 800, 300, 400, 250 }, new[] { Saved(0), Saved(1), Saved(2), Saved(3) });
		Assert.Equal(800, SocialGlobalData.Player.GetLevelScore(0));

		// A fresh device gets the merged scores, so the merge was written back to the server.
		string data = Returning();
		Login();
		Assert.Equal(new[] { 800, 300, 400, 250 }, new[] { Saved(0), Saved(1), Saved(2), Saved(3) });

		Player("3", new Dictionary<int, int> { { 0, 100 } });
		// Signing in as another user replaces the device's progress with that user's: only level 0
		// at 100, and -1 for the rest.
		Returning(data);
		Logout();
		Login("3");
		Assert.Equal(new[] { 100, -1, -1, -1 }, new[] { Saved(0), Saved(1), Saved(2), Saved(3) });
		Launch.NoErrors();
	}

	[Fact]
	public void AFinishedLevelRanksBestFirstWithThePlayerAheadOnATie()
	{
		Player("2", new Dictionary<int, int> { { 3, 100000 } });
		Returning(progress: new Dictionary<int, int> { { 0, 300 }, { 1, 300 }, { 2, 300 } });
		Login();
		Launch.Tap(Point(3).transform.Find("EnabledState/Button"));
		Launch.Tap("Canvas/StartLevelPopup/Container/PlayLevel");
		Engine.RunSeconds(3);
		ChallengeAchievementsTests.Clear();
		int score = SocialGlobalData.Player.GetLevelScore(3);

		// Sam makes the same score on another device.
		Player("3", new Dictionary<int, int> { { 3, score } });
		Returning();
		Login();
		Assert.Equal(score, Saved(3));
		Launch.Tap(Point(3).transform.Find("EnabledState/Button"));
		Engine.RunSeconds(1);
		FriendListCell[] cells = Board();
		Assert.Equal(new[] { "1", "Alex", "100000" }, Row(cells[0]));
		// On equal scores user 1 ranks ahead of user 3.
		Assert.Equal(new[] { "2", "Pat", score.ToString() }, Row(cells[1]));
		Assert.Equal(new[] { "3", "Sam", score.ToString() }, Row(cells[2]));
		Launch.NoErrors();
	}

	[Fact]
	public void SignedOutAsksLogInAndOnlyDeletedGiftsAreGranted()
	{
		// Three send requests to user 1: keys from users 2 and 3, and a chalk from user 2.
		Requests(r =>
		{
			r.Add(Gift("k1", GameProperties.KEY_ID, "2"));
			r.Add(Gift("k2", GameProperties.KEY_ID, "3"));
			r.Add(Gift("g1", GameProperties.LIFE_ID, "2"));
		});
		Environment.SetEnvironmentVariable("HOST_FB_USER", "1");
		Returning(progress: Enumerable.Range(0, 15).ToDictionary(l => l, l => 3000), lives: 5);
		BridgePoint bridge = UnityEngine.Object.FindObjectsOfType<BridgePoint>().First(b => b.Package.Id == 1);
		Launch.Tap(bridge);
		// Asking for a key while signed out signs in instead. The server still holds only the
		// three requests, and the gifts button counts them.
		Launch.Tap("Canvas/NeedKeysPopup/Container/Key0");
		Engine.RunSeconds(2);
		Assert.True(Facebook.Unity.FB.IsLoggedIn);
		Assert.Equal(3, Requests(r => { }).Count);
		Assert.Equal("3", Launch.Text("Canvas/MainHud/MapButtons/GiftsButton/Text"));

		// The chalk was taken on another device meanwhile: its delete fails and grants nothing.
		Accept(() => Requests(r => r.RemoveAt(2)));
		Assert.Equal("5", Launch.Text("Canvas/MainHud/LivesPanel/Count/Text"));
		Launch.Tap(UnityEngine.Object.FindObjectsOfType<BridgePoint>().First(b => b.Package.Id == 1));
		Engine.RunSeconds(1);
		NeedKeysPopup keys = Launch.One<NeedKeysPopup>();
		// The two accepted keys fill the first two key cells; the third cell is still empty.
		Assert.Equal(new[] { true, true, false }, keys.cells.Select(c => c.socialImg.gameObject.activeSelf));

		Requests(r => r.Add(Gift("k3", GameProperties.KEY_ID, "2")));
		keys.Close(false);
		Accept();
		Assert.False(SPersistanceManager.Instance.GetPersistedJSONValue(PersistanceConstants.LEVELS_PACKAGES, null)["1"] == null);
		Launch.NoErrors();
	}

	// The requests kept in the server folder, as other devices change them.
	static JsonArray Requests(Action<JsonArray> change)
	{
		// Rereads the file on every call so the game's own changes are seen, then writes it back;
		// Requests(r => { }) only reads.
		string file = Path.Combine(Environment.GetEnvironmentVariable("HOST_SERVER"), "facebook.json");
		JsonObject root = JsonNode.Parse(File.ReadAllText(file)).AsObject();
		// Replaces a missing or non-array requests entry with an empty array.
		if (!(root["requests"] is JsonArray requests)) root["requests"] = requests = new JsonArray();
		change(requests);
		File.WriteAllText(file, root.ToJsonString());
		return requests;
	}

	static JsonObject Gift(string id, string item, string from)
	{
		return new JsonObject { ["id"] = id, ["to"] = "1", ["from"] = new JsonObject { ["id"] = from }, ["action_type"] = "send", ["data"] = item };
	}

	// Opens the gifts popup, selects all and accepts; returns the cells' texts.
	static string[] Accept(Action meanwhile = null)
	{
		Launch.Tap("Canvas/MainHud/MapButtons/GiftsButton");
		Engine.RunSeconds(1);
		string[] texts = Launch.One<SocialRequestsPopup>().GetComponentsInChildren<GiftRequestCell>().Select(c => c.CellLabel.text).OrderBy(t => t).ToArray();
		// Runs after the popup has loaded its requests and before the accept, the window in which
		// another device can change them.
		meanwhile?.Invoke();
		Launch.Tap("Canvas/SocialRequestsPopup/Container/Select");
		Launch.Tap(Launch.One<GiftsRequestsList>().AcceptButton);
		Engine.RunSeconds(1);
		return texts;
	}
}
