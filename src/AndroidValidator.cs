/*
 * Sends a purchase receipt to VALIDATION_URL and acts on the JSON reply. A true "Valid" flag
 * passes the reply's "SKU" to SPurchaseManager. A false or missing flag shows an "Invalid
 * Purchase" dialog and broadcasts UI_HIDE_LOADING. The object survives scene loads, and each
 * ValidatePurchase call runs its own coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ANMiniJSON;

public class AndroidValidator : MonoBehaviour {
	public string VALIDATION_URL;
	void Awake() {
        DontDestroyOnLoad(gameObject);
	}

	public void ValidatePurchase(string reciept) {

        Debug.Log("Will validate " + reciept);
		StartCoroutine( StartValidation(reciept));		
	}
	
	private IEnumerator StartValidation(string reciept ) {
		
			Debug.Log("C: Will validate " + reciept);

		if(reciept == null || reciept.Length < 1) {
			throw new UnityException("GPValidator: Empty Reciept");
		}
		
        // The body is the string's raw UTF-16 code units, two bytes per char in the platform's
        // byte order, so "ab" becomes a 4-byte body.
        char[] charArr = reciept.ToCharArray();
        byte[] rawData = new byte[charArr.Length * 2];
        Buffer.BlockCopy(charArr, 0, rawData, 0, rawData.Length);

        Debug.Log("Sending GP validation request to " + VALIDATION_URL);
        WWW request = new WWW(VALIDATION_URL, rawData);
       
        yield return request;
		
		// A transport error shows a dialog with the error text and ends the coroutine before the
		// reply is parsed.
		if(request.error != null && request.error.Length > 0) {
            Debug.Log("Validation Error:" + request.error);
            AndroidMessage.Create("Purchase Validation Error", request.error);
			yield break;
		}
		
		Debug.Log(request.text);
        
        Dictionary<string, object> responce = Json.Deserialize(request.text) as Dictionary<string, object>;
        object valid = null;

        object transactionId = null;
        object SKU = null;
        responce.TryGetValue("transactionId", out transactionId);
        responce.TryGetValue("SKU", out SKU);

        if (responce.TryGetValue("Valid", out valid))
        {
			if((bool)valid){
				SPurchaseManager.Instance.AndroidPurchaseValidated((string)SKU);
			} else {
				AndroidMessage.Create("Error", "Invalid Purchase");
                GlobalEventManager.Broadcast(GlobalEvent.UI_HIDE_LOADING);
			}
        }else
        {
            AndroidMessage.Create("Error", "Invalid Purchase");
            GlobalEventManager.Broadcast(GlobalEvent.UI_HIDE_LOADING);
        }
	}
}
