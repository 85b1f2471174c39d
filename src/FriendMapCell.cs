/*
 * Shows a friend on the map; setting User is the only way to fill the cell, passing the user ID to
 * the picture and the shaped first name to the label.
 */
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

public class FriendMapCell : MonoBehaviour {
	
	public Text NameLabel;
	public SocialImageCell FriendImage;
	
	public SocialUser User{
		set{
			FriendImage.FbId = value.UserId;
			NameLabel.text = ArabicFixer.Fix(value.FirstName, false, false);
		}
	}
	
	public RectTransform GetRectTransform(){
		return transform.GetComponent<RectTransform>();
	}
}
