/*
 * Hides the child platforms at Start. Direct children with a MeshRenderer turn transparent white;
 * other children are deactivated and their own children's renderers turn transparent. The first
 * frame lightSPhereCheck reports IsIn, everything fades in once.
 */
using UnityEngine;

public class RevealPlatform : MonoBehaviour
{
    public LightSphereCheck lightSPhereCheck;
    private bool isPlatformActivated = false;

    private void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            MeshRenderer renderer = transform.GetChild(i).gameObject.GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                // renderer.material gives each child its own material instance, so this color
                // change affects only that child.
                renderer.material.color = new Color(1, 1, 1, 0);
            }
            else
            {
                // Only one level below such a child is handled; deeper descendants keep their
                // colors.
                transform.GetChild(i).gameObject.SetActive(false);
                for (int j = 0; j < transform.GetChild(i).childCount; j++)
                {
                    MeshRenderer childRend = transform.GetChild(i).GetChild(j).gameObject.GetComponent<MeshRenderer>();
                    if (childRend != null)
                    {
                        childRend.material.color = new Color(1, 1, 1, 0);
                    }
                }
            }
        }
    }

    private void Update()
    {
        if (!isPlatformActivated && lightSPhereCheck.IsIn())
        {
            // The flag is set before the coroutine starts, so Update launches the fade only once.
            isPlatformActivated = true;
            StartCoroutine(ActivatePlatforms());
        }
    }

    private System.Collections.IEnumerator ActivatePlatforms()
    {
        float i = 0;
        while (i <= 1)
        {
            // Slow start: alpha climbs at 0.1 per second to 0.1, taking about 1 s, then at 0.4 per
            // second for the rest, about 2.25 s, so the fade lasts roughly 3.25 s.
            if (i < 0.1f)
            {
                i = i + 0.1f * Time.deltaTime;
            }
            else
            {
                i = i + 0.4f * Time.deltaTime;
            }
            for (int j = 0; j < transform.childCount; j++)
            {
                MeshRenderer renderer = transform.GetChild(j).gameObject.GetComponent<MeshRenderer>();
                if (renderer != null)
                {
                    renderer.material.color = new Color(1, 1, 1, i);
                }
                else
                {
                    // The deactivated containers are re-enabled on the first step and set active
                    // again on every later step.
                    transform.GetChild(j).gameObject.SetActive(true);
                    for (int l = 0; l < transform.GetChild(j).childCount; l++)
                    {
                        MeshRenderer childRend = transform.GetChild(j).GetChild(l).gameObject.GetComponent<MeshRenderer>();
                        if (childRend != null)
                        {
                            childRend.material.color = new Color(1, 1, 1, i);
                        }
                    }
                }
            }
            yield return new WaitForFixedUpdate();
        }
    }
}
