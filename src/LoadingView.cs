/*
 * Hides the brush child and shows the loading text as soon as the view wakes.
 */
using UnityEngine;

public class LoadingView : MonoBehaviour
{
	private GameObject brush;
	private GameObject loadingText;

	private void Awake()
	{
		brush = transform.FindChild("Brush").gameObject;
		loadingText = transform.FindChild("LoadingText").gameObject;

		brush.SetActive(false);
		loadingText.SetActive(true);
	}
}
