// Host tool scenes: the level editor, the physics test (sliders sx, sy, RSlider, PowerSlider) and the list test.
using UnityEngine;
using UnityEngine.UI;

public static partial class GameSetup
{
	static void BuildEditorScene()
	{
		Camera3D();
		Table();
		// A screen overlay canvas: its units are 1.5 pixels from the middle of the 1080x1920 screen, so the spin dot's position is
		// its pixel point.
		Transform root = UI<Canvas>(null, "Canvas", 720, 1280).transform;
		root.position = new Vector3(540, 960, 0);
		root.localScale = Vector3.one * 1.5f;
		EditorSpinPanel spin = UI<EditorSpinPanel>(root, "SpinPanel", 200, 200);
		UI<Image>(spin.transform, "SpinDot", 30, 30);

		EditorLevelGameObject editor = Obj("EditorLevelGameObject").AddComponent<EditorLevelGameObject>();
		editor.cue = BallObject("Cue", true).GetComponent<CueBall>();
		editor.pkgNumLabel = UI<Text>(root, "PackageNumber");
		editor.lvlNumLabel = UI<Text>(root, "LevelNumber");
		editor.powerSlider = UI<Slider>(root, "PowerSlider");
		editor.spinPanel = spin;
		Drag(spin.transform.Find("SpinDot").gameObject, null, spin.OnDrag, spin.OnLeave);
		UI<InputField>(root, "LevelInput").onEndEdit.AddListener(editor.setLvlNum);
		MakeButton(root, "Load", editor.loadLvl);
		MakeButton(root, "SaveState", editor.saveState);
		MakeButton(root, "LoadState", editor.loadState);
		MakeButton(root, "Hit", editor.hitNow);
		MakeButton(root, "Save", editor.saveLvl);
	}

	static void BuildPhysicsScene()
	{
		Camera3D();
		Transform root = UI<Canvas>(null, "Canvas", 720, 1280).transform;
		// The spin sliders span a spin's range, -1..1.
		foreach (string name in new[] { "sx", "sy" })
			UI<Slider>(root, name).minValue = -1;
		UI<Slider>(root, "PowerSlider");
		Slider angle = UI<Slider>(root, "RSlider");
		angle.maxValue = 360;
		UI<Image>(root, "SpinPanel/SpinDot", 30, 30);
		RelaodScene reloader = Obj("Reloader").AddComponent<RelaodScene>();
		MakeButton(root, "Reload", reloader.reloadScene);
		MakeButton(root, "ShowSpin", reloader.showSpin);
		MakeButton(root, "HideSpin", reloader.hideSpin);

		GameObject cue = Obj("Cue", null, "Cue");
		cue.transform.localScale = Vector3.one * 5;
		cue.AddComponent<Rigidbody>();
		cue.AddComponent<SphereCollider>();
		Obj("StoppedMarker", cue.transform);
		MakeButton(root, "Push", cue.AddComponent<CueHitter>().push);
		cue.AddComponent<AVelcityStopper>();
		rotatror aim = Obj("Aim").AddComponent<rotatror>();
		aim.slidr = angle.transform;
		angle.onValueChanged.AddListener(value => aim.UpdateRot());

		GameObject ball = Obj("Ball", null, "Ball");
		ball.transform.localScale = Vector3.one * 5;
		ball.transform.position = new Vector3(0, 0, 30);
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<SphereCollider>();
		ball.AddComponent<TransferSpin>();
		ball.AddComponent<AVelcityStopper>();

		GameObject pocket = Obj("Hole");
		pocket.transform.position = new Vector3(0, 0, 95);
		// A solid collider without a body, as big as a pocket: the ball meets it and hole takes the ball away.
		pocket.AddComponent<SphereCollider>().radius = 5;
		pocket.AddComponent<hole>();
	}

	static void BuildListScene()
	{
		Camera3D();
		Transform root = UI<Canvas>(null, "Canvas", 720, 1280).transform;
		GameObject listObject = UI(root, "List", 400, 800);
		RectTransform content;
		ScrollArea(listObject, false, out content);
		ScrollListTest list = listObject.AddComponent<ScrollListTest>();
		list.container = content;
		list.cellHeight = 80;
		list.numCellsInput = UI<InputField>(root, "NumCells");
		MakeButton(root, "Create", list.OnCreateList);
		SetField(list, "cellPrefab", Prefab<ScrollCellTest>(ScrollCellPrefab));
	}
}
