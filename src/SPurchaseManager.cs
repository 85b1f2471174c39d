/*
 * A single shared manager starts store purchases by id and turns their outcome into global events.
 * Init finds or makes the validator and must run before any purchase is paid, because Paid calls
 * it. A paid receipt shows the loading screen and goes to validation. AndroidPurchaseValidated
 * then hides the loading screen and broadcasts the event that matches the returned id.
 */
using UnityEngine;
using Billing;

/// <summary>
/// In-app purchases through the store. A paid purchase is checked by AndroidValidator, whose
/// answer comes back to AndroidPurchaseValidated, which hands out the item.
/// </summary>
public class SPurchaseManager
{
	public const string LIVES_ID = "livespack";
	public const string SPINS_ID = "spinspack";
	public const string KEYS_ID = "keyspack";
	public const string REMOVE_ADS_ID = "removeads";

	private static readonly SPurchaseManager instance = new SPurchaseManager();
	private AndroidValidator validator;

	private SPurchaseManager()
	{
	}

	public static SPurchaseManager Instance
	{
		get
		{
			return instance;
		}
	}

	public void Init()
	{
		GameObject validatorObject = GameObject.Find("AndroidValidator");
		// Reuses a scene object named AndroidValidator if one exists, so repeated Init calls don't
		// create a second one.
		validator = validatorObject != null ? validatorObject.GetComponent<AndroidValidator>() : new GameObject("AndroidValidator").AddComponent<AndroidValidator>();
	}

	public void BuyItem(string id)
	{
		Store.Purchase(id, Paid, Unpaid);
	}

	public void BuyLives()
	{
		BuyItem(LIVES_ID);
	}

	public void BuySpins()
	{
		BuyItem(SPINS_ID);
	}

	public void BuyKeys()
	{
		BuyItem(KEYS_ID);
	}

	public void RemoveAds()
	{
		BuyItem(REMOVE_ADS_ID);
	}

	public void RestorePurchases()
	{
		// A restored purchase broadcasts REMOVEADS_PURCHASED with false, while a newly validated
		// purchase sends true.
		Store.Restore(REMOVE_ADS_ID, receipt => GlobalEventManager.Broadcast<bool>(GlobalEvent.REMOVEADS_PURCHASED, false), Unpaid);
	}

	private void Paid(string receipt)
	{
		GlobalEventManager.Broadcast(GlobalEvent.UI_SHOW_LOADING);
		validator.ValidatePurchase(receipt);
	}

	private void Unpaid(string id)
	{
		Debug.Log("Purchase not paid: " + id);
	}

	public void AndroidPurchaseValidated(string sku)
	{
		GlobalEventManager.Broadcast(GlobalEvent.UI_HIDE_LOADING);
		// An id that matches none of the four constants is passed on with ITEM_PURCHASED.
		if (sku == LIVES_ID)
			GlobalEventManager.Broadcast(GlobalEvent.LIVES_PURCHASED);
		else if (sku == SPINS_ID)
			GlobalEventManager.Broadcast(GlobalEvent.SPINS_PURCHASED);
		else if (sku == KEYS_ID)
			GlobalEventManager.Broadcast(GlobalEvent.KEYS_PURCHASED);
		else if (sku == REMOVE_ADS_ID)
			GlobalEventManager.Broadcast<bool>(GlobalEvent.REMOVEADS_PURCHASED, true);
		else
			GlobalEventManager.Broadcast<string>(GlobalEvent.ITEM_PURCHASED, sku);
	}
}
