/*
 * Shows a user's profile picture: setting FbId hides the image and broadcasts a load request sized
 * by the rect width, and the callback shows the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialImageCell : MonoBehaviour {
	
	private Image userImage;
	private RectTransform rectTransform;
	
	private string fbId;
    public string FbId{
		get{
			return fbId;
		}
		set{
			fbId = value;
			userImage.enabled = false;
			GlobalEventManager.Broadcast<string, int,  SocialManager.LoadPictureCallback> 
            (GlobalEvent.SOCIAL_LOAD_PICTURE,  fbId,  (int)rectTransform.rect.width, PictureLoaded);
		}
	}

	private void Awake ()
	{
		this.userImage = GetComponent<Image>();
		rectTransform = transform.GetComponent<RectTransform>();
    }

    private void PictureLoaded(Texture texture, string facebookId){
		// A failed load is ignored, and so is a picture for an ID the cell no longer shows because
		// FbId was set again before it arrived.
		if(texture != null && facebookId == fbId){
			userImage.enabled = true;
			userImage.sprite = Sprite.Create((Texture2D)texture, new Rect(0,0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}
	}
	
}
