/*
 * Shows a social picture on a button: LoadPicture hides the image and the placeholder text and
 * disables the button until the callback shows the picture or falls back to the empty state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialKeyCell : MonoBehaviour {

	public Button button;
	public Image socialImg;
	public Text emptyImgTxt;
    private int imgWidth; 
	
	void Awake(){
        // The width is read once in Awake and sent as the requested picture size.
        imgWidth = (int)socialImg.GetComponent<RectTransform>().rect.width;
	}

	public void LoadPicture(string socialId){
		button.interactable = false;
		this.socialImg.gameObject.SetActive(false);
		this.emptyImgTxt.gameObject.SetActive(false);

        GlobalEventManager.Broadcast<string, int, SocialManager.LoadPictureCallback> 
            (GlobalEvent.SOCIAL_LOAD_PICTURE, socialId, imgWidth, PictureLoaded);
	}
	
	public void ShowEmpty(){
		button.interactable = true;
		this.socialImg.gameObject.SetActive(false);
		this.emptyImgTxt.gameObject.SetActive(true);
	}
	
	private void PictureLoaded(Texture texture, string socialId){
        if (texture == null)
        {
			ShowEmpty();
			return;
		}


        this.socialImg.sprite = Sprite.Create((Texture2D)texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		this.socialImg.gameObject.SetActive(true);
		button.interactable = true;
    }
}
