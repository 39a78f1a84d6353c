/*
 * Every frame, stops Samuel from moving or drawing; the purchase button opens the Steam store
 * overlay with add-to-cart, but only once Steam is initialized.
 */
using UnityEngine;
using Steamworks;

public class InkedDemoEndUI : MonoBehaviour {
	const uint storeAppId = 0u; // placeholder for the store app id

	void Update () {
		Samuel.samuelController.CanControl (false);
		Samuel.samuelController.CanDraw (false);
	}

	public void OnPurchaseButtonClick(){
		if (SteamManager.Initialized) {
			SteamFriends.ActivateGameOverlayToStore (new AppId_t (storeAppId), EOverlayToStoreFlag.k_EOverlayToStoreFlag_AddToCartAndShow);
		}
	}
}
