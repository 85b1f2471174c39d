/*
 * Runs a level editor: it loads level layouts from the bundled metadata files and saved progress,
 * places balls, sticks and racks in the scene, takes snapshots of where they are, and writes the
 * edited levels back to the levels metadata text file. Awake builds every package and unlocks each
 * one. setLvlNum turns a typed number into package and level indices, and loadLvl reads that
 * level's metadata and calls loadBalls to rebuild the scene. saveState captures the scene into
 * three JSON arrays, which loadState replays and saveLvl merges into the level's metadata before
 * it serialises all levels.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;

using UnityEngine.UI;

public class EditorLevelGameObject : MonoBehaviour {

	private const string PACKAGES_METADATA_FILE_NAME = "PackagesMetadata";
	private const string LEVELS_METADATA_FILE_NAME = "LevelsMetadata";

	
	/// <summary>
	/// Set by loadLvl. saveLvl writes into Level.Metadata, so loadLvl must run before saveLvl.
	/// </summary>
	private LevelEntity Level;
	private Package LevelsPackage;
	
	
	private List<Package> packages;
	
	
	private JSONNode jsonData;

	public CueBall cue;
	public Text pkgNumLabel;
	public Text lvlNumLabel;

	private int pkgNum = 0;
	private int lvlNum = 0;



	/// <summary>
	/// Snapshot of the last saveState. ballsState stays null until the first capture. sticksState
	/// and racksState are null when the scene held none of that kind.
	/// </summary>
	private JSONArray ballsState;
	private JSONArray sticksState;
	private JSONArray racksState;

	
	public EditorLevelGameObject(){
	}

    // Use this for initialization
    void Awake()
    {
        packages = new List<Package>();
		

        // Saved progress keyed by package id, or an empty object when nothing has been saved yet.
        jsonData = SPersistanceManager.Instance.GetPersistedJSONValue(PersistanceConstants.LEVELS_PACKAGES, new JSONClass());

		string packagesFileContent = FileReader.ReadFile(PACKAGES_METADATA_FILE_NAME);
        JSONArray packages_md = JSONNode.Parse(packagesFileContent).AsArray;

		string levelsFileContent = FileReader.ReadFile(LEVELS_METADATA_FILE_NAME);
        JSONArray levels_md = JSONNode.Parse(levelsFileContent).AsArray;

        foreach (JSONNode package_md in packages_md.Children)
        {
			// Each package takes its own metadata plus the whole levels array, then gets its saved
			// progress. It is unlocked without condition so any package can be edited.
			Package package = new Package(package_md, levels_md);
			package.Update(jsonData[package.Id.ToString()]);
			package.Unlocked = true;

            packages.Add(package);
        }
    }
	
	public void loadLvl()
	{
		LevelsPackage = packages[pkgNum];
		print("Package " + LevelsPackage.Levels.Count);
		// Assumes 15 levels per package. For example, pkgNum 2 and lvlNum 4 give level id 34.
		int levelId = pkgNum * 15 + lvlNum;
		Level = LevelsPackage.GetLevelFromId(levelId);
		print("Level " + Level);
		JSONNode lvlMD = Level.Metadata ;
		print("Level MD" + lvlMD.ToString());
		// Gives the cue the stored shot: direction on x/z, spin on x/y, and power.
		cue.SetNeededPushValues(new Vector3(lvlMD["dirx"].AsFloat, 0, lvlMD["dirz"].AsFloat), new Vector3(lvlMD["spinx"].AsFloat, lvlMD["spiny"].AsFloat, 0), lvlMD["power"].AsFloat);
		// loadBalls iterates the balls array directly, but it skips sticks or racks when their
		// array is null.
		loadBalls(lvlMD["balls"].AsArray, lvlMD["sticks"].AsArray, lvlMD["racks"].AsArray);
		
	}
	/// <summary>
	/// Clears every object tagged Ball, Stick or Rack and stops the cue, then builds the layout
	/// from the arrays. The cue ball is looked up by the Cue tag elsewhere, so it is not in the
	/// destroyed set and can be reused.
	/// </summary>
	private void loadBalls(JSONArray ballsArr, JSONArray sticksArr, JSONArray racksArr)
	{
		//Erase existing balls
		GameObject[] oldBalls = GameObject.FindGameObjectsWithTag("Ball");
		foreach(GameObject obj in oldBalls)
		{
			GameObject.Destroy(obj);
		}

		//Erase existing sticks
		GameObject[] oldSticks = GameObject.FindGameObjectsWithTag("Stick");
		foreach(GameObject obj in oldSticks)
		{
			GameObject.Destroy(obj);
		}

		//Erase existing racks
		GameObject[] oldRacks = GameObject.FindGameObjectsWithTag("Rack");
		foreach(GameObject obj in oldRacks)
		{
			GameObject.Destroy(obj);
		}
		
		cue.Stop();
		
		
		
		//Create loadballs
		GameObject ballPrefab = Resources.Load("Prefabs/CoreGame/Ball") as GameObject;
		
		foreach(JSONNode ball in ballsArr.Children)
		{
			float x = ball["x"].AsFloat;
			float z = ball["z"].AsFloat;
			int num = ball["num"].AsInt;
			GameObject newBall;
			// Number 0 stands for the cue ball and moves the existing cue object. Any other number
			// gets a fresh prefab whose material is chosen by number; for example, 8 loads
			// Materials/CoreGame/Ball8.
			if(num == 0)
				newBall = cue.gameObject;
			else
			{
				newBall = Instantiate(ballPrefab);
				newBall.GetComponent<Renderer>().material = Resources.Load("Materials/CoreGame/Ball" + num) as Material;
			}
			newBall.GetComponent<Ball>().BallNumber = num;
			// Only x and z are stored, so every piece is placed at height 0.
			newBall.transform.position = new Vector3(x, 0, z);
			newBall.SetActive(true);
		}

		//create loadsticks
		if(sticksArr != null)
		{
			GameObject stickPrefab = Resources.Load("Prefabs/CoreGame/Stick") as GameObject;
		
			foreach(JSONNode stick in sticksArr.Children)
			{
				float x = stick["x"].AsFloat;
				float z = stick["z"].AsFloat;
				float rot = stick["rot"].AsFloat;
				GameObject newStick = Instantiate(stickPrefab);
				newStick.transform.position = new Vector3(x, 0, z);
				// Only the yaw comes from rot. The prefab's own x and z rotation are kept.
				newStick.transform.eulerAngles = new Vector3(newStick.transform.eulerAngles.x, rot, newStick.transform.eulerAngles.z);
			}
		}		
		
		//create loadracks
		if(racksArr != null)
		{
			GameObject rackPrefab = Resources.Load("Prefabs/CoreGame/Rack") as GameObject;
		
			foreach(JSONNode rack in racksArr.Children)
			{
				float x = rack["x"].AsFloat;
				float z = rack["z"].AsFloat;
				float rot = rack["rot"].AsFloat;
				GameObject newRack = Instantiate(rackPrefab);
				newRack.transform.position = new Vector3(x, 0, z);
				newRack.transform.eulerAngles = new Vector3(newRack.transform.eulerAngles.x, rot, newRack.transform.eulerAngles.z);
			}
		}
		// Puts the table back into the waiting-for-player state once the layout is rebuilt.
		GlobalEventManager.Broadcast(GlobalEvent.PLAYING_STATUS_CHANGED, LevelGameObject.PLAYING_STATUS_WAITING_PLAYER);

		
	}
	
	/// <summary>
	/// Splits a flat level number into package and level. For example, "34" gives lvlNum 4 and
	/// pkgNum 2. Text that is not a number logs a warning and resets both to 0. Only
	/// FormatException is caught.
	/// </summary>
	public void setLvlNum(string num)
	{
		try
		{
		  int numInt = Int32.Parse(num);
		  lvlNum = numInt % 15;
		  pkgNum = numInt / 15;
		  
		}
		catch(FormatException e)
		{
			Debug.LogWarning(e.Message);
			lvlNum = 0;
			pkgNum = 0;
		}
		
		lvlNumLabel.text = lvlNum.ToString();
		pkgNumLabel.text = pkgNum.ToString();
	}

	private void collectBallsStats()
	{
		ballsState = new JSONArray();
		// The cue ball always comes first in the array, followed by the Ball-tagged objects in
		// whatever order the scene search returns them.
		Ball cueBall = GameObject.FindGameObjectWithTag("Cue").GetComponent<Ball>();
		ballsState.Add(getBallJSON(cueBall));
		
		GameObject[] balls = GameObject.FindGameObjectsWithTag("Ball");
		foreach(GameObject o in balls)
		{
			ballsState.Add(getBallJSON(o.GetComponent<Ball>()));
		}

		print(ballsState);
	}

	/// <summary>
	/// Leaves sticksState null when the scene has no sticks, which makes saveLvl remove the sticks
	/// key.
	/// </summary>
	private void collectSticksStats()
	{
		GameObject[] sticks = GameObject.FindGameObjectsWithTag("Stick");
		if(sticks.Length > 0){
			sticksState = new JSONArray();
			foreach(GameObject o in sticks)
			{
				sticksState.Add(getGameObjectJSON(o));
			}
			print(sticksState);
		}else
		{
			sticksState = null;		
		}
	}

	private void collectRacksStats()
	{
		GameObject[] racks = GameObject.FindGameObjectsWithTag("Rack");
		if(racks.Length > 0){
			racksState = new JSONArray();
			foreach(GameObject o in racks)
			{
				racksState.Add(getGameObjectJSON(o));
			}
			print(racksState);
		}else
		{
			racksState = null;		
		}
	}
	
	/// <summary>
	/// Replaces the whole previous snapshot. This is what loadState and saveLvl read.
	/// </summary>
	public void saveState()
	{
		collectBallsStats();
		collectSticksStats();
		collectRacksStats();
		
		
	}
	
	public void loadState()
	{
		// Does nothing until a snapshot exists.
		if(ballsState != null)
			loadBalls(ballsState, sticksState, racksState);
	}

	/// <summary>
	/// Writes the same num/x/z keys that loadBalls reads back.
	/// </summary>
	private JSONNode getBallJSON(Ball b)
	{
		JSONNode jsonBall = new JSONClass();
		jsonBall["num"].AsInt = b.BallNumber;
		jsonBall["x"].AsFloat = b.transform.position.x;
		jsonBall["z"].AsFloat = b.transform.position.z;
		return jsonBall;
	}
	
	private JSONNode getGameObjectJSON(GameObject o)
	{
		JSONNode jsonStick = new JSONClass();
		jsonStick["x"].AsFloat = o.transform.position.x;
		jsonStick["z"].AsFloat = o.transform.position.z;
		// Stores the world yaw as rot, which matches how loadBalls applies it.
		jsonStick["rot"].AsFloat = o.transform.rotation.eulerAngles.y;
		return jsonStick;
	}

	public Slider powerSlider;
	public EditorSpinPanel spinPanel;
	/// <summary>
	/// Takes a snapshot before the shot, so loadState can restore the layout as it was before the
	/// hit.
	/// </summary>
	public void hitNow(){
		saveState();
		cue.Push(cue.GetCurrentDirection(), spinPanel.GetSpinVector(), powerSlider.value);
	}
	

	public void saveLvl()
	{
		// When a snapshot already exists it is saved as it stands, instead of recapturing the live
		// scene.
		if(ballsState == null)
			saveState();
		JSONNode metaData = Level.Metadata;
		// Adding under an existing key replaces the old array in this JSON object.
		metaData.Add("balls", ballsState);
		if(sticksState != null)
		{
			metaData.Add("sticks", sticksState);
		}else
		{
			metaData.Remove("sticks");
		}
		
		if(racksState != null)
		{
			metaData.Add("racks", racksState);
		}else
		{
			metaData.Remove("racks");
		}

		// Stores the current aim, spin and power under the keys loadLvl reads.
		metaData["dirx"].AsFloat = cue.GetCurrentDirection().x;
		metaData["dirz"].AsFloat = cue.GetCurrentDirection().z;
		
		metaData["spinx"].AsFloat = spinPanel.GetSpinVector().x;
		metaData["spiny"].AsFloat = spinPanel.GetSpinVector().y;
		
		metaData["power"].AsFloat = powerSlider.value;
		
		print(Level.Metadata);

		int lvlid = 0;
		LevelEntity currentLevel;
		JSONArray levelsOut = new JSONArray();
		// Serialises 4 packages times 15 levels, which is ids 0 to 59 in order. This needs at
		// least four packages, each able to resolve its ids.
		for(int i = 0; i < 4; i++)
		{
			Package currentPackage = packages[i];
			for(int k = 0; k < 15; k++)
			{
				currentLevel = currentPackage.GetLevelFromId(lvlid);
				levelsOut.Add(currentLevel.Metadata);
				lvlid++;
			}
		}

		FileWriter.WriteFile(@"Assets/Resources/Configs/LevelsMetadata.txt", levelsOut.ToString(string.Empty), true);
	}

}
