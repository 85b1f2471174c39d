/*
 * Boots the game. It spawns the GlobalEventManager prefab and polls every 0.2 seconds until an
 * AVAILABLE_PACKAGES broadcast sets ready. It then picks the first screen from the persisted
 * LEVELS_PLAYED_COUNT. With no plays it loads level 0 from the map; otherwise it loads the main
 * scene asynchronously.
 */
using UnityEngine;
using System.Collections;

public class MainEntryPoint : MonoBehaviour {
    private bool ready = false;
    private void Awake()
    {
        ready = false;
        GlobalEventManager.AddListener<System.Collections.Generic.List<Package>>(GlobalEvent.AVAILABLE_PACKAGES, DataAvailable);
    }

    void OnDestroy()
    {
        GlobalEventManager.RemoveListener<System.Collections.Generic.List<Package>>(GlobalEvent.AVAILABLE_PACKAGES, DataAvailable);
    }

    void DataAvailable(System.Collections.Generic.List<Package> packages)
    {
        ready = true;
    }

    // Use this for initialization
	void Start () {
        StartCoroutine(Load());
	}

    IEnumerator Load()
    {
        GameObject globalEventManagerPRefab = Resources.Load("Prefabs/Managers/GlobalEventManager") as GameObject;
        Instantiate(globalEventManagerPRefab);
        // Wait for level manager to be ready
        yield return false;

        // The listener is registered in Awake, before Start runs Load, so a broadcast sent while
        // the prefab initialises is still caught.
        while (!ready)
        { yield return new WaitForSeconds(0.2f); }

        int plays = SPersistanceManager.Instance.GetPersistedIntValue(PersistanceConstants.LEVELS_PLAYED_COUNT, 0);
        if (plays == 0)
        {
            // Level 0 is looked up over the event bus, and LevelDataAvailable runs as the callback
            // once the entity is found.
            GlobalEventManager.Broadcast<int, LevelsManager.GetLevelFromIdCallback>(GlobalEvent.QUERY_LEVEL_FROM_ID, 0, LevelDataAvailable);
        } else {
            AsyncOperation status = Application.LoadLevelAsync(GameProperties.LIVES_TEMPLATE_MAIN_SCENE);
            while (!status.isDone)
            {
                yield return status;
            }
            yield return status;
        }
    }

    void LevelDataAvailable(LevelEntity levelEntity)
    {
        GlobalEventManager.Broadcast(GlobalEvent.GO_MAP);
        System.Collections.Generic.List<PowerUp.PowerUpTypes> list = new System.Collections.Generic.List<PowerUp.PowerUpTypes>();
        GlobalEventManager.Broadcast<LevelEntity, System.Collections.Generic.List<PowerUp.PowerUpTypes>, bool>(GlobalEvent.LOAD_LEVEL, levelEntity, list, false);
    }
}
