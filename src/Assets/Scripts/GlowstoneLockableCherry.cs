/*
 * Fades a cherry object in or out when its single GlowstoneLock locks or unlocks; the glowstone
 * type passed in is ignored. If isOn is false, Start sets alpha 0 on every renderer not tagged
 * UndergroundMask. It then zeroes the child UndergroundLight at once, turns all colliders into
 * triggers and registers with the lock. ToggleLight waits a second, makes the colliders solid,
 * sets the light range to 6 or 0, and fades alpha toward 1 or 0 over about a second. After a fade
 * out it turns the colliders back into triggers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlowstoneLockableCherry : MonoBehaviour, IGlowstoneLockable
{
    public bool isOn;
    public GlowstoneLock glowstoneLock;

    private Renderer[] cherryRenderers;
    private Collider[] cherryCollider;

    // Start is called before the first frame update
    void Start()
    {
        cherryRenderers = GetComponentsInChildren<Renderer>();
        cherryCollider = GetComponentsInChildren<Collider>();

        if (!isOn)
        {
            for (int i = 0; i < cherryRenderers.Length; i++)
            {
                // Renderers tagged UndergroundMask keep their colour in every fade.
                if (cherryRenderers[i].tag == "UndergroundMask")
                {
                    continue;
                }

                // Accessing .material gives each renderer its own material instance, so the alpha
                // change does not touch other objects sharing the material.
                Color c = cherryRenderers[i].material.color;
                c.a = 0;
                cherryRenderers[i].material.color = c;
            }
        }

        GetComponentInChildren<UndergroundLight>().lightRange = 0;
        // Applies range 0 immediately instead of letting UndergroundLight's Update ease it down.
        GetComponentInChildren<UndergroundLight>().ChangeLightImmediate();

        foreach (Collider c in cherryCollider)
        {
            c.isTrigger = true;
        }

        glowstoneLock.RegisterLockable(this);
    }

    public void OnLock(SnapOnGlowstone.GlowstoneType type)
    {
        StartCoroutine(ToggleLight(true));
    }

    public void OnUnlock(SnapOnGlowstone.GlowstoneType type)
    {
        StartCoroutine(ToggleLight(false));
    }

    IEnumerator ToggleLight(bool turnOn)
    {
        yield return new WaitForSeconds(1.0f);

        // The colliders are solid during both fades and become triggers again only after a fade
        // out.
        foreach (Collider c in cherryCollider)
        {
            c.isTrigger = false;
        }


        if (turnOn)
        {
            GetComponentInChildren<UndergroundLight>().lightRange = 6;
        }
        else
        {
            GetComponentInChildren<UndergroundLight>().lightRange = 0;
        }

        // Start colours are read now, so the fade begins from whatever alpha the renderers
        // currently have.
        Color[] startColors = new Color[cherryRenderers.Length];
        Color[] endColors = new Color[cherryRenderers.Length];

        for (int i = 0; i < cherryRenderers.Length; i++)
        {
            startColors[i] = cherryRenderers[i].material.color;
            endColors[i] = startColors[i];
            endColors[i].a = 0;
            if (turnOn)
            {
                endColors[i].a = 1;
            }
        }

        // i grows by deltaTime after each frame, so the fade takes about one second at any frame
        // rate. It stops short of 1, which is why the next loop sets the exact end colour.
        for (float i = 0; i < 1; )
        {
            for (int j = 0; j < cherryRenderers.Length; j++)
            {
                if (cherryRenderers[j].tag == "UndergroundMask")
                {
                    continue;
                }

                cherryRenderers[j].material.color = Color.Lerp(startColors[j], endColors[j], i);
            }
            yield return null;

            i += Time.deltaTime;
        }

        for (int i = 0; i < cherryRenderers.Length; i++)
        {
            if (cherryRenderers[i].tag == "UndergroundMask")
            {
                continue;
            }
            cherryRenderers[i].material.color = endColors[i];
        }

        if (!turnOn)
        {
            foreach (Collider c in cherryCollider)
            {
                c.isTrigger = true;
            }
        }
    }
}
