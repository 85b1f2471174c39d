// Jobs 14 to 16: Facebook login and progress sync, friends' scores, social requests.
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SocialTests
{
	static int nextId = 700000;

	// A launch of a returning player (to the map) on a device (new when data is null); progress is {level id: score}.
	static string Returning(string data = null, Dictionary<int, int> progress = null, int lives = 15)
	{
		return Launch.Game(dataPath: data, beforeLoad: () =>
		{
			PlayerPrefs.SetInt(PersistanceConstants.LEVELS_PLAYED_COUNT, 1);
			PlayerPrefs.SetInt(PersistanceConstants.LIVES_NUMBER_KEY, lives);
			if (progress != null)
			{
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

	// The Facebook account signs in as a user the server has not seen.
	static void NewUser(string name = "Pat Player")
	{
		FBAccount.User = new FBUser { Id = (nextId++).ToString(), Name = name, Email = "p@localhost" };
	}

	static int Saved(int level)
	{
		JSONNode node = SPersistanceManager.Instance.GetPersistedJSONValue(PersistanceConstants.LEVELS_PACKAGES, new JSONClass())[(level / 15).ToString()][level.ToString()];
		return node == null || !node["status"].AsBool ? -1 : node["score"].AsInt;
	}

	static void Login()
	{
		Launch.One<UILandingView>().ConnectToSocial();
		Engine.RunSeconds(2);
	}

	// A player of the game whose progress is on the server.
	static FBUser Player(string name, Dictionary<int, int> progress)
	{
		NewUser(name);
		Returning(progress: progress);
		Login();
		return FBAccount.User;
	}

	// From the settings popup, whose buttons show the player is signed in.
	static void Logout()
	{
		Launch.One<UIMapActions>().ShowSettingsPanel();
		Engine.RunSeconds(1);
		Assert.True(Launch.Find("Canvas/SettingsPopup/Container/LogoutFB").activeSelf);
		Assert.False(Launch.Find("Canvas/SettingsPopup/Container").transform.Find("LoginFB").gameObject.activeSelf);
		Launch.One<SettingsPopup>().DisconnectFromSocial();
		Engine.RunSeconds(1);
	}

	static string[] Row(FriendListCell c)
	{
		return new[] { c.RankLabel.text, c.NameLabel.text, c.ScoreLabel.text };
	}

	[Fact]
	public void LoginFromTheLandingViewSyncsAndLogoutDisconnects()
	{
		FBAccount.Reset();
		NewUser();
		Returning(progress: new Dictionary<int, int> { { 0, 500 } });
		bool? connected = null;
		GlobalEventManager.AddListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, (n, m, ok) => connected = ok);
		Login();
		Assert.True(connected);
		Assert.False(Launch.One<UILandingView>().socialPanel.activeSelf);
		Assert.False(Launch.Find("Canvas").transform.Find("SocialFriendsPanel/LoginFB").gameObject.activeSelf);
		Assert.Equal(500, SocialGlobalData.Player.GetLevelScore(0));
		GlobalEventManager.Broadcast(GlobalEvent.RTG_CHALLANGE_OVER, ChallangeManager.ChallengeResult.WIN, 150);
		Engine.RunSeconds(1);
		Launch.NoErrors();

		// Another device reads the progress and the competition score from the server; its later start logs in by itself.
		string data = Returning();
		Login();
		Assert.Equal(500, Saved(0));
		Assert.Equal(150, PlayerPrefs.GetFloat(PersistanceConstants.PLAYER_COMPETITION_SCORE));
		Returning(data);
		Assert.True(FB.IsLoggedIn);
		Assert.Equal(500, SocialGlobalData.Player.GetLevelScore(0));
		Assert.False(Launch.One<UILandingView>().socialPanel.activeSelf);

		GlobalEventManager.AddListener<string, bool, bool>(GlobalEvent.SOCIAL_NETWORK_CONNECTED, (n, m, ok) => connected = ok);
		Logout();
		Assert.False(FB.IsLoggedIn);
		Assert.False(connected);
		Assert.Empty(SocialGlobalData.UsersLevelsMap);
		Assert.True(Launch.One<UILandingView>().socialPanel.activeSelf);
		Launch.NoErrors();
	}

	[Fact]
	public void FriendsScoresShowOnTheStartPanelAndFriendsOnTheMap()
	{
		FBAccount.Reset();
		FBUser alex = Player("Alex Friend", new Dictionary<int, int> { { 0, 900 }, { 1, 400 } });
		FBUser sam = Player("Sam Friend", new Dictionary<int, int> { { 0, 500 } });
		NewUser();
		FBAccount.Friends = new List<FBUser> { sam, alex };
		Returning(progress: new Dictionary<int, int> { { 0, 500 } });
		Login();

		MapPoint[] points = Object.FindObjectsOfType<MapPoint>();
		points.First(p => p.LevelToPlay.Id == 0).ButtonClicked();
		Engine.RunSeconds(1);
		FriendListCell[] cells = Launch.Find("Canvas/SocialFriendsPanel").GetComponentsInChildren<FriendListCell>().OrderBy(c => c.RankLabel.text).ToArray();
		Assert.Equal(new[] { "1", "Alex", "900" }, Row(cells[0]));
		Assert.Equal(new[] { "2", "Pat", "500" }, Row(cells[1]));
		Assert.Equal(new[] { "3", "Sam", "500" }, Row(cells[2]));
		Assert.Equal("Alex", points.First(p => p.LevelToPlay.Id == 1).GetComponentInChildren<FriendMapCell>().NameLabel.text);
		Assert.True(SocialGlobalData.CachedImages.ContainsKey(alex.Id));
		Assert.True(cells[0].FriendImage.GetComponent<Image>().enabled);
		Launch.NoErrors();
	}

	[Fact]
	public void GiftsAreListedAcceptedAndAsksAnswered()
	{
		FBAccount.Reset();
		NewUser();
		FBAccount.AppRequests = new List<FBAppRequest>
		{
			Request("g1", "send", GameProperties.LIFE_ID, "100002"),
			Request("a1", "askfor", GameProperties.SPIN_ID, "100002"),
			Request("a2", "askfor", GameProperties.SPIN_ID, "100003"),
		};
		Returning(lives: 0);
		Login();
		Assert.Equal("3", Launch.Text("Canvas/MainHud/MapButtons/GiftsButton/Text"));

		// Out of chalks: the level asks for lives, and the popup asks the friends.
		Object.FindObjectsOfType<MapPoint>().First(p => p.LevelToPlay.Id == 0).ButtonClicked();
		Launch.One<NeedMoreLivesPopup>().askFriendsButton.onClick.Invoke();
		Engine.RunSeconds(1);
		FBAppRequest ask = Assert.Single(FBAccount.SentRequests);
		Assert.Equal(new[] { "askfor", GameProperties.LIFE_ID, "100002,100003" }, new[] { ask.ActionType, ask.Data, string.Join(",", ask.To) });

		Launch.One<UIMapActions>().ShowGiftsAction();
		Engine.RunSeconds(1);
		GiftRequestCell[] cells = Launch.One<SocialRequestsPopup>().GetComponentsInChildren<GiftRequestCell>();
		Assert.Equal(new[] { "Alex requested a spin", "Alex sent you a chalk", "Sam requested a spin" }, cells.Select(c => c.CellLabel.text).OrderBy(t => t));
		Assert.All(cells, c => Assert.True(c.FriendImage.GetComponent<Image>().enabled));
		Launch.One<SocialRequestsPopup>().CheckValueChanged();
		Launch.One<GiftsRequestsList>().AcceptButton.onClick.Invoke();
		Engine.RunSeconds(1);
		Assert.Empty(FBAccount.AppRequests);
		FBAppRequest sent = FBAccount.SentRequests.Last();
		Assert.Equal(new[] { "send", GameProperties.SPIN_ID, "100002,100003" }, new[] { sent.ActionType, sent.Data, string.Join(",", sent.To) });
		Assert.Equal(2, FBAccount.SentRequests.Count);
		Assert.Equal("0", Launch.Text("Canvas/MainHud/MapButtons/GiftsButton/Text"));
		Assert.Equal("1", Launch.Text("Canvas/MainHud/LivesPanel/Count/Text"));
		Launch.NoErrors();
	}

	[Fact]
	public void MergeKeepsTheHigherScoreAndAnotherAccountReplacesTheDevicesProgress()
	{
		FBAccount.Reset();
		Player("Pat Player", new Dictionary<int, int> { { 0, 500 }, { 1, 300 }, { 2, 400 } });
		Returning(progress: new Dictionary<int, int> { { 0, 800 }, { 2, 200 }, { 3, 250 } });
		Login();
		Assert.Equal(new[] { 800, 300, 400, 250 }, new[] { Saved(0), Saved(1), Saved(2), Saved(3) });
		Assert.Equal(800, SocialGlobalData.Player.GetLevelScore(0));

		string data = Returning();
		Login();
		Assert.Equal(new[] { 800, 300, 400, 250 }, new[] { Saved(0), Saved(1), Saved(2), Saved(3) });

		Player("Sam Friend", new Dictionary<int, int> { { 0, 100 } });
		Returning(data);
		Logout();
		Login();
		Assert.Equal(new[] { 100, -1, -1, -1 }, new[] { Saved(0), Saved(1), Saved(2), Saved(3) });
		Launch.NoErrors();
	}

	[Fact]
	public void AFinishedLevelRanksBestFirstWithThePlayerAheadOnATie()
	{
		FBAccount.Reset();
		FBUser alex = Player("Alex Friend", new Dictionary<int, int> { { 0, 900 } });
		FBUser sam = Player("Sam Friend", new Dictionary<int, int> { { 0, 600 } });
		NewUser();
		FBAccount.Friends = new List<FBUser> { alex, sam };
		Returning(progress: new Dictionary<int, int> { { 0, 300 } });
		Login();

		// As the level does when the last ball is pocketed.
		LevelEntity level = Object.FindObjectsOfType<MapPoint>().First(p => p.LevelToPlay.Id == 0).LevelToPlay;
		level.Status = true;
		level.Score = 600;
		GlobalEventManager.Broadcast(GlobalEvent.LEVEL_FINISHED, level, new LevelStatus(false, true, 600, 2, string.Empty));
		Engine.RunSeconds(1);
		FriendListCell[] cells = Launch.Find("Canvas/SocialFriendsPanel").GetComponentsInChildren<FriendListCell>().OrderBy(c => c.RankLabel.text).ToArray();
		Assert.Equal(new[] { "1", "Alex", "900" }, Row(cells[0]));
		Assert.Equal(new[] { "2", "Pat", "600" }, Row(cells[1]));
		Assert.Equal(new[] { "3", "Sam", "600" }, Row(cells[2]));
		Assert.Equal(3, cells.Length);

		// The server keeps the new best: another device sees it.
		Returning();
		Login();
		Assert.Equal(600, Saved(0));
		Launch.NoErrors();
	}

	[Fact]
	public void SignedOutAsksLogInAndOnlyDeletedGiftsAreGranted()
	{
		FBAccount.Reset();
		NewUser();
		FBAccount.AppRequests = new List<FBAppRequest>
		{
			Request("k1", "send", GameProperties.KEY_ID, "100002"),
			Request("k2", "send", GameProperties.KEY_ID, "100003"),
			Request("g1", "send", GameProperties.LIFE_ID, "100002"),
		};
		Returning(progress: Enumerable.Range(0, 15).ToDictionary(l => l, l => 3000), lives: 5);
		BridgePoint bridge = Object.FindObjectsOfType<BridgePoint>().First(b => b.Package.Id == 1);
		bridge.ButtonClicked();
		Launch.One<NeedKeysPopup>().AskFriends();
		Engine.RunSeconds(2);
		Assert.True(FB.IsLoggedIn);
		Assert.Empty(FBAccount.SentRequests);
		Assert.Equal("3", Launch.Text("Canvas/MainHud/MapButtons/GiftsButton/Text"));

		// The chalk was taken on another device meanwhile: its delete fails and grants nothing.
		Accept(() => FBAccount.AppRequests.RemoveAll(r => r.Id == "g1"));
		Assert.Equal("5", Launch.Text("Canvas/MainHud/LivesPanel/Count/Text"));
		bridge.ButtonClicked();
		Engine.RunSeconds(1);
		NeedKeysPopup keys = Launch.One<NeedKeysPopup>();
		Assert.Equal(new[] { true, true, false }, keys.cells.Select(c => c.socialImg.gameObject.activeSelf));

		FBAccount.AppRequests.Add(Request("k3", "send", GameProperties.KEY_ID, "100002"));
		keys.Close(false);
		Accept(null);
		Assert.False(SPersistanceManager.Instance.GetPersistedJSONValue(PersistanceConstants.LEVELS_PACKAGES, null)["1"] == null);
		Launch.NoErrors();
	}

	static void Accept(System.Action meanwhile)
	{
		Launch.One<UIMapActions>().ShowGiftsAction();
		Engine.RunSeconds(1);
		meanwhile?.Invoke();
		Launch.One<SocialRequestsPopup>().CheckValueChanged();
		Launch.One<GiftsRequestsList>().AcceptButton.onClick.Invoke();
		Engine.RunSeconds(1);
	}

	static FBAppRequest Request(string id, string type, string item, string from)
	{
		return new FBAppRequest { Id = id, ActionType = type, ObjectId = item, Data = item, FromId = from, FromName = "x" };
	}
}
