// Host prefabs: what the scripts Resources.Load or keep as cell templates, with just the parts they use.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameSetup
{
	public const string FriendMapCellPrefab = "Prefabs/GUI/FriendMapCell", FriendListCellPrefab = "Prefabs/GUI/FriendListCell";
	public const string GiftRequestCellPrefab = "Prefabs/GUI/GiftRequestCell", ScrollCellPrefab = "Prefabs/GUI/ScrollCellTest";

	static void RegisterPrefabs()
	{
		Engine.RegisterPrefab("Prefabs/Managers/GlobalEventManager", () =>
		{
			GameObject go = Obj("GlobalEventManager");
			go.AddComponent<Initializer>();
			return go;
		});
		Engine.RegisterPrefab("Prefabs/Managers/SoundManager", SoundManagerPrefab);
		Engine.RegisterPrefab("Prefabs/Managers/FXManager", () =>
		{
			GameObject go = Obj("FXManager");
			FXManager fx = go.AddComponent<FXManager>();
			foreach (FieldInfo f in typeof(FXManager).GetFields())
				f.SetValue(fx, Effect(go.transform, f.Name));
			return go;
		});
		Engine.RegisterPrefab("Prefabs/GUI/HudText", () =>
		{
			GameObject go = UI(null, "HudText", 200, 60);
			go.AddComponent<Text>();
			go.AddComponent<TextMover>().anim = go.AddComponent<Animator>();
			return go;
		});
		Engine.RegisterPrefab("Prefabs/GUI/MapLevelButton", MapLevelButtonPrefab);
		Engine.RegisterPrefab("Prefabs/GUI/MapBridge", () =>
		{
			GameObject go = UI(null, "MapBridge", 120, 120);
			go.AddComponent<Image>();
			Button button = go.AddComponent<Button>();
			UI<Image>(go.transform, "CurrentLevelIndicator");
			UI<Image>(go.transform, "LockImage");
			button.onClick.AddListener(go.AddComponent<BridgePoint>().ButtonClicked);
			return go;
		});
		Engine.RegisterPrefab(FriendMapCellPrefab, () =>
		{
			GameObject go = UI(null, "FriendMapCell", 50, 50);
			FriendMapCell cell = go.AddComponent<FriendMapCell>();
			cell.NameLabel = UI<Text>(go.transform, "Name");
			cell.FriendImage = Picture(go.transform);
			return go;
		});
		Engine.RegisterPrefab(FriendListCellPrefab, () =>
		{
			GameObject go = UI(null, "FriendListCell", 150, 200);
			FriendListCell cell = go.AddComponent<FriendListCell>();
			cell.NameLabel = UI<Text>(go.transform, "Name");
			cell.ScoreLabel = UI<Text>(go.transform, "Score");
			cell.RankLabel = UI<Text>(go.transform, "Rank");
			cell.FriendImage = Picture(go.transform);
			return go;
		});
		Engine.RegisterPrefab(GiftRequestCellPrefab, () =>
		{
			GameObject go = UI(null, "GiftRequestCell", 600, 100);
			GiftRequestCell cell = go.AddComponent<GiftRequestCell>();
			cell.CellBg = go.AddComponent<Image>();
			cell.button = go.AddComponent<Button>();
			cell.CellLabel = UI<Text>(go.transform, "Label");
			cell.CheckMark = UI<Image>(go.transform, "CheckMark");
			cell.FriendImage = Picture(go.transform);
			cell.button.onClick.AddListener(cell.ToggleButton);
			cell.giftColor = Color.green;
			cell.requestColor = Color.yellow;
			return go;
		});
		Engine.RegisterPrefab(ScrollCellPrefab, () =>
		{
			GameObject go = UI(null, "ScrollCellTest", 400, 80);
			ScrollCellTest cell = go.AddComponent<ScrollCellTest>();
			cell.cellLabel = UI<Text>(go.transform, "Label");
			cell.button = UI<Toggle>(go.transform, "Toggle");
			return go;
		});
		Engine.RegisterPrefab("Prefabs/CoreGame/Cue", () => BallObject("Cue", true));
		Engine.RegisterPrefab("Prefabs/CoreGame/Ball", () => BallObject("Ball", false));
		// A stick lies along its z, a rack is taken as a square; balls bounce off both.
		Engine.RegisterPrefab("Prefabs/CoreGame/Stick", () =>
		{
			GameObject go = Obj("Stick", null, "Stick");
			go.AddComponent<BoxCollider>().size = new Vector3(1, 5, 30);
			return go;
		});
		Engine.RegisterPrefab("Prefabs/CoreGame/Rack", () =>
		{
			GameObject go = Obj("Rack", null, "Rack");
			go.AddComponent<Rigidbody>();
			go.AddComponent<BoxCollider>().size = new Vector3(12, 5, 12);
			return go;
		});
	}

	static SocialImageCell Picture(Transform parent)
	{
		GameObject go = UI(parent, "FriendImage", 50, 50);
		go.AddComponent<Image>();
		return go.AddComponent<SocialImageCell>();
	}

	// A ball as the table uses it: tag, body, renderer and Ball (CueBall with its line art on the cue).
	static GameObject BallObject(string tag, bool cue)
	{
		GameObject go = Obj(tag, null, tag);
		go.transform.localScale = Vector3.one * 5;
		// Spin as strong as the cue's push gives it (CueBall's 150 at full spin), not Unity's default cap.
		go.AddComponent<Rigidbody>().maxAngularVelocity = 150;
		go.AddComponent<SphereCollider>();
		go.AddComponent<Renderer>();
		if (!cue)
		{
			go.AddComponent<Ball>();
			return go;
		}
		CueBall ball = go.AddComponent<CueBall>();
		ball.HelperLinesMaterial = Blank<Material>("HelperLines");
		ball.HelperLinesTexture = Blank<Texture2D>("HelperLines");
		ball.DirPowerupLineTexture = Blank<Texture2D>("DirPowerupLine");
		ball.EndCapTexture = Blank<Texture2D>("EndCap");
		return go;
	}

	static GameObject SoundManagerPrefab()
	{
		GameObject go = Obj("SoundManager");
		SoundManager sound = go.AddComponent<SoundManager>();
		foreach (FieldInfo f in typeof(SoundManager).GetFields())
		{
			if (f.FieldType == typeof(AudioClip))
				f.SetValue(sound, Blank<AudioClip>(f.Name));
			else if (f.FieldType == typeof(List<AudioClip>))
				for (int i = 0; i < 3; i++)
					((List<AudioClip>)f.GetValue(sound)).Add(Blank<AudioClip>(f.Name + i));
		}
		// Impact strengths: the cue push gives the squared speed (40^2 to 900^2), as the effects' limits do.
		sound.cue_softs_threashold = sound.ball_softs_threashold = sound.ballwall_softs_threashold = 1000;
		sound.cue_mediums_threashold = sound.ball_mediums_threashold = sound.ballwall_mediums_threashold = 58000;
		sound.cue_hards_threashold = sound.ball_hards_threashold = sound.ballwall_hards_threashold = 250000;
		return go;
	}

	static GameObject MapLevelButtonPrefab()
	{
		GameObject go = UI(null, "MapLevelButton", 100, 100);
		UI<MapUsersContainer>(go.transform, "UsersContainer").cellPrefab = Prefab<FriendMapCell>(FriendMapCellPrefab);
		Button button = MakeButton(go.transform, "EnabledState/Button");
		UI<Image>(go.transform, "EnabledState/CurrentLevelIndicator");
		Stars<StarsPanel>(go.transform.Find("EnabledState"));
		UI<Image>(go.transform, "DisabledState");
		UI<Text>(go.transform, "LevelNumber");
		button.onClick.AddListener(go.AddComponent<MapPoint>().ButtonClicked);
		return go;
	}
}
