// Host scene LevelScene: the table (LevelGameObject lays out the balls), pockets, in-level and challenge popups, timer.
using UnityEngine;
using UnityEngine.UI;

public static partial class GameSetup
{
	static void BuildLevelScene()
	{
		Camera3D();
		Obj("LevelGameObject").AddComponent<LevelGameObject>();
		Table();

		Transform root = UI<Canvas>(null, "LevelCanvas", 720, 1280).transform;
		LevelFinishedPopup finished = Popup<LevelFinishedPopup>(root, "LevelFinishedPopup");
		Transform c = finished.transform.Find("Container");
		MakeButton(c, "Restart", finished.RestartLevel);
		MakeButton(c, "Next", finished.RequestNextLevel);
		StarsPanelWithEffects stars = Stars<StarsPanelWithEffects>(c);
		for (int i = 0; i < 3; i++)
			stars.FX.Add(Effect(stars.transform, "FX_Star" + i));
		stars.anim = stars.gameObject.AddComponent<Animator>();
		stars.anim.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animations/StarsPanel");
		UI<Text>(c, "LevelNumber");
		UI<Text>(c, "UserProfilePanel/SimpleProfilePanel/Text");

		LevelFailedPopup failed = Popup<LevelFailedPopup>(root, "LevelFailedPopup");
		UI<Text>(failed.transform, "Container/LevelNumber");
		MakeButton(failed.transform, "Container/Restart", failed.RestartLevel);
		PausedPopup paused = Popup<PausedPopup>(root, "PausedPopup");
		SoundAndMusicToggles(paused.transform.Find("Container"), paused.ChangeSoundSettings, paused.ChangeMusicSettings);

		UI<Text>(Popup<ChallangeWaitPopup>(root, "ChallangeWaitPopup").transform, "Container/RemainingTimeLabel");
		UI<Text>(Popup<ChallangeWonPopup>(root, "ChallangeWonPopup").transform, "Container/ScoreValueLabel");
		Popup<ChallangeLostPopup>(root, "ChallangeLostPopup");
		UI<Text>(Popup<TieChallange>(root, "TieChallange").transform, "Container/ScoreValueLabel");

		GameObject timer = UI(root, "ChallangeTimer", 200, 80);
		UI<Text>(timer.transform, "TimerView/Timer/Text");
		timer.AddComponent<ChallangeTimeUIPanel>();
	}

	// The table: its inside is x -36..36, z -76..76 (around the level data's balls); rails along the edges, and pockets at
	// the corners and the middle of the long sides, triggers that take a ball whose centre comes in.
	static void Table()
	{
		for (int i = 0; i < 4; i++)
		{
			GameObject rail = Obj("Rail" + i, null, "Rail");
			rail.transform.position = i < 2 ? new Vector3(i == 0 ? -41 : 41, 0, 0) : new Vector3(0, 0, i == 2 ? -81 : 81);
			rail.AddComponent<BoxCollider>().size = i < 2 ? new Vector3(10, 10, 172) : new Vector3(92, 10, 10);
		}
		for (int i = 0; i < 6; i++)
		{
			GameObject pocket = Obj("Pocket" + i);
			pocket.transform.position = new Vector3(i % 2 == 0 ? -36 : 36, 0, (i / 2 - 1) * 76);
			SphereCollider hole = pocket.AddComponent<SphereCollider>();
			hole.radius = 5;
			hole.isTrigger = true;
		}
	}
}
