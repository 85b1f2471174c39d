using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
	// UI references.
	private GameObject				    homeScenePanel;
	private GameObject				    mapPanel;
	private GameObject				    mainHUD;
	private GameObject				    smallLoadingHUD;
	private GameObject				    fullLoadingHUD;

	// HUD tags.
	static string					    MAIN_HUD_TAG                = "MainHud";
	static string                       SMALL_LOADING_HUD_TAG       = "SmallLoadingHud";
	static string                       FULL_LOADING_HUD_TAG        = "FullLoadingHud";
	static string					    MAP_VIEW_TAG			    = "MapView";
	static string                       LANDING_VIEW_TAG            = "LandingView";

    // Object initialization goes here.
    void Awake()
    {
	    AssignUIElements();
		
		// Register for the various events...
		GlobalEventManager.AddListener(GlobalEvent.UI_LEAVE_LEVEL, LoadLivesTemplate);
		GlobalEventManager.AddListener<int, bool>(GlobalEvent.ASYNC_LOAD_LEVEL, PrepareLevelLoading);
	    GlobalEventManager.AddListener(GlobalEvent.GO_BACK, DoGoBack);		
	    GlobalEventManager.AddListener(GlobalEvent.GO_MAP, ShowMapScene);		
	    GlobalEventManager.AddListener(GlobalEvent.UI_SHOW_LOADING, ShowLoading);		
	    GlobalEventManager.AddListener(GlobalEvent.UI_HIDE_LOADING, HideLoading);		

	    // Global UI validation.
	    foreach (Selectable selectable in Selectable.allSelectables)
	    {
		    if (selectable is Button)
		    {
			    (selectable as Button).onClick.AddListener(() => GlobalEventManager.Broadcast(GlobalEvent.TRANSFORM_CLICKED));
		    }
		    else if (selectable is Toggle)
		    {			
			    (selectable as Toggle).onValueChanged.AddListener((value) => GlobalEventManager.Broadcast(GlobalEvent.TRANSFORM_CLICKED));
		    }
	    }

	    // Register for text update events.
	    TextMover.Setup();
    }
	
	
	// Load lives template scene.
	void LoadLivesTemplate()
	{
		string levelName = Application.loadedLevelName;
	    if (levelName == GameProperties.LEVEL_SCENE)
	    {
			Application.LoadLevel(GameProperties.LIVES_TEMPLATE_MAIN_SCENE);
			GlobalEventManager.Broadcast(GlobalEvent.UI_MAP_VIEW_DIDAPPEAR);
	    }
	}
	
	
	// Handle go back behavior..
	void DoGoBack()
	{
		string levelName = Application.loadedLevelName;
		if (BasePopup.OpenedPopup != null)
		{
			BasePopup.CloseOpenedPopupRemotely();
		}
		else if (levelName == GameProperties.LIVES_TEMPLATE_MAIN_SCENE)
		{
			Application.Quit();
		}
		else if (levelName == GameProperties.LEVEL_SCENE)
		{
			GlobalEventManager.Broadcast(GlobalEvent.UI_PAUSE);				// Pause..
		}
	}
	
	
	// Handle unregister of events.
	void OnDestroy()
	{
		// Unregister for events...
		GlobalEventManager.RemoveListener(GlobalEvent.UI_LEAVE_LEVEL, LoadLivesTemplate);
		GlobalEventManager.RemoveListener<int, bool>(GlobalEvent.ASYNC_LOAD_LEVEL, PrepareLevelLoading);
		GlobalEventManager.RemoveListener(GlobalEvent.GO_BACK, DoGoBack);
	    GlobalEventManager.RemoveListener(GlobalEvent.GO_MAP, ShowMapScene);
        GlobalEventManager.RemoveListener(GlobalEvent.UI_SHOW_LOADING, ShowLoading);
        GlobalEventManager.RemoveListener(GlobalEvent.UI_HIDE_LOADING, HideLoading);
	} 

    
    // Display map scene.
    void ShowMapScene()
    {
	    homeScenePanel.SetActive(false);
	    mapPanel.SetActive(true);    
    }
    
    
    // Prepare level loading logic (animation ...).
    void PrepareLevelLoading(int levelId, bool isChallengeLevel)
    {   
        StartCoroutine(Load(levelId, isChallengeLevel));
    }
    
	
	// Assign ui element based on tags.
	void AssignUIElements()
	{		
		mainHUD                             = GameObject.FindGameObjectWithTag(MAIN_HUD_TAG).gameObject;
		smallLoadingHUD                     = GameObject.FindGameObjectWithTag(SMALL_LOADING_HUD_TAG).gameObject;
		fullLoadingHUD					    = GameObject.FindGameObjectWithTag(FULL_LOADING_HUD_TAG).gameObject;
        fullLoadingHUD.SetActive(false);

        homeScenePanel                      = GameObject.FindGameObjectWithTag(LANDING_VIEW_TAG);
		mapPanel				            = GameObject.FindGameObjectWithTag(MAP_VIEW_TAG);
	}
	
	
	// Level was loaded..
	public void OnLevelWasLoaded(int level)
	{
		string levelName = Application.loadedLevelName;
		if (levelName == GameProperties.LIVES_TEMPLATE_MAIN_SCENE)
		{
			mainHUD.SetActive(true);
		}
		else if (levelName == GameProperties.LEVEL_SCENE)
		{
			mainHUD.SetActive(false);
		}
	}
	
	
    // Load target scene and keep the loading screen up while spawn animations finish..
    IEnumerator Load(int levelId, bool isChallengeLevel) 
    {
        // Check if it's entry level, to reduce waiting time...
        bool loadOnEntry = Application.loadedLevelName == GameProperties.LEVEL_ENTRY;

        // Check if loading from map or challenge to update loading animation...
	    bool loadFromMap = Application.loadedLevelName != GameProperties.LEVEL_SCENE;
	    
	    GlobalEventManager.Broadcast(GlobalEvent.UI_LOADINGUI_SHOWN, levelId, isChallengeLevel, loadFromMap);
	    
	    // Start async loading for level scene.
	    ShowFullLoading();
	    AsyncOperation status = Application.LoadLevelAsync(GameProperties.LEVEL_SCENE);
        
        // Wait till status is done..
        while (!status.isDone)
        {
            yield return status;
        }
        
		// Give the wait time to spawn animation to finish first...
	    if (!loadOnEntry)
	    {
			if (loadFromMap || isChallengeLevel)
				yield return new WaitForSeconds(3.5f);
			else
				yield return new WaitForSeconds(0.5f);
		}
		
        // Hide loading...
	    HideFullLoading();
        GlobalEventManager.Broadcast(GlobalEvent.UI_LOADINGUI_HIDDEN);
        yield return status;
    }
    
    
    // Show loading.
    void ShowLoading()
    {
        smallLoadingHUD.SetActive(true);
    }
    
    
    // Hide Loading..
    void HideLoading()
    {
        smallLoadingHUD.SetActive(false);
    }
        
        
    // Show loading.
    void ShowFullLoading()
    {
        fullLoadingHUD.SetActive(true);
    }
    
    
    // Hide Loading..
    void HideFullLoading()
    {
        fullLoadingHUD.SetActive(false);
    }
}
