/*
 * Broadcasts TRANSFORM_CLICKED whenever the Button on this same GameObject is clicked.
 */
using UnityEngine;

using UnityEngine.UI;

public class SoundClickEvent : MonoBehaviour 
{
	private Button buttonCompoment;
	
	void Awake ()
	{
		buttonCompoment = gameObject.GetComponent<Button>();
		buttonCompoment.onClick.AddListener(
			() => 
			{
				GlobalEventManager.Broadcast(GlobalEvent.TRANSFORM_CLICKED); 
			}
		);
	}
}
