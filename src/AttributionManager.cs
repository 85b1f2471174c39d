/*
 * Reports app launch and in-app purchases to AppsFlyer. Awake configures the SDK, tracks the
 * launch and subscribes one handler per purchase event. Every handler sends an af_purchase rich
 * event built from one shared property dictionary. OnDestroy unsubscribes the same five handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;

public class AttributionManager : MonoBehaviour {

	private Dictionary<string, string> purcahseProps;

	void Awake() {
		AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID (GameProperties.PACKAGE);
		AppsFlyer.trackAppLaunch();

		GlobalEventManager.AddListener<bool> (GlobalEvent.REMOVEADS_PURCHASED, logPurchaseRAds);
		GlobalEventManager.AddListener (GlobalEvent.KEYS_PURCHASED, logPurchaseKeys);
		GlobalEventManager.AddListener (GlobalEvent.LIVES_PURCHASED, logPurchaseLives);
		GlobalEventManager.AddListener (GlobalEvent.SPINS_PURCHASED, logPurchaseSpins);
		GlobalEventManager.AddListener<string> (GlobalEvent.ITEM_PURCHASED, logPurchase);

		// All handlers share this dictionary. Revenue, quantity and validated stay fixed for every
		// purchase, and each handler overwrites only af_content_id before sending, so the id from
		// the previous purchase is always replaced.
		purcahseProps = new Dictionary<string, string> ();
		purcahseProps ["af_revenue"] = "1";
		purcahseProps ["af_quantity"] = "1";
		purcahseProps ["af_validated"] = "TRUE";
	}

	void OnDestroy (){
		GlobalEventManager.RemoveListener<bool> (GlobalEvent.REMOVEADS_PURCHASED, logPurchaseRAds);
		GlobalEventManager.RemoveListener (GlobalEvent.KEYS_PURCHASED, logPurchaseKeys);
		GlobalEventManager.RemoveListener (GlobalEvent.LIVES_PURCHASED, logPurchaseLives);
		GlobalEventManager.RemoveListener (GlobalEvent.SPINS_PURCHASED, logPurchaseSpins);
		GlobalEventManager.RemoveListener<string> (GlobalEvent.ITEM_PURCHASED, logPurchase);
	}

	public void logPurchaseRAds(bool isNew) {
		// Only a new ads-removal purchase is tracked; a false flag sends nothing.
		if (isNew) {
			purcahseProps ["af_content_id"] = "removeads";
			AppsFlyer.trackRichEvent("af_purchase", purcahseProps);
		}
	}

	public void logPurchaseKeys() {
		purcahseProps ["af_content_id"] = "keyspack";
		AppsFlyer.trackRichEvent("af_purchase", purcahseProps);
	}

	public void logPurchaseLives() {
		purcahseProps ["af_content_id"] = "livespack";
		AppsFlyer.trackRichEvent("af_purchase", purcahseProps);
	}

	public void logPurchaseSpins() {
		purcahseProps ["af_content_id"] = "spinspack";
		AppsFlyer.trackRichEvent("af_purchase", purcahseProps);
	}

	public void logPurchase(string itemId) {
		// The caller's item id is sent unchanged as the content id.
		purcahseProps ["af_content_id"] = itemId;
		AppsFlyer.trackRichEvent("af_purchase", purcahseProps);
	}
}
