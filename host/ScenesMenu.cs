// Host scenes EntryScene and HomeScene: the start object and the UI kept for the whole run.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameSetup
{
	static void BuildEntryScene()
	{
		Camera3D();
		Obj("MainEntryPoint").AddComponent<MainEntryPoint>();
		// The receipt validator SPurchaseManager finds by name; its URL is a setting (VALIDATION_URL), pointing at this machine.
		Obj("AndroidValidator").AddComponent<AndroidValidator>().VALIDATION_URL = System.Environment.GetEnvironmentVariable("VALIDATION_URL");

		// The canvas UIManager, TextMover and the popups use for the whole run: no script keeps it, the scene did.
		Canvas canvas = UI<Canvas>(null, "Canvas", 720, 1280);
		canvas.gameObject.AddComponent<CanvasUtils>().canvas = canvas;
		// A camera canvas: faces the top-down camera on the table plane, its 1280 units filling the view's 200.
		canvas.renderMode = RenderMode.ScreenSpaceCamera;
		canvas.transform.rotation = Quaternion.Euler(90, 0, 0);
		canvas.transform.localScale = Vector3.one * (200f / 1280);
		Object.DontDestroyOnLoad(canvas.gameObject);
		Transform root = canvas.transform;

		BuildMainHud(root);
		BuildLoadingHuds(root);
		BuildLevelHud(root);
		canvas.gameObject.AddComponent<LevelHudShown>().hud = root.Find("LevelHud").gameObject;
		BuildSpinPanel(root);
		BuildFriendsPanel(root);
		BuildMenuPopups(root);
	}

	static void BuildHomeScene()
	{
		Camera3D();
	}

	static void BuildMainHud(Transform root)
	{
		GameObject hud = UI(root, "MainHud", 720, 1280);
		hud.tag = "MainHud";

		GameObject lives = UI(hud.transform, "LivesPanel", 200, 80);
		lives.AddComponent<Image>();
		UI<Text>(lives.transform, "Timer/Text");
		UI<Text>(lives.transform, "Count/Text");
		Button livesButton = lives.AddComponent<Button>();
		livesButton.onClick.AddListener(lives.AddComponent<LivesUIPanel>().ShowAddLives);

		GameObject buttons = UI(hud.transform, "MapButtons", 720, 120);
		UIMapActions actions = buttons.AddComponent<UIMapActions>();
		UI<Text>(MakeButton(buttons.transform, "GiftsButton", actions.ShowGiftsAction).transform, "Text");
		UI<Text>(MakeButton(buttons.transform, "WOFButton", actions.ShowWOFAction).transform, "Text");
		MakeButton(buttons.transform, "RemoveAdsButton", actions.RemoveAds);
		MakeButton(buttons.transform, "SettingsButton", actions.ShowSettingsPanel);
		MakeButton(buttons.transform, "LeaderboardButton", actions.ShowLeaderBoard);
		MakeButton(buttons.transform, "AchievementsButton", actions.ShowAchievements);
		MakeButton(buttons.transform, "ChallengeButton", actions.StartMultiplayerMode);
		MakeButton(buttons.transform, "RestoreButton", actions.RestorePurchases);
		MakeButton(lives.transform, "AddLifeButton", actions.AddLife);
		buttons.AddComponent<MapUIManager>();

		GameObject landing = UI(hud.transform, "LandingView", 720, 1280);
		landing.tag = "LandingView";
		UILandingView landingView = landing.AddComponent<UILandingView>();
		landingView.socialPanel = UI(landing.transform, "SocialPanel", 300, 100);
		MakeButton(landingView.socialPanel.transform, "ConnectButton", landingView.ConnectToSocial);
		landingView.playButtonRect = MakeButton(landing.transform, "PlayButton", landingView.PlayGame).GetComponent<RectTransform>();
		MakeButton(landing.transform, "CreditsButton", landingView.ShowCreditsPopup);

		GameObject map = UI(hud.transform, "MapView", 720, 1280);
		map.tag = "MapView";
		// Map points sit at the package data's x (0..800) and y (0..6500) in the container, from its corner.
		RectTransform container = UI(map.transform, "MapContainer", 800, 6500).GetComponent<RectTransform>();
		container.pivot = Vector2.zero;
		ScrollRect scroll = map.AddComponent<ScrollRect>();
		scroll.content = container;
		scroll.horizontal = false;
		map.AddComponent<ScrollRectEnsureVisible>()._MaskTransform = map.GetComponent<RectTransform>();
		map.AddComponent<MapView>();
	}

	static void BuildLoadingHuds(Transform root)
	{
		GameObject small = UI(root, "SmallLoadingHud", 720, 1280);
		small.tag = "SmallLoadingHud";
		UI<Image>(small.transform, "Brush");
		UI<Text>(small.transform, "LoadingText");
		small.AddComponent<LoadingView>();

		GameObject full = UI(root, "FullLoadingHud", 720, 1280);
		full.tag = "FullLoadingHud";
		full.AddComponent<Image>();
		HelpManager help = full.AddComponent<HelpManager>();
		help.LoadingScreen = UI<Image>(full.transform, "LoadingScreen").gameObject;
		help.LevelsHelp = UI(full.transform, "LevelsHelp");
		help.VSHelp = UI(full.transform, "VSHelp");
		help._keys = new List<int>();
		help._values = new List<int>();
		for (int i = 0; i < 3; i++)
		{
			UI<Image>(help.LevelsHelp.transform, "LevelHelp" + i);
			help._keys.Add(i);
			help._values.Add(i);
		}
		UI<Image>(help.VSHelp.transform, "VSHelp0");
		help.LevelsHelpColor = Color.white;
		help.VSHelpColor = Color.red;
	}

	// The level HUD hears LOAD_LEVEL and the power-up counts, both sent before LevelScene loads, so it is kept too (shown only
	// in LevelScene).
	static void BuildLevelHud(Transform root)
	{
		GameObject hud = UI(root, "LevelHud", 720, 1280);
		Transform t = hud.transform;
		UI<Text>(t, "UpperPanel/ScoreValue");
		UI(t, "UpperPanel/Hits").AddComponent<Animator>();
		UI<Text>(t, "UpperPanel/Hits/Value");
		UI<Text>(t, "UpperPanel/Hits/BigValue");
		Button spinButton = MakeButton(t, "SidePanel/Container/SpinButton");
		spinButton.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
		UI<Image>(spinButton.transform, "Dot", 20, 20);
		foreach (string name in new[] { "PowerupDirectionHint", "PowerupSpinHint", "PowerupUndoHint", "DirectionHint", "SpinHint", "OneShotHint" })
			UI<Image>(t, name);
		UI<Text>(t, "PowerHint/MessagePanel/Text");
		LevelHudBehavior behavior = hud.AddComponent<LevelHudBehavior>();
		spinButton.onClick.AddListener(behavior.SpinButtonClicked);
		MakeButton(t, "UpperPanel/PauseButton", behavior.PauseClicked);

		PowerUp.PowerUpTypes[] types = { PowerUp.PowerUpTypes.IP1, PowerUp.PowerUpTypes.IP2, PowerUp.PowerUpTypes.IP3 };
		foreach (PowerUp.PowerUpTypes type in types)
		{
			Button button = MakeButton(t, "SidePanel/Container/PowerUp" + type);
			UI<Image>(button.transform, "Counter");
			UI<Text>(button.transform, "Counter/Text");
			PowerUp powerUp = button.gameObject.AddComponent<PowerUp>();
			powerUp.PowerUpType = type;
			button.onClick.AddListener(powerUp.OnClick);
		}

		// The stick drags down within its track: the track's height sets the full power.
		GameObject stick = UI(t, "PowerStick/Stick", 120, 200);
		stick.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 600);
		PowerController power = stick.AddComponent<PowerController>();
		power.PowerIndicator = UI<Image>(t, "PowerStick/PowerIndicator", 40, 600);
		Drag(stick, power.OnStartDrag, power.OnDrag, power.OnRelease);
	}

	static void BuildSpinPanel(Transform root)
	{
		SpinPanel panel = Popup<SpinPanel>(root, "SpinPanel");
		Transform cue = UI(panel.transform, "Container/CueBG", 200, 200).transform;
		Drag(UI<Image>(cue, "SpinDot", 30, 30).gameObject, null, panel.OnDrag, panel.OnLeave);
		UI<Image>(cue, "CenteredSpinDot", 30, 30);
		UI<Button>(cue, "SpinHelp", 30, 30).onClick.AddListener(panel.SpotHelpClicked);
	}

	static void BuildFriendsPanel(Transform root)
	{
		GameObject panel = UI(root, "SocialFriendsPanel", 720, 250);
		panel.AddComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animations/SocialFriendsPanel");
		GameObject actions = UI(panel.transform, "Container/ActionsObject", 600, 200);
		RectTransform content;
		ScrollRectEnsureVisible scroll = ScrollArea(actions, true, out content);
		FriendsList list = actions.AddComponent<FriendsList>();
		list.container = content;
		list.zoomOnToScrollableItem = scroll;
		list.cellWidth = 150;
		SetField(list, "cellPrefab", Prefab<FriendListCell>(FriendListCellPrefab));
		MakeButton(panel.transform, "Container/NoOneButton", list.NoOneButtonClicked);
		MakeButton(panel.transform, "Container/MeButton", list.MeButtonClicked);
		Button login = MakeButton(panel.transform, "LoginFB");
		login.onClick.AddListener(panel.AddComponent<SocialFriendsPanel>().ConnectToSocial);
	}

	static void BuildMenuPopups(Transform root)
	{
		StartLevelPopup start = Popup<StartLevelPopup>(root, "StartLevelPopup");
		Transform c = start.transform.Find("Container");
		Stars<StarsPanel>(c);
		UI<Text>(c, "LevelNumber");
		UI<Text>(c, "UserProfilePanel/SimpleProfilePanel/Text");
		MakeButton(c, "PlayLevel", start.StartLevelClicked);

		SettingsPopup settings = Popup<SettingsPopup>(root, "SettingsPopup");
		c = settings.transform.Find("Container");
		SoundAndMusicToggles(c, settings.ChangeSoundSettings, settings.ChangeMusicSettings);
		MakeButton(c, "LoginFB", settings.ConnectToSocial);
		MakeButton(c, "LogoutFB", settings.DisconnectFromSocial);
		MakeButton(c, "Restore", settings.RestorePurchases);

		Popup<CreditsPopup>(root, "CreditsPopup");

		NeedKeysPopup keys = Popup<NeedKeysPopup>(root, "NeedKeysPopup");
		keys.cells = new List<SocialKeyCell>();
		for (int i = 0; i < GameProperties.MAX_KEYS; i++)
		{
			// An empty key cell's button asks friends for keys.
			Button button = MakeButton(keys.transform, "Container/Key" + i, keys.AskFriends);
			SocialKeyCell cell = button.gameObject.AddComponent<SocialKeyCell>();
			cell.button = button;
			cell.socialImg = UI<Image>(button.transform, "Picture", 80, 80);
			cell.emptyImgTxt = UI<Text>(button.transform, "Empty");
			keys.cells.Add(cell);
		}
		MakeButton(keys.transform, "Container/Buy", keys.Buy);

		NeedMoreLivesPopup lives = Popup<NeedMoreLivesPopup>(root, "NeedMoreLivesPopup");
		c = lives.transform.Find("Container");
		lives.timeTillNextChalk = UI<Text>(c, "Timer");
		lives.buyButton = MakeButton(c, "Buy");
		lives.askFriendsButton = MakeButton(c, "AskFriends");
		lives.freeChalkButton = MakeButton(c, "FreeChalk");

		NeedMoreSpinsPopup spins = Popup<NeedMoreSpinsPopup>(root, "NeedMoreSpinsPopup");
		c = spins.transform.Find("Container");
		spins.timeTillNextSpin = UI<Text>(c, "Timer");
		spins.buyButton = MakeButton(c, "Buy");
		spins.askFriendsButton = MakeButton(c, "AskFriends");
		spins.freeSpinButton = MakeButton(c, "FreeSpin");

		BuildWheelPopup(root);

		SocialRequestsPopup requests = Popup<SocialRequestsPopup>(root, "SocialRequestsPopup");
		c = requests.transform.Find("Container");
		UI<Toggle>(c, "Select").onValueChanged.AddListener(on => requests.CheckValueChanged());
		UI<Text>(c, "Select/All");
		UI<Text>(c, "Select/None");
		GameObject actions = UI(c, "ActionsObject", 600, 600);
		RectTransform content;
		ScrollArea(actions, false, out content);
		GiftsRequestsList list = actions.AddComponent<GiftsRequestsList>();
		list.container = content;
		list.cellHeight = 100;
		list.AcceptButton = MakeButton(c, "Accept");
		SetField(list, "cellPrefab", Prefab<GiftRequestCell>(GiftRequestCellPrefab));

		c = Popup<MessagePopup>(root, "MessagePopup").transform.Find("Container");
		UI<Text>(c, "Title");
		UI<Text>(c, "Body");

		Popup<ChallangeWaitOthers>(root, "ChallangeWaitOthers");
		Popup<PlayerRejectedChallangePopup>(root, "PlayerRejectedChallangePopup");
	}

	static void BuildWheelPopup(Transform root)
	{
		WOFPopup wheel = Popup<WOFPopup>(root, "WOFPopup");
		Transform c = wheel.transform.Find("Container");
		wheel.PrizesImages = new Image[GameProperties.WOF_PRIZES.Count];
		for (int i = 0; i < wheel.PrizesImages.Length; i++)
			wheel.PrizesImages[i] = UI<Image>(c, "SpinWheel/Wheel/Prize" + i);
		UI<Text>(c, "SpinWheel/SpinsLeft");
		UI<Text>(c, "SpinsTimeLeft");
		UI<Image>(c, "SpinsResult/Container/PrizeImage");
		UI<Text>(c, "SpinsResult/Container/PrizeName");
		MakeButton(c, "SpinsResult/Container/Collect", wheel.CollectPrize);
		MakeButton(c, "SpinButton", wheel.SpinWheel);
		wheel.FX_WOF_Collect_Prize = Effect(wheel.transform, "FX_WOF_Collect_Prize");
		wheel.FX_WOF_Spin = Effect(wheel.transform, "FX_WOF_Spin");
	}
}

// Stands in for LevelScene owning its HUD: the HUD, awake from the start to hear what comes before the level loads, shows
// only while LevelScene is loaded.
public class LevelHudShown : MonoBehaviour
{
	public GameObject hud;

	void OnLevelWasLoaded(int level)
	{
		hud.SetActive(Application.loadedLevelName == GameSetup.LevelScene);
	}
}
