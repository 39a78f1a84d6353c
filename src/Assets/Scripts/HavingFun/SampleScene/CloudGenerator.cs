/*
 * Spawns cloud prefabs on a timer while switched on and keeps the live clouds in a set, so it can
 * freeze, thaw or dissolve them all together. Each switch toggles isOn. Turning it off also clears
 * the frozen state and dissolves every tracked cloud after one second. Clouds call back into
 * SetIsFrozen and RemoveCloud, so the set and isFrozen are shared with FrostlandCloud.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloudGenerator : Switchable {

	public bool isOn;
	public float cloudSpawnSpeed = 3;
	public GameObject cloudPrefab;
	public Vector3 cloudDirection;
	public Vector3 cloudStartPosition;
    [FMODUnity.EventRef]
    public string soundClip = "event:/Inked/Act 2/Frostland/Machinery/Cloud Generator";
    HashSet<FrostlandCloud> cloudsSet = new HashSet<FrostlandCloud>();
	bool isFrozen;

	// Use this for initialization
	void  Start () {
		StartCoroutine(CreateClouds());
	}
	
	// Update is called once per frame
	void Update () {
	}

	public override void OnSwitch(Switch newSwitch) {
		if(isOn == false) {
			isOn = true;
		} else {
			isOn = false;
			isFrozen = false;
			RemoveAllClouds (1f);
		}
	}

	IEnumerator CreateClouds () {
		while(true) {
			// Spawning pauses while the clouds are frozen, unless the set is empty, so a frozen
			// generator with no clouds left still makes one.
			if ((isOn && !isFrozen) || (isOn && cloudsSet.Count==0)) {
				CreateCloud ();
				yield return new WaitForSeconds (cloudSpawnSpeed);
			} else {
				// While idle it polls once a second, so switching on takes effect within about a
				// second.
				yield return new WaitForSeconds (1f);
			}
		}
	}

	void CreateCloud () {
        FMODUnity.RuntimeManager.PlayOneShot(soundClip, transform.position);
		GameObject newCloud = (GameObject)Instantiate (cloudPrefab, transform.position + cloudStartPosition, Quaternion.identity);
		newCloud.transform.SetParent(transform);
		// The cloud starts at zero scale, and FrostlandCloud grows it to full size over its first
		// second.
		newCloud.transform.localScale = Vector3.zero;
		newCloud.GetComponent<FrostlandCloud> ().SetDirection(cloudDirection);
		newCloud.GetComponent<FrostlandCloud> ().SetGenerator(this);
		cloudsSet.Add(newCloud.GetComponent<FrostlandCloud>());
	}

	public void SetIsFrozen (bool newIsFrozen) {
		isFrozen = newIsFrozen;
		if (isFrozen) {
			foreach (FrostlandCloud fc in cloudsSet) {
				fc.FreezeCloud ();
			}
		} else {
			foreach (FrostlandCloud fc in cloudsSet) {
				fc.UnFreezeCloud ();
			}
		}
	}
		
	public void RemoveCloud (FrostlandCloud fc) {
		cloudsSet.Remove(fc);
	}

	public void RemoveAllClouds (float delayTime) {
		foreach (FrostlandCloud fc in cloudsSet) {
			fc.DissolveCloud (delayTime);
		}
		// The set is cleared at once, so dissolving clouds are no longer touched by SetIsFrozen,
		// and their later RemoveCloud calls do nothing.
		cloudsSet.Clear ();
	}

}
