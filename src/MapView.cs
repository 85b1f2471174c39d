/*
 * Builds the level map from the package list and keeps track of which point to scroll to. Each
 * AVAILABLE_PACKAGES event destroys the old markers and creates one marker per level plus one
 * bridge per package, placed at their map coordinates inside MapContainer. While building, it
 * picks the latest reached point, which unlock events and unlocked bridges can later replace.
 * Map-shown events then centre the scroll view on that point. Social progress results attach
 * friends to the marker of the level they last reached.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Map view.
/// </summary>
public class MapView : MonoBehaviour
{
	
	/// <summary>
	/// Static, so the last assigned list is shared by all MapView instances.
	/// </summary>
	private static List<Package> packages;

	private GameObject mapItemButtonPrefab;
	private GameObject bridgeItemPrefab;
	private List<MapPoint> levelPoints = new List<MapPoint>();
	private List<BridgePoint> bridgePoints = new List<BridgePoint>();
	private Transform mapImageContainer;

	private ScrollRectEnsureVisible scrollRectEnsureVisible;
	
	/// <summary>
	/// The point the view centres on; stays null until a build or an unlock sets one.
	/// </summary>
	public RectTransform latestMapPoint;


	void Awake ()
	{
		GlobalEventManager.AddListener<List<Package>>(GlobalEvent.AVAILABLE_PACKAGES, this.AssignPackages);
		GlobalEventManager.AddListener<string>(GlobalEvent.SOCIAL_USER_PROGRESS_RESULT, this.SocialUserJustLoaded);
		GlobalEventManager.AddListener(GlobalEvent.GO_MAP, this.ZoomPlayerPlace);
		GlobalEventManager.AddListener(GlobalEvent.UI_MAP_VIEW_DIDAPPEAR, this.ZoomPlayerPlace);
		GlobalEventManager.AddListener<RectTransform>(GlobalEvent.UI_NEW_POINT_UNLOCKED, this.OnNewPointUnlocked);

		this.mapItemButtonPrefab = Resources.Load("Prefabs/GUI/MapLevelButton") as GameObject;
		this.bridgeItemPrefab = Resources.Load("Prefabs/GUI/MapBridge") as GameObject;
		this.mapImageContainer = transform.FindChild ("MapContainer");

		this.scrollRectEnsureVisible = this.gameObject.GetComponent<ScrollRectEnsureVisible>();
		this.scrollRectEnsureVisible.clampValues = true;
	}

	void OnDestroy() 
	{
		GlobalEventManager.RemoveListener<string>(GlobalEvent.SOCIAL_USER_PROGRESS_RESULT, this.SocialUserJustLoaded);
		GlobalEventManager.RemoveListener<List<Package>>(GlobalEvent.AVAILABLE_PACKAGES, this.AssignPackages);
		GlobalEventManager.RemoveListener(GlobalEvent.GO_MAP, this.ZoomPlayerPlace);
		GlobalEventManager.RemoveListener(GlobalEvent.UI_MAP_VIEW_DIDAPPEAR, this.ZoomPlayerPlace);
		GlobalEventManager.RemoveListener<RectTransform>(GlobalEvent.UI_NEW_POINT_UNLOCKED, this.OnNewPointUnlocked);
	}

	public void AssignPackages(List<Package> packagesToAssign) 
	{
		MapView.packages = packagesToAssign;
		Package prevPackage = null;
		LevelEntity prevLevel = null;

        // Old markers and bridges are destroyed before rebuilding, so repeated package events do
        // not stack duplicates.
        for(int i = 0; i < this.levelPoints.Count; ++i)
        {
            GameObject.Destroy(this.levelPoints[i].gameObject);
        }

        for (int i = 0; i < this.bridgePoints.Count; ++i)
        {
            GameObject.Destroy(this.bridgePoints[i].gameObject);
        }

        this.levelPoints.Clear();
        this.bridgePoints.Clear();

		foreach (Package package in MapView.packages) 
		{
			List<LevelEntity> levels = package.Levels;

			foreach (LevelEntity level in levels)
			{
				GameObject itemObject = GameObject.Instantiate(this.mapItemButtonPrefab);
				MapPoint item = itemObject.GetComponent<MapPoint>();
				// The package is assigned before the level because the level setter refreshes the
				// marker using the package.
				item.PackageIn = package;
				item.LevelToPlay = level;

				itemObject.transform.SetParent(this.mapImageContainer, false);
				itemObject.transform.localScale = Vector3.one;
				itemObject.transform.localRotation = Quaternion.identity;

                this.Place(itemObject.transform, level.MapX, level.MapY);
                this.levelPoints.Add(item);

				// prevLevel carries over from the previous package, so the first level of a
				// package is compared with the last level of the one before.
				if (prevLevel != null)
				{
					// The first unfinished level after a finished one becomes the point to centre
					// on. For example, if levels 1 and 2 are finished and 3 is not, level 3 is
					// chosen; later matches or unlocked bridges overwrite it.
					if (prevLevel.IsLevelFinished() && !level.IsLevelFinished())
					{
						this.latestMapPoint = item.GetComponent<RectTransform>();
					}
				}

				prevLevel = level;
			}

			// bridge point
			GameObject bridgeItemObject = GameObject.Instantiate(this.bridgeItemPrefab);
			BridgePoint bridgeItem = bridgeItemObject.GetComponent<BridgePoint>();
			bridgeItem.Package = package;
			bridgeItem.previousPackage = prevPackage;

			bridgeItemObject.transform.SetParent(this.mapImageContainer, false);
			bridgeItemObject.transform.position = new Vector3(package.MapX, package.MapX, 0);
            // Place sets the final world position from the package's map coordinates inside the
            // container.
            this.Place(bridgeItemObject.transform, package.MapX, package.MapY);
			bridgeItemObject.transform.localScale = Vector3.one;
            // A bridge that reports itself unlocked replaces the chosen point, since it comes
            // after that package's levels.
            bool unlocked = bridgeItem.Unlock();

			if (unlocked)
			{
				this.latestMapPoint = bridgeItem.GetComponent<RectTransform>();
			}
            this.bridgePoints.Add(bridgeItem);


			prevPackage = package;
		}

		// Sent once the whole map has been rebuilt.
		GlobalEventManager.Broadcast(GlobalEvent.UI_HIDE_LOADING);
	}

	private void OnNewPointUnlocked(RectTransform pointTransform)
	{
		this.latestMapPoint = pointTransform;
	}

	private void ZoomPlayerPlace()
	{
		// Nothing scrolls until a point has been chosen.
		if (this.latestMapPoint != null)
		{
			this.scrollRectEnsureVisible.CenterOnItem(this.latestMapPoint);
		}
	}

    private void Place(Transform trans, float x, float y)
    {
        // Treats x and y as local coordinates of the parent and converts them to a world position.
        trans.position = trans.parent.TransformPoint(new Vector3(x, y));
    }

	private void SocialUserJustLoaded(string socialId)
	{
		SocialUser socialUser = SocialGlobalData.GetSocialUser(socialId);
		
		// The local player's own progress result is skipped; another user is added only to the
		// first marker whose level id matches their latest level.
		if (socialId != SocialGlobalData.Player.UserId)
		{
			foreach (MapPoint mapPointItem in this.levelPoints) {
				if (mapPointItem.LevelToPlay.Id == socialUser.LatestLevelId) {
					mapPointItem.AddNewUser(socialUser);
					return;
				}
			}
		}
	}
}
