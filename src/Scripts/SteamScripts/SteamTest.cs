/*
 * Writes the current Steam user's persona name to the log at Start, but only when SteamManager
 * reports it is initialized.
 */
using Steamworks;
using UnityEngine;

public class SteamTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
		if (SteamManager.Initialized) {
			string name = SteamFriends.GetPersonaName();
			Debug.Log(name);
		}
	}
}
