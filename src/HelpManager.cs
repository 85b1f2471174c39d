/*
 * Shows one help panel while a level loads. On the loading-UI event, it hides the previously shown
 * child and picks a new one: a random VS tip for challenge levels, a mapped or random level tip
 * when help is wanted, or the plain loading screen otherwise. It also tints the Image to match.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class HelpManager : MonoBehaviour
{
	//key level values
	public List<int> _keys;
	/// <summary>
	/// Parallel lists: _values[i] is the LevelsHelp child index for level _keys[i]. For example,
	/// _keys {3} with _values {1} shows child 1 for level 3. A shorter _values list or an index
	/// past the child count makes the lookup throw.
	/// </summary>
	public List<int> _values;


	public GameObject LoadingScreen;
	public GameObject LevelsHelp;
	public Color LevelsHelpColor;
	public GameObject VSHelp ;
	public Color VSHelpColor;

	private GameObject activeObject;

	private Image img;


	// Use this for initialization
	void Awake ()
	{
		// Paired with the RemoveListener in OnDestroy, so a destroyed instance is no longer
		// called.
		GlobalEventManager.AddListener<int, bool, bool>(GlobalEvent.UI_LOADINGUI_SHOWN, OnLoadLevel);
		
		img = GetComponent<Image>();
		LoadingScreen.SetActive(false);
		
		foreach (Transform child in LevelsHelp.transform)
		{
			child.gameObject.SetActive(false);
		}
		
		LevelsHelp.SetActive(false);	
		
		foreach (Transform child in VSHelp.transform)
		{
			child.gameObject.SetActive(false);
		}
		
		VSHelp.SetActive(false);
	}
	
	void OnDestroy()
	{
		GlobalEventManager.RemoveListener<int, bool, bool>(GlobalEvent.UI_LOADINGUI_SHOWN, OnLoadLevel);
	}
	
	void OnLoadLevel(int levelId, bool isChallengeLevel, bool showHelp)
	{	
		if(activeObject != null)
		{
			activeObject.SetActive(false);
		}
	
		if(isChallengeLevel)
		{
			img.color = VSHelpColor;
			LevelsHelp.SetActive(false);
			VSHelp.SetActive(true);
			// The int overload of Random.Range excludes its max, giving 0 to childCount-1. With no
			// children it returns 0, and GetChild(0) then throws.
			int randomChild = Random.Range(0, VSHelp.transform.childCount) ;
			activeObject = VSHelp.transform.GetChild(randomChild).gameObject;
		}
		else
		{
			img.color = LevelsHelpColor;
			VSHelp.SetActive(false);
			
			if(showHelp)
			{	
				LevelsHelp.SetActive(true);
				if(_keys.Contains(levelId))
				{
					activeObject = LevelsHelp.transform.GetChild(_values[_keys.IndexOf(levelId)]).gameObject;
				}
				else
				{
					int randomChild = Random.Range(0, LevelsHelp.transform.childCount) ;
					activeObject = LevelsHelp.transform.GetChild(randomChild).gameObject;
				}
			}
			else
			{
				LevelsHelp.SetActive(false);
				activeObject = LoadingScreen;
			}
			
		}

		
		activeObject.SetActive(true);
	}
}
