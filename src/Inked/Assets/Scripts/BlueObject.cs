/*
 * Fades a drawn blue object in and out through the "_Level" float on the first child MeshRenderer
 * that receives shadows, and plays a pulsing hover effect on the same material. Start runs the
 * fade in. OnBecameInvisible, which DrawnObject also calls to delete the object, clears its tag,
 * sends a blue projectile, calls ChargePlus(0), dissolves it and destroys it half a second later.
 * isDissolving is shared by the three coroutines so a hover cannot start while a fade runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class BlueObject : MonoBehaviour
{

    /// <summary>
    /// Set when removal starts, or from outside through SetIsDestroying; once set,
    /// OnBecameInvisible does nothing.
    /// </summary>
    private bool isDestroying;
    private bool isHovering; //hoover effect
    /// <summary>
    /// True while a fade or hover coroutine is writing _Level.
    /// </summary>
    private bool isDissolving; //hoover effect

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Appear());
    }

    public void OnBecameInvisible()
    {
        // The tag is cleared just below, so an object whose tag is already Untagged is skipped and
        // the removal runs once.
        if (!isDestroying && gameObject.activeInHierarchy && gameObject.tag != "Untagged")
        {
            isDestroying = true;
            gameObject.tag = "Untagged";

            ObjectCreationProjectile.CreateProjectile(Colour.BlueColour, transform.position, false);//projectile
            ObjectsScript.objectsScript.ChargePlus(0);
            Disapear();
            // The 0.5 s delay matches the dissolve: DisappearIE raises _Level by 2 per second, so
            // it reaches 1 after about 0.5 s.
            Destroy(gameObject, 0.5f);
        }
    }

    public void Disapear() {
        // Stopping first keeps Appear or HoverEffectIE from writing _Level over the dissolve.
        StopAllCoroutines();
        StartCoroutine(DisappearIE());
    }

    private IEnumerator Appear()
    {
        isDissolving = true;
        MeshRenderer[] myMRs = GetComponentsInChildren<MeshRenderer>();
        MeshRenderer myMR = null;
        foreach (MeshRenderer mr in myMRs)
        {
            if (mr.receiveShadows)
            {
                myMR = mr;
                break;
            }
        }

        // _Level 1 is the dissolved state, so the object starts hidden and waits 0.2 s before
        // fading in.
        myMR.material.SetFloat("_Level", 1f);

        yield return new WaitForSeconds(0.2f);

        float i = 0;
        while (i < 1f)
        {
            myMR.material.SetFloat("_Level", 1f - i);
            yield return null;
            // A step of 2 per second makes the fade in last about 0.5 s; setting 0 after the loop
            // covers the last frame's overshoot.
            i += 2 * Time.deltaTime;
        }
        myMR.material.SetFloat("_Level", 0f);
        isDissolving = false;
    }

    private IEnumerator DisappearIE()
    {
        isDissolving = true;
        MeshRenderer[] myMRs = GetComponentsInChildren<MeshRenderer>();
        MeshRenderer myMR = null;
        foreach (MeshRenderer mr in myMRs)
        {
            if (mr.receiveShadows)
            {
                myMR = mr;
                break;
            }
        }

        float i = 0;
        while (i < 1f)
        {
            myMR.material.SetFloat("_Level", i);
            yield return null;
            i += 2 * Time.deltaTime;
        }

        isDissolving = false;
    }

    #region Hovering
    public void HoverEffect(bool newIsHovering)
    {
        // A request to start hovering during a fade returns without recording isHovering, so a
        // later true call can still start it.
        if (isDissolving && newIsHovering)
        {
            return;
        }

        if (newIsHovering == isHovering)
        {
            return;
        }

        isHovering = newIsHovering;

        // Only the change to hovering starts the coroutine; setting isHovering to false ends it,
        // because HoverEffectIE polls the flag.
        if (isHovering && !isDissolving)
        {
            StartCoroutine(HoverEffectIE());
        }

    }

    /// <summary>
    /// Ramps _Level from 0 to 0.4 in about 0.1 s, then swings between 0.4 and 0.3 at about one
    /// second each way while isHovering stays true. When it clears, the level eases from wherever
    /// it stopped back to 0 in about 0.2 s. Each loop checks isHovering before yielding, so ending
    /// the hover breaks out mid ramp.
    /// </summary>
    private IEnumerator HoverEffectIE()
    {
        isDissolving = true;
        MeshRenderer[] myMRs = GetComponentsInChildren<MeshRenderer>();
        MeshRenderer myMR = null;
        foreach (MeshRenderer mr in myMRs)
        {
            if (mr.receiveShadows)
            {
                myMR = mr;
                break;
            }
        }

        Material myMat = myMR.material;

        float startLevel = 0f;
        float middleLevel = 0.3f;
        float endLevel = 0.4f;

        float i = 0;
        while (i < 1f)
        {
            myMat.SetFloat("_Level", Mathf.Lerp(startLevel, endLevel, i));
            if (!isHovering)
            {
                break;
            }
            yield return null;
            i += 10 * Time.deltaTime;
        }

        while (isHovering)
        {
            i = 0;
            while (i < 1f)
            {
                myMat.SetFloat("_Level", Mathf.Lerp(endLevel, middleLevel, i));
                if (!isHovering)
                {
                    break;
                }
                yield return null;
                i += 1 * Time.deltaTime;
            }

            i = 0;
            while (i < 1f)
            {
                myMat.SetFloat("_Level", Mathf.Lerp(middleLevel, endLevel, i));
                if (!isHovering)
                {
                    break;
                }
                yield return null;
                i += 1 * Time.deltaTime;
            }
        }

        float currentLevel = myMat.GetFloat("_Level");
        i = 0;
        while (i < 1f)
        {
            myMat.SetFloat("_Level", Mathf.Lerp(currentLevel, startLevel, i));
            yield return null;
            i += 5 * Time.deltaTime;
        }

        isDissolving = false;
    }
    #endregion

    /// <summary>
    /// Marks the object as already being removed, so a later OnBecameInvisible call does nothing.
    /// </summary>
    public void SetIsDestroying() {
        isDestroying = true;
    }
}
