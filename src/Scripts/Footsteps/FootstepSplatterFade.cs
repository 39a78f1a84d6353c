/*
 * Shows one randomly chosen child splatter renderer, fades its alpha to zero over about 3.3
 * seconds, then destroys the whole object.
 */
using UnityEngine;
using System.Collections;

public class FootstepSplatterFade : MonoBehaviour {

    Renderer foostepSplatterRenderer;

	void Start ()
    {
        int childIndex = Random.Range(0, transform.childCount);
        // The renderer must be set before FadeOut starts, because StartCoroutine runs the
        // coroutine up to its first yield immediately.
        foostepSplatterRenderer = transform.GetChild(childIndex).GetComponent<Renderer>();
        foostepSplatterRenderer.enabled = true;
        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        Material footstepSplatterMaterial = foostepSplatterRenderer.material;
        Color footstepSplatterColor = footstepSplatterMaterial.color;
        float i = 0f;
        while (i < 1f)
        {
            // Alpha is 1 - i, and i rises 0.3 per rendered second, so alpha reaches zero after
            // roughly 1 / 0.3 ≈ 3.3 s.
            i += 0.3f * Time.deltaTime;
            footstepSplatterColor = new Color(footstepSplatterColor.r, footstepSplatterColor.g, footstepSplatterColor.b, 1f - i);
            footstepSplatterMaterial.color = footstepSplatterColor;

            yield return null;
        }

        Destroy(gameObject);
    }
}
