/*
 * Shows one incoming gift or request with a check mark for selection. UpdateCell rebuilds the
 * label from Request and clears the mark; ToggleButton also asks CellsHolder to recount the
 * selection, so CellsHolder must be set, while ToggleOn and ToggleOff change only the mark.
 */
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;


public class GiftRequestCell : MonoBehaviour {

    public Color giftColor, requestColor;
	public Text CellLabel;
	public Image CellBg;
	public SocialImageCell FriendImage;
	public Image CheckMark;
    public Button button;
	
	private bool isOn;

	private void Awake(){
		DontDestroyOnLoad(this.gameObject);
	}
	
    public SocialRequest Request{ get; set; }

	public GiftsRequestsList CellsHolder{ get; set; }


	public void ToggleButton()
    {
		isOn = !isOn;
		CheckMark.enabled = isOn;
		CellsHolder.CheckAllSelectedWithEvent();
	}

	public void ToggleOff(){
		isOn = false;
		CheckMark.enabled = isOn;
	}
	public void ToggleOn(){
		isOn = true;
		CheckMark.enabled = isOn;
	}

	public bool isSelected(){
		return isOn;
	}

	public void UpdateCell(){
		isOn = false;
        FriendImage.FbId = Request.FromUserID;
        CheckMark.enabled = isOn;

		// Used as the name when the sender is not among the known social users.
		string fixedString = "Someone";

        SocialUser user = SocialGlobalData.GetSocialUser(Request.FromUserID);
        if (user != null)
        {
            fixedString = ArabicFixer.Fix(SocialGlobalData.GetSocialUser(Request.FromUserID).FirstName, false, false);
        }

		// Any ActionType other than "send" is shown as a request with requestColor.
		if(Request.ActionType.Equals("send")){
			CellBg.color = giftColor;
			fixedString += " sent you a";
		}else{
			CellBg.color = requestColor;
			fixedString += " requested a";
		}

		// An ObjectID matching none of the three known IDs leaves the sentence without an item
		// word.
		if(Request.ObjectID.Equals(GameProperties.LIFE_ID)){
			fixedString += " chalk";
		}else if(Request.ObjectID.Equals(GameProperties.KEY_ID)){
			fixedString += " ticket";
		}else if(Request.ObjectID.Equals(GameProperties.SPIN_ID)){
			fixedString += " spin";
		}

		this.CellLabel.text = fixedString;
        
    }

    /// <summary>
    /// Matches on ObjectID only, so two different requests for the same item both match.
    /// </summary>
    public bool ContainsRequest(SocialRequest request)
    {
        if (Request.ObjectID == request.ObjectID)
        {
            return true;
        }
        return false;
    }
}
