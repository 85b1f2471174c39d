/*
 * Shows one friend's leaderboard entry: UpdateCell copies the ID, shaped name, score and rank of
 * FriendScore into the picture and labels, so FriendScore must be set first.
 */
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

public class FriendListCell : MonoBehaviour {

	public Text NameLabel;
	public Text ScoreLabel;
	public Text RankLabel;
	public SocialImageCell FriendImage;
	
	private void Awake(){
		// Keeps the cell alive across scene loads.
		DontDestroyOnLoad(this.gameObject);
	}
	
	public SocialFriendScore FriendScore{ get; set; }

	public void UpdateCell(){
		FriendImage.FbId = FriendScore.ID;

		NameLabel.text = ArabicFixer.Fix(FriendScore.Name, false, false);
		ScoreLabel.text = FriendScore.Score.ToString();
		RankLabel.text = FriendScore.Rank.ToString();
	}

	public RectTransform GetRectTransform(){
		return transform.GetComponent<RectTransform>();
	}
}
