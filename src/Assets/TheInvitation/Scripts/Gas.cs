/*
 * One pooled gas puff that drifts, fades in and out through the alpha of its material's
 * _TintColor, and hurts or kills Samuel while he is inside its trigger. A spawner calls Reset to
 * relaunch the puff with a lifetime and a velocity, and UpdateGas then moves it and starts the two
 * fades. A finished puff is dropped 1000 units down instead of being disabled, and blowing on it
 * ends it early.
 */
using UnityEngine;
using System.Collections;

public class Gas : MonoBehaviour, IBlowable
{
    public bool gasKill;
    private MeshRenderer mr;
    private Vector3 startScale;
    private bool isDone;

    private static float lastTimeHurt;

    // Use this for initialization
    void Start()
    {
        mr = GetComponent<MeshRenderer>();
        Color color = mr.material.GetColor("_TintColor");
        color.a = 0;
        mr.material.SetColor("_TintColor", color);
        startScale = transform.localScale;
    }

    /// <summary>
    /// The renderer is fetched here as well, so Reset also works if it runs before Start. Earlier
    /// coroutines are stopped so an old fade cannot hide the relaunched puff, and the new position
    /// is a random horizontal offset of up to 0.3 units from the parent, at the parent's height.
    /// </summary>
    public void Reset(float lifetime, Vector3 moveDirection)
    {
        Vector3 pos = transform.parent.position + Random.onUnitSphere * 0.3f;
        pos.y = transform.parent.position.y;
        transform.position = pos;
        transform.localScale = startScale;
        mr = GetComponent<MeshRenderer>();
        Color color = mr.material.GetColor("_TintColor");
        color.a = 0;
        mr.material.SetColor("_TintColor", color);
        isDone = false;
        StopAllCoroutines();
        StartCoroutine(UpdateGas(lifetime, moveDirection));
    }
    
    /// <summary>
    /// Fade-in and fade-out each take a tenth of the lifetime; with lifetime 5, the puff fades in
    /// over 0.5 s and starts fading out after 4.5 s.
    /// </summary>
    IEnumerator UpdateGas(float lifetime, Vector3 moveDirection)
    {
        StartCoroutine(FadeInOut(lifetime * 0.1f, 1));
        bool fadeOut = false;
        float i = 0;
        while (i < lifetime)
        {
            transform.position += moveDirection * Time.deltaTime;
            if (!fadeOut && i > 0.9f * lifetime)
            {
                fadeOut = true;
                StartCoroutine(FadeInOut(lifetime * 0.1f, 0));
            }
            i += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator FadeInOut(float duration, float endAlpha)
    {
        Color startColor = mr.material.GetColor("_TintColor");
        Color endColor = startColor;
        endColor.a = endAlpha;
        float i = 0;
        while (i < duration)
        {
            mr.material.SetColor("_TintColor", Color.Lerp(startColor, endColor, i / duration));
            i += Time.deltaTime;
            yield return null;
        }
        // Once a fade reaches zero alpha, the puff is moved 1000 units down, out of Samuel's
        // reach.
        if (endAlpha == 0)
        {
            transform.position += 1000 * Vector3.down;
        }
    }

    public void OnBlow(Vector3 blowerPos, int blowerRot)
    {
        StartCoroutine(OnBlowIE(blowerPos, blowerRot));
    }

    /// <summary>
    /// The push direction is a world axis chosen by blowerRot modulo 4, and any remainder other
    /// than 0, 1 or 2, including negative ones, pushes right. The speed falls from 4 to 0 over one
    /// second, moving the puff about 2 units.
    /// </summary>
    IEnumerator OnBlowIE(Vector3 blowerPos, int blowerRot)
    {
        Vector3 dir;
        if (blowerRot % 4 == 0)
            dir = Vector3.back;
        else if (blowerRot % 4 == 1)
            dir = Vector3.left;
        else if (blowerRot % 4 == 2)
            dir = Vector3.forward;
        else
            dir = Vector3.right;
        isDone = true;
        StartCoroutine(FadeInOut(1, 0));
        float i = 0;
        while (i < 1)
        {
            transform.position += 4 * dir * (1 - i) * Time.deltaTime;
            yield return null;
            i += Time.deltaTime;
        }
        transform.position += 1000 * Vector3.down;
    }

    /// <summary>
    /// Samuel is hurt or killed on every physics step he overlaps a live puff; any other collider
    /// touching it, or any contact after his death, marks the puff done and fades it out over one
    /// second.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (Samuel.isAlive && other.gameObject.Equals(Samuel.samuel))
        {
            if (!isDone)
            {
                if (gasKill)
                {
                    Samuel.SamDie(SamuelDeathType.Gasplant);
                }
                else
                {
                    Samuel.SamHurt(SamuelDeathType.Gasplant);
                }
            }            
        }
        else
        {
            isDone = true;
            StartCoroutine(FadeInOut(1, 0));
        }
    }
}
