/*
 * Places small friend cells on a map marker, keeping at most two of them. Each added user raises a
 * counter; the first cell sits at the origin, the second at a fixed offset, and later users are
 * counted but get no cell. Each cell gets a small random tilt.
 */
using UnityEngine;

public class MapUsersContainer : MonoBehaviour {

    public FriendMapCell cellPrefab;

    /// <summary>
    /// Counts every user added, including those beyond the two that get a cell; clearing children
    /// does not reset it.
    /// </summary>
    private int friendsCount;

	public void AddUser(SocialUser user, Transform parentTransform)
	{
        friendsCount++;
        if (friendsCount < 3)
        {
            FriendMapCell mapCell = GameObject.Instantiate(cellPrefab);
            // Parenting with worldPositionStays false keeps the prefab's local layout instead of
            // its world position.
            mapCell.transform.SetParent(transform, false);
            mapCell.transform.localScale = Vector3.one;
            mapCell.transform.localRotation = Quaternion.identity;

            mapCell.User = user;
            RectTransform trans = mapCell.GetRectTransform();
            if (friendsCount == 1)
            {
                // first
                trans.anchoredPosition3D = Vector3.zero;
            }
            else
            {
                // second
                trans.anchoredPosition3D = new Vector3(53, 6);
            }
            // Random.value lies in 0 to 1, so the tilt lies between -10 and 10 degrees; for
            // example 0.75 gives 5.
            trans.localRotation = Quaternion.Euler(0, 0, Random.value * 20 - 10);
        }
	}

    public void ClearAllChildren()
    {
        for (int i = 0; i < this.transform.childCount; ++i)
        {
            GameObject.Destroy(this.transform.GetChild(i).gameObject);
        }
    }
}
