/*
 * At startup, asks Steam whether the game must be relaunched through the client, and quits if so
 * or if the Steam native library cannot be loaded. Otherwise it plays two logo movies one after
 * the other on RawImages. It then loads the Loading scene only if SteamManager reports it is
 * initialized, and quits if not.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Steamworks;

public class SplashScreen : MonoBehaviour {

    public RawImage logoRevealInked;
    public RawImage logoRevealSOLVITIX;

	private static uint appid = 0u;

    void Start() {
		try {
			if (SteamAPI.RestartAppIfNecessary((AppId_t)appid)) {
				Application.Quit();
				return;
			}
		} catch (System.DllNotFoundException e) {
			// Without the native library there is no Steam check, so the game logs the error and
			// quits instead of continuing.
			Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);
			Application.Quit();
			return;
		}

		StartCoroutine(PlayLogoReveal());
	}

	private IEnumerator PlayLogoReveal () {
		yield return new WaitForSeconds(0.1f);
        logoRevealInked.enabled = true;
        ((MovieTexture)logoRevealInked.texture).Play();
        // Only the first movie's audio track goes through the AudioSource; the second plays
        // without sound here.
        this.GetComponent<AudioSource>().clip = ((MovieTexture)logoRevealInked.texture).audioClip;
        this.GetComponent<AudioSource>().Play();
        float logoRevealDuration = ((MovieTexture)logoRevealInked.texture).duration;
        // Waits the movie's own duration in scaled seconds before stopping it and hiding the
        // image.
        yield return new WaitForSeconds(logoRevealDuration);
        ((MovieTexture)logoRevealInked.texture).Stop();
        this.GetComponent<AudioSource>().Stop();
        logoRevealInked.enabled = false;
        yield return new WaitForSeconds(0.1f);
        logoRevealSOLVITIX.enabled = true;
        ((MovieTexture)logoRevealSOLVITIX.texture).Play();
        logoRevealDuration = ((MovieTexture)logoRevealSOLVITIX.texture).duration;
        yield return new WaitForSeconds(logoRevealDuration);
        ((MovieTexture)logoRevealSOLVITIX.texture).Stop();
        logoRevealSOLVITIX.enabled = false;

		if (!SteamManager.Initialized) {
			Application.Quit();
			yield break;
		}

		SceneManager.LoadScene("Loading");
	}
}
