/*
 * Tips a domino when it is blown: it frees the rigidbody constraints of every sibling under the
 * same parent, tilts itself 30 degrees over about one second, and briefly arms its kill areas. The
 * isDone flag lets the sequence run only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Domino : MonoBehaviour, IBlowable
{
  private bool isDone = false;
  public GameObject[] killAreas;


  void Start()
  {
    foreach (GameObject killArea in killAreas)
      killArea.SetActive(false);
  }

  /// <summary>
  /// Only the first call acts, and every child of the parent needs a Rigidbody for the constraint
  /// release to work.
  /// </summary>
  public void OnBlow(Vector3 blowerPos, int blowerRot)
  {
    if (!isDone)
    {
      isDone = true;
      Transform dominoesTran = gameObject.transform.parent;
      for (int i = 0; i < dominoesTran.childCount; i++)
        dominoesTran.GetChild(i).GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;

      StartCoroutine(StartFall());
      StartCoroutine(EnableKillArea());
    }
  }

  IEnumerator StartFall()
  {
    Vector3 startRot = new Vector3(0, 180, 0);
    Vector3 endRot = new Vector3(-30f, 180, 0);
    float i = 0;
    while (i < 1)
    {
      // i gains frame time on each step, so the tilt reaches -30 degrees on X after about one
      // second.
      i += Time.deltaTime;
      transform.localEulerAngles = Vector3.Lerp(startRot, endRot, i);
      yield return new WaitForFixedUpdate();
    }
    yield break;
  }

  IEnumerator EnableKillArea()
  {
    // The kill areas turn on one second after the blow and stay active for four seconds.
    yield return new WaitForSeconds(1f);
    foreach (GameObject killArea in killAreas)
      killArea.SetActive(true);
    yield return new WaitForSeconds(4f);
    foreach (GameObject killArea in killAreas)
      killArea.SetActive(false);
  }

  public bool IsDone()
  {
    return isDone;
  }
}
