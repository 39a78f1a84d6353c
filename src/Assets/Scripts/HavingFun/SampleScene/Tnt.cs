/*
 * An explosive that polls for fire near itself. When it finds a FireBurning or Fire component in
 * its burn box, it explodes once: it dissolves the intact model, shows the explosion object, plays
 * a sound and pushes nearby rigidbodies away for about a second. A static lastBlowTime shared by
 * every Tnt holds off all checks for one second after any explosion, which spaces out chain
 * reactions. The IBurnable fire methods are empty here; only CanDrawFireInsideObject and
 * IsExploded report state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tnt : MonoBehaviour, IBurnable {

    public bool canDrawFireInsideObject;

    public Vector3 burnAreaDimensions = Vector3.one;
    public Vector3 burnAreaPosition;

    public GameObject explosionOn;
    public GameObject explosionOff;
    
    [FMODUnity.EventRef]
    public string soundClipExplosion = "event:/Inked/Act 2/Desert/Explosion/Explosion";

    private bool isDone;

    private void OnEnable() {
        StopCoroutine(CheckForFires());
        StartCoroutine(CheckForFires());
    }

    /// <summary>
    /// Time of the most recent explosion of any Tnt.
    /// </summary>
    public static float lastBlowTime;

    public IEnumerator CheckForFires() {
        yield return new WaitForSeconds(0.1f);
        while (true) {
            // Within one second of any explosion, checks are skipped each frame, so a neighbour
            // caught in the blast explodes no sooner than a second later.
            if (Time.time - lastBlowTime < 1) {
                yield return null;
                continue;
            }
            // burnAreaPosition is added unrotated, while the box uses the object's rotation.
            // Halving gives half extents; the default Vector3.one becomes 0.5.
            Collider[] colliders = Physics.OverlapBox(transform.position + burnAreaPosition, burnAreaDimensions / 2f, transform.rotation);
            foreach (Collider col in colliders) {
                if (col.gameObject.GetComponent<FireBurning>() != null ||
                    col.gameObject.GetComponent<Fire>() != null) {
                    StartCoroutine(BurnDown());
                    isDone = true;
                    lastBlowTime = Time.time;
                    // Ends this polling run, so one enable explodes the Tnt at most once.
                    yield break;
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    public IEnumerator StartFire(int index) {
        yield return null;
    }

    public IEnumerator ExtinguishFire(int index) {
        yield return null;
    }

    public IEnumerator BurnDown() {
        if (explosionOff != null) {
            StartCoroutine(InkedUtils.Dissolve(explosionOff, 1, 0.5f));
        } else {
            StartCoroutine(InkedUtils.Dissolve(gameObject, 1, 0.5f));
        }
        if (explosionOn != null) {
            explosionOn.SetActive(true);
            // Activated, set straight to dissolve value 1, then animated to 0 over 0.5 seconds.
            InkedUtils.DissolveImmediate(explosionOn, 1);
            StartCoroutine(InkedUtils.Dissolve(explosionOn, 0, .5f));
        }

        // Bodies within 3 units are gathered once and deduplicated, so a body with several
        // colliders is pushed only once per step.
        Collider[] colliders = Physics.OverlapSphere(transform.position, 3);
        HashSet<Rigidbody> rigidbodys = new HashSet<Rigidbody>();
        for (int i = 0; i < colliders.Length; i++) {
            if (colliders[i].attachedRigidbody != null && !rigidbodys.Contains(colliders[i].attachedRigidbody)) {
                rigidbodys.Add(colliders[i].attachedRigidbody);
            }
        }

        yield return null;

        FMODUnity.RuntimeManager.PlayOneShot(soundClipExplosion, transform.position);

        // Pushes once per physics step for about one second.
        for (float i = 0; i < 1f; i += Time.fixedDeltaTime) {
            foreach (Rigidbody r in rigidbodys) {
                if (r != null) {
                    float distance = Vector3.Distance(r.transform.position, transform.position);
                    Vector3 direction = (r.transform.position - transform.position).normalized;
                    // The force falls off linearly with distance: 500 × (5 − distance). A body 1
                    // unit away gets 2000 and one 3 units away gets 1000, along the line from the
                    // Tnt.
                    r.AddForceAtPosition(500 * direction * (5 - distance), transform.position, ForceMode.Force);
                }
            }
            yield return new WaitForFixedUpdate();
        }

        // With an explosion object, the Tnt stays active and only the intact model's collider is
        // turned off. Without one, the whole object is deactivated.
        if (explosionOn != null) {
            if (explosionOff != null) {
                explosionOff.GetComponent<Collider>().enabled = false;
            } else {
                GetComponent<Collider>().enabled = false;
            }
        } else {
            gameObject.SetActive(false);
        }

        // If the object was deactivated above, this coroutine stops and never gets here.
        if (explosionOff != null) {
            yield return new WaitForSeconds(.5f);
            explosionOff.SetActive(false);
        }
    }

    public void ExtinguishAllFires() { }
    public int FindNearestFirePosition(Vector3 pos) { return 0; }
    public bool CanDrawFireInsideObject() { return canDrawFireInsideObject; }
    public bool IsExploded() { return isDone; }
}
