/*
 * Runs a drawn wind object's lifetime. After one second it marks the action done, starts a
 * dissolve and an alpha fade on its renderers, and tells its FMOD emitter to end. After the
 * remaining time it sends a yellow projectile, calls ChargePlus(1) and destroys itself. The used
 * flag is set by other scripts; this class only stores and reports it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class DrawnRealWind : MonoBehaviour
{
    public float lifetime = 5f;

    private bool isActionDone; //set by the Action
    private bool isUsed; //set by the DrawnRealObject script on this

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(RealWindAction());
    }

    private IEnumerator RealWindAction() {
        yield return new WaitForSeconds(1f);

        isActionDone = true;

        // With lifetime 5, the fade runs 3 s and ends about 4 s after Start, while the object is
        // destroyed 1 + 1 + 4 = 6 s after Start.
        StartCoroutine(InkedUtils.Dissolve(gameObject, 1f, lifetime - 1f));
        StartCoroutine(FadeOut(gameObject, 0, lifetime - 1f - 1f));
        yield return new WaitForSeconds(1f);

        FMODUnity.StudioEventEmitter eventEmitter = GetComponent<StudioEventEmitter>();
        if (eventEmitter != null)
        {
            eventEmitter.SetParameter("End", 1f);
        }

        yield return new WaitForSeconds(lifetime - 1f);
        ObjectCreationProjectile.CreateProjectile(Colour.YellowColour, transform.position, false);//projectile
        ObjectsScript.objectsScript.ChargePlus(1);
        Destroy(gameObject);
    }

    /// <summary>
    /// Lerps the alpha of each material that has _Color but no _Level from 1 to finalLevel over
    /// duration seconds, then sets it exactly; materials with _Level are left to the dissolve. A
    /// zero duration makes the first step infinite, so the loop ends after one frame.
    /// </summary>
    public static IEnumerator FadeOut(GameObject dissolveObject, float finalLevel, float duration)
    {
        float startLevel = 1f;
        Renderer[] myMRs = dissolveObject.GetComponentsInChildren<Renderer>();

        float i = 0;
        while (i < 1f)
        {
            foreach (Renderer myRenderer in myMRs)
            {
                if (myRenderer == null) //destroyed by something else
                    continue;

                // renderer.materials returns per-renderer instances, so the alpha change does not
                // touch shared material assets.
                foreach (Material myMaterial in myRenderer.materials)
                {
                    if (!myMaterial.HasProperty("_Level") && myMaterial.HasProperty("_Color"))
                    {
                        Color c = myMaterial.color;
                        c.a = Mathf.Lerp(startLevel, finalLevel, i);
                        myMaterial.color = c;
                    }
                }
            }

            yield return null;
            i += Time.deltaTime / duration;
        }

        foreach (Renderer myRenderer in myMRs)
        {
            if (myRenderer == null) //destroyed by something else
                continue;


            foreach (Material myMaterial in myRenderer.materials)
            {
                if (!myMaterial.HasProperty("_Level") && myMaterial.HasProperty("_Color"))
                {
                    Color c = myMaterial.color;
                    c.a = finalLevel;
                    myMaterial.color = c;
                }
            }
        }
    }

    public bool IsActionDone()
    {
        return isActionDone;
    }

    public bool IsUsed()
    {
        return isUsed;
    }

    public void SetIsUsed()
    {
        isUsed = true;
    }
}
