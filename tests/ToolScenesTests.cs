// The level editor, the physics test scene and the scroll list test.
using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolScenesTests
{
	[Fact]
	public void EditorLaysOutHitsRestoresAndSavesALevelTheGameThenPlays()
	{
		Launch.Game(GameSetup.EditorScene, 1);
		EditorLevelGameObject editor = Launch.One<EditorLevelGameObject>();
		Type("Canvas/LevelInput", "18");
		Tap("Canvas/Load");
		Assert.Equal(new[] { 4, 1, 1 }, new[] { "Ball", "Stick", "Rack" }.Select(t => GameObject.FindGameObjectsWithTag(t).Length));
		// Level 18's stick and rack are gone before the next physics step: nothing pushes level 33's cue.
		Type("Canvas/LevelInput", "33");
		Tap("Canvas/Load");
		Engine.Step();
		Transform cue = editor.cue.transform;
		Assert.Equal(new Vector3(-22.79f, 0, 12.85f), cue.position);
		// Shot into the left middle pocket, the cue is back on the table with the next level.
		Launch.Aim(new Vector3(-36, 0, 0) - cue.position);
		editor.powerSlider.value = 0.3f;
		Tap("Canvas/Hit");
		Engine.RunSeconds(2);
		Assert.False(cue.gameObject.activeSelf);
		Type("Canvas/LevelInput", "0");
		Tap("Canvas/Load");
		Assert.Equal(new[] { 1, 0, 0 }, new[] { "Ball", "Stick", "Rack" }.Select(t => GameObject.FindGameObjectsWithTag(t).Length));
		Assert.Equal(new Vector3(-10, 0, -20), cue.position);
		Assert.True(cue.gameObject.activeSelf);

		// Aimed at the moved ball, with draw and left spin: the dot dragged left of and below its place on the screen (the
		// middle).
		GameObject.FindGameObjectWithTag("Ball").transform.position = new Vector3(-30, 0, 50);
		Vector3 aim = new Vector3(-20, 0, 70).normalized;
		Launch.Aim(aim);
		DragArea dot = Launch.Find("Canvas/SpinPanel/SpinDot").GetComponent<DragArea>();
		dot.begin.Invoke();
		Input.SetMouse(new Vector3(490, 930, 0));
		dot.drag.Invoke();
		dot.end.Invoke();
		editor.powerSlider.value = 0.9f;
		Tap("Canvas/Hit");
		Vector3 velocity = editor.cue.GetComponent<Rigidbody>().velocity;
		Assert.Equal(40 + 0.9f * 860, velocity.magnitude, 1);
		Assert.True(Vector3.Angle(aim, velocity) < 0.2f);
		Engine.RunSeconds(1);
		// The table's rails keep the balls on it.
		Assert.All(new[] { cue, GameObject.FindGameObjectWithTag("Ball").transform },
			b => Assert.True(Mathf.Abs(b.position.x) < 36 && Mathf.Abs(b.position.z) < 76, "off the table at " + b.position));
		Tap("Canvas/LoadState");
		Assert.Equal(new Vector3(-10, 0, -20), cue.position);
		Assert.Equal(new Vector3(-30, 0, 50), GameObject.FindGameObjectWithTag("Ball").transform.position);

		string gameData = Path.Combine(AppContext.BaseDirectory, "Assets/Resources/Configs/LevelsMetadata.txt");
		string original = File.ReadAllText(gameData);
		try
		{
			string saved = Save();
			JSONArray levels = JSONNode.Parse(saved).AsArray;
			Assert.Equal(60, levels.Count);
			Assert.Equal(new[] { -0.5f, -0.3f, 0.9f, -30f, 50f }, new[] { "spinx", "spiny", "power" }
				.Select(k => levels[0][k].AsFloat).Concat(new[] { levels[0]["balls"][1]["x"].AsFloat, levels[0]["balls"][1]["z"].AsFloat }));
			Assert.True(Vector3.Angle(aim, new Vector3(levels[0]["dirx"].AsFloat, 0, levels[0]["dirz"].AsFloat)) < 0.2f);
			Assert.Equal(JSONNode.Parse(original)[17].ToString(), levels[17].ToString());

			// The edited data as a rebuild would copy it next to the game: a first start plays the edited level 1.
			File.WriteAllText(gameData, saved);
			Launch.Game();
			Ball ball = UnityEngine.Object.FindObjectsOfType<Ball>().Single(b => b.BallNumber == 1);
			Assert.Equal(new Vector3(-30, 0, 50), ball.transform.position);
			Assert.Equal(0.9f, LevelGameObject.Level.Metadata["power"].AsFloat);
			Launch.NoErrors();
		}
		finally
		{
			File.WriteAllText(gameData, original);
		}
	}

	[Fact]
	public void SaveRightAfterLoadKeepsTheLevelsTable()
	{
		Launch.Game(GameSetup.EditorScene, 1);
		Type("Canvas/LevelInput", "18");
		Tap("Canvas/Load");
		JSONNode level = JSONNode.Parse(Save())[18];
		Assert.Equal(new[] { 5, 1, 1 }, new[] { "balls", "sticks", "racks" }.Select(k => level[k].Count));
		Launch.NoErrors();
	}

	[Fact]
	public void LevelInputThatIsNoNumberFallsBackToLevelZeroWithAWarning()
	{
		Launch.Game(GameSetup.EditorScene, 1);
		EditorLevelGameObject editor = Launch.One<EditorLevelGameObject>();
		Type("Canvas/LevelInput", "18");
		Assert.Equal(new[] { "1", "3" }, new[] { editor.pkgNumLabel.text, editor.lvlNumLabel.text });
		Type("Canvas/LevelInput", "x");
		Assert.Equal(new[] { "0", "0" }, new[] { editor.pkgNumLabel.text, editor.lvlNumLabel.text });
		Assert.Equal(1, Debug.WarningCount);
		Launch.Tap("Canvas/Load");
		Engine.Step();
		Assert.Single(GameObject.FindGameObjectsWithTag("Ball"));
		Launch.NoErrors();
	}

	[Fact]
	public void PhysicsTestPushesFromTheSlidersAndRunsItsTableRules()
	{
		Launch.Game(GameSetup.PhysicsScene, 1);
		GameObject spinPanel = Launch.Find("Canvas").transform.Find("SpinPanel").gameObject;
		Assert.False(spinPanel.activeSelf);
		Launch.Tap("Canvas/ShowSpin");
		Assert.True(spinPanel.activeSelf);
		Launch.Tap("Canvas/HideSpin");
		Assert.False(spinPanel.activeSelf);

		Slider("sx").value = -0.4f;
		Slider("sy").value = 0;
		Slider("RSlider").value = 90;
		Slider("PowerSlider").value = 0.5f;
		Assert.Equal(90, Launch.Find("Aim").transform.eulerAngles.y, 2);
		// Straight up the table: the ball lies between the cue and the hole.
		Slider("RSlider").value = 0;
		GameObject cue = Launch.Find("Cue"), ball = Launch.Find("Ball");
		Rigidbody cueBody = cue.GetComponent<Rigidbody>();
		Launch.Tap("Canvas/Push");
		Assert.Equal(new[] { 0f, 470f, 24f }, new[] { cueBody.velocity.x, cueBody.velocity.z, cueBody.angularVelocity.y }.Select(v => (float)Math.Round(v, 2)));
		Assert.False(cue.transform.GetChild(0).gameObject.activeSelf);
		Engine.RunSeconds(1);
		// The ball took the cue's side spin, reversed (TransferSpin); the hole took the ball.
		Assert.True(ball.GetComponent<Rigidbody>().angularVelocity.y < 0);
		Assert.False(ball.activeSelf);

		// The cue sent on into the hole stays: the hole takes only balls. The marker shows once it stops.
		Launch.Tap("Canvas/Push");
		Engine.RunSeconds(12);
		Assert.True(cue.activeSelf);
		Assert.True(cue.transform.GetChild(0).gameObject.activeSelf);

		cueBody.angularVelocity = new Vector3(0, 0.6f, 0);
		Engine.Step();
		Assert.NotEqual(0, cueBody.angularVelocity.y);
		cueBody.angularVelocity = new Vector3(0, 0.3f, 0);
		Engine.Step();
		Assert.Equal(Vector3.zero, cueBody.angularVelocity);

		// Reload lays the table out again: the pocketed ball is back.
		Launch.Tap("Canvas/Reload");
		Engine.Step(2);
		Assert.True(Launch.Find("Ball").activeSelf);
		Launch.NoErrors();
	}

	[Fact]
	public void ListTestBuildsTheNumberOfCellsTyped()
	{
		Launch.Game(GameSetup.ListScene, 1);
		ScrollListTest list = Launch.One<ScrollListTest>();
		Create(list, "5");
		Assert.Equal(Enumerable.Range(0, 5).Select(i => "Cell: " + i), Cells(list).Select(c => c.cellLabel.text));
		Launch.NoErrors();
	}

	[Fact]
	public void ListInputThatIsNoNumberLeavesTheList()
	{
		Launch.Game(GameSetup.ListScene, 1);
		ScrollListTest list = Launch.One<ScrollListTest>();
		Create(list, "3");
		ScrollCellTest[] before = Cells(list);
		Create(list, "abc");
		Assert.Equal(before, Cells(list));
		Launch.NoErrors();
	}

	[Fact]
	public void ListReusesPooledCells()
	{
		Launch.Game(GameSetup.ListScene, 1);
		ScrollListTest list = Launch.One<ScrollListTest>();
		Create(list, "5");
		ScrollCellTest[] first = Cells(list);
		list.numCellsInput.text = "2";
		list.Refresh();
		Assert.Equal(2, Cells(list).Length);
		list.numCellsInput.text = "4";
		list.Refresh();
		ScrollCellTest[] now = Cells(list);
		Assert.Equal(Enumerable.Range(0, 4).Select(i => "Cell: " + i), now.Select(c => c.cellLabel.text));
		Assert.Subset(first.ToHashSet(), now.ToHashSet());
		Launch.NoErrors();
	}

	// A tap as the host gives it: in the frame's Update, after its physics.
	static void Tap(string path)
	{
		Engine.Step(() => Launch.Tap(path));
	}

	// Taps Save and returns what the editor wrote: Assets/Resources/Configs/LevelsMetadata.txt under the working directory, a temp one here.
	static string Save()
	{
		string work = Path.Combine(Path.GetTempPath(), "billiards-editor-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(work, "Assets/Resources/Configs"));
		string cwd = Directory.GetCurrentDirectory();
		try
		{
			Directory.SetCurrentDirectory(work);
			Launch.Tap("Canvas/Save");
			return File.ReadAllText(Path.Combine(work, "Assets/Resources/Configs/LevelsMetadata.txt"));
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
			Directory.Delete(work, true);
		}
	}

	// Types the number of cells and taps the create button.
	static void Create(ScrollListTest list, string input)
	{
		Type("Canvas/NumCells", input);
		Launch.Tap("Canvas/Create");
		Engine.Step();
	}

	// Types text into an input field and ends the edit.
	static void Type(string path, string text)
	{
		InputField field = Launch.Find(path).GetComponent<InputField>();
		field.text = text;
		field.onEndEdit.Invoke(text);
	}

	static ScrollCellTest[] Cells(ScrollListTest list)
	{
		return list.container.GetComponentsInChildren<ScrollCellTest>();
	}

	static Slider Slider(string name)
	{
		return Launch.Find("Canvas/" + name).GetComponent<Slider>();
		}
}
