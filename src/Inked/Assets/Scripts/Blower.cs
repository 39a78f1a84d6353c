using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The drawn green blower (and the turbine, its upgrade). It keeps the quarter turn it was drawn with,
/// appears, hovers and dissolves like the blue objects, gives its green charge back when it goes off screen,
/// and blows the IBlowable objects in front of it: once when it has appeared, again and again while it is a turbine.
/// </summary>
public class Blower : MonoBehaviour
{
    //Quarter turns, 0..3: 0 blows toward Vector3.back, 1 left, 2 forward, 3 right (as the IBlowables read it)
    public int blowerRotation;

    private bool isDestroying;
    private bool isHovering; //hoover effect
    private bool isDissolving; //hoover effect

    private const float blowDelay = 0.75f; //the drawing appears first
    private const float blowDistance = 4f; //the blowables push themselves while closer than 4 to the blower
    private const float turbineBlowInterval = 0.5f; //one blow pushes for half a second

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Appear());
        StartCoroutine(Blow());
    }

    public void setBlowerRotation(int newBlowerRotation)
    {
        blowerRotation = ((newBlowerRotation % 4) + 4) % 4;
    }

    public void OnBecameInvisible()
    {
        if (!isDestroying && gameObject.activeInHierarchy && gameObject.tag != "Untagged")
        {
            isDestroying = true;
            gameObject.tag = "Untagged";

            ObjectCreationProjectile.CreateProjectile(Colour.YellowColour, transform.position, false);//projectile
            ObjectsScript.objectsScript.ChargePlus(1);
            Disapear();
            Destroy(gameObject, 0.5f);
        }
    }

    public void Disapear() {
        StopAllCoroutines();
        StartCoroutine(DisappearIE());
    }

    #region Blowing
    private IEnumerator Blow()
    {
        yield return new WaitForSeconds(blowDelay);

        AudioSource audioSource = GetComponent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.Play();
        }

        BlowObjectsInFront();
        while (!isDestroying && ObjectsScript.objectsScript.IsBlowerTurbine())
        {
            yield return new WaitForSeconds(turbineBlowInterval);
            BlowObjectsInFront();
        }
    }

    private void BlowObjectsInFront()
    {
        Vector3 blowDirection = Quaternion.Euler(0, 90 * blowerRotation, 0) * Vector3.back;

        //A one unit wide lane, blowDistance long, starting at the blower
        Vector3 halfExtents = new Vector3(0.45f, 0.45f, 0.45f);
        if (blowerRotation % 2 == 0)
        {
            halfExtents.z = 0.5f * blowDistance;
        }
        else
        {
            halfExtents.x = 0.5f * blowDistance;
        }

        List<IBlowable> blownObjects = new List<IBlowable>();
        List<FloatingObject> blownFloatingObjects = new List<FloatingObject>();
        Collider[] colliders = Physics.OverlapBox(transform.position + 0.5f * blowDistance * blowDirection, halfExtents);
        foreach (Collider col in colliders)
        {
            //Objects floating in water drift with the blowing
            FloatingObject floatingObject = col.GetComponentInParent<FloatingObject>();
            if (floatingObject != null && floatingObject.IsInWater() && !blownFloatingObjects.Contains(floatingObject))
            {
                blownFloatingObjects.Add(floatingObject);
                floatingObject.BlowerBlow(blowDirection);
            }

            IBlowable blowable = col.GetComponentInParent<IBlowable>();
            if (blowable == null || blownObjects.Contains(blowable))
            {
                continue;
            }
            blownObjects.Add(blowable);
            blowable.OnBlow(transform.position, blowerRotation);
        }
    }
    #endregion

    //The material of the drawing's line (the renderer that receives shadows), whose _Level dissolves it
    private Material DissolveMaterial()
    {
        foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>())
        {
            if (mr.receiveShadows)
            {
                return mr.material;
            }
        }
        return null;
    }

    private IEnumerator Appear()
    {
        isDissolving = true;
        Material myMat = DissolveMaterial();
        if (myMat == null)
        {
            isDissolving = false;
            yield break;
        }

        myMat.SetFloat("_Level", 1f);

        yield return new WaitForSeconds(0.2f);

        float i = 0;
        while (i < 1f)
        {
            myMat.SetFloat("_Level", 1f - i);
            yield return null;
            i += 2 * Time.deltaTime;
        }
        myMat.SetFloat("_Level", 0f);
        isDissolving = false;
    }

    private IEnumerator DisappearIE()
    {
        isDissolving = true;
        Material myMat = DissolveMaterial();
        if (myMat == null)
        {
            yield break;
        }

        float i = 0;
        while (i < 1f)
        {
            myMat.SetFloat("_Level", i);
            yield return null;
            i += 2 * Time.deltaTime;
        }

        isDissolving = false;
    }

    #region Hovering
    public void HoverEffect(bool newIsHovering)
    {
        if (isDissolving && newIsHovering)
        {
            return;
        }

        if (newIsHovering == isHovering)
        {
            return;
        }

        isHovering = newIsHovering;

        if (isHovering && !isDissolving)
        {
            StartCoroutine(HoverEffectIE());
        }

    }

    private IEnumerator HoverEffectIE()
    {
        isDissolving = true;
        Material myMat = DissolveMaterial();
        if (myMat == null)
        {
            isDissolving = false;
            yield break;
        }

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

    public void SetIsDestroying() {
        isDestroying = true;
    }
}
