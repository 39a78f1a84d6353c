/*
 * Reacts to the first collision with an object whose name starts with "domino". It plays a hit
 * sound with a small camera shake, and on the last piece it adds an explosion sound and a big
 * shake 1.5 seconds later. The kill areas are active from one to five seconds after the hit, and
 * isDone keeps all of this to a single trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class DominoHit : MonoBehaviour
{
  [FMODUnity.EventRef]
  public string soundClip = "event:/Inked/Act 1/Boulder/Boulder hit";
  [FMODUnity.EventRef]
  public string soundClipLast = "event:/Inked/Act 2/Desert/Explosion/Explosion";

  public bool isLast;
  public GameObject[] killAreas;
  private bool isDone = false;

  void Start()
  {
    foreach (GameObject killArea in killAreas)
      killArea.SetActive(false);
  }

  private void OnCollisionEnter(Collision collision)
  {
    // The length check guards Substring, which throws on names shorter than six characters.
    if (!isDone && collision.gameObject.name.Length >= 6 && collision.gameObject.name.Substring(0, 6).Equals("domino"))
    {
      isDone = true;
      StartCoroutine(PlaySound());
      StartCoroutine(EnableKillArea());
    }
  }

  IEnumerator PlaySound()
  {
    CameraFollow.cameraFollow.SmallShake(0);
    RuntimeManager.PlayOneShot(soundClip, transform.position);
    if (isLast)
    {
      yield return new WaitForSeconds(1.5f);
      CameraFollow.cameraFollow.BigShake(2f, 0.5f);
      RuntimeManager.PlayOneShot(soundClipLast, transform.position);
    }
  }
  IEnumerator EnableKillArea()
  {
    yield return new WaitForSeconds(1f);
    foreach (GameObject killArea in killAreas)
      killArea.SetActive(true);
    yield return new WaitForSeconds(4f);
    foreach (GameObject killArea in killAreas)
      killArea.SetActive(false);
  }
}
