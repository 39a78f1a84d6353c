/*
 * Carries the fall music across a scene change. PlayMusic detaches this object and the emitter,
 * keeps both alive with DontDestroyOnLoad, starts playback and subscribes to sceneLoaded. On the
 * next scene load, EndMusic waits 4.5 seconds, sets "Fall" to 1, waits 10 more, then stops the
 * emitter and destroys this object, and OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class ShortcutBridgeFallMusic : MonoBehaviour
{    
    public FMODUnity.StudioEventEmitter eventEmitter;
    
    bool musicStarted = false;

    public void PlayMusic() {
        musicStarted = true;
        
        // DontDestroyOnLoad only applies to root objects, so both objects must be unparented
        // first.
        gameObject.transform.parent = null;
        eventEmitter.gameObject.transform.parent = null;
        
        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(eventEmitter.gameObject);
        
        eventEmitter.Play();
        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    
    void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        if (musicStarted) {
            // Every loaded scene, including additive loads, starts another EndMusic while this
            // object lives.
            StartCoroutine(EndMusic());
        }
    }
    
    IEnumerator EndMusic() {
        yield return new WaitForSeconds(4.5f);
        eventEmitter.SetParameter("Fall", 1);
        yield return new WaitForSeconds(10.0f);
        
        eventEmitter.Stop();
        // Only this object is destroyed here; the emitter's object is stopped but remains.
        Destroy(gameObject);
    }
    
    void OnDestroy() {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
