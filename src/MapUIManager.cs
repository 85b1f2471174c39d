/*
 * Keeps the map's counter labels and the remove-ads button in step with global events. Awake finds
 * the gifts and wheel buttons and uses the first child of each as its label, starts the gifts
 * count at zero, then subscribes; OnDestroy removes the same four listeners. Two different events
 * write the gifts label, so whichever arrives last sets the number shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapUIManager : MonoBehaviour {


	private Text giftsButtonText;
	private Text wofText;
	private Transform adsButtonTransform;
	
	void Awake()
	{
		GameObject giftsButtonObject = this.transform.FindChild("GiftsButton").gameObject;
		GameObject wofButtonObject = this.transform.FindChild("WOFButton").gameObject;
		this.adsButtonTransform = this.transform.FindChild("RemoveAdsButton");

        // Each button must have its label Text as child index 0.
        this.giftsButtonText = giftsButtonObject.transform.GetChild(0).GetComponent<Text>();
		this.wofText = wofButtonObject.transform.GetChild(0).GetComponent<Text>();
		
		
		// Shows 0 until a gifts event arrives.
		this.OnGiftsCount(0);
		GlobalEventManager.AddListener<int>(GlobalEvent.GIFTS_COUNT, this.OnGiftsCount);
        GlobalEventManager.AddListener<int, DateTime?>(GlobalEvent.SPINS_UPDATED, this.SpinsUpdated);
		GlobalEventManager.AddListener<bool>(GlobalEvent.ADS_STATUS, this.CheckAdsStatus);
		GlobalEventManager.AddListener<List<SocialRequest>>(GlobalEvent.SOCIAL_GIFTS_AND_REQUESTS, this.GiftsUpdated);
	}

	void OnDestroy() 
	{
		GlobalEventManager.RemoveListener<int>(GlobalEvent.GIFTS_COUNT, this.OnGiftsCount);
        GlobalEventManager.RemoveListener<int, DateTime?>(GlobalEvent.SPINS_UPDATED, this.SpinsUpdated);
		GlobalEventManager.RemoveListener<bool>(GlobalEvent.ADS_STATUS, this.CheckAdsStatus);
		GlobalEventManager.RemoveListener<List<SocialRequest>>(GlobalEvent.SOCIAL_GIFTS_AND_REQUESTS, this.GiftsUpdated);
	}

	private void CheckAdsStatus(bool adsEnabled)
	{
		// The button is shown only while ads are enabled.
		this.adsButtonTransform.gameObject.SetActive(adsEnabled);
	}

	private void SpinsUpdated(int numberOfSpins, DateTime? time)
	{
		// Only the spin count is shown; the accompanying time is ignored.
		this.wofText.text = numberOfSpins.ToString();
	}

	private void OnGiftsCount(int count)
	{
		this.giftsButtonText.text = count.ToString();
	}

	private void UpdateWOFCount (string text)
	{
		wofText.text = text;
		
	}
	
	private void GiftsUpdated (List<SocialRequest> requests)
	{
		// Shows the number of pending social requests in the same label used by GIFTS_COUNT.
		OnGiftsCount (requests.Count);
	}
}
