/*
 * Spawns a pair of footprint quads that grow from zero scale while fading out, then destroys the
 * object. Start gives both children the same random texture and launches FadeOut, which animates
 * their per-renderer material copies.
 */
using UnityEngine;
using System.Collections;

public class FootstepFade : MonoBehaviour {

    public Texture[] footstepTextures;

    float maxSize = 0.3f;

	void Start ()
    {
        StartCoroutine(FadeOut());
        // footstepTextures needs at least one entry. Integer Random.Range excludes the upper
        // bound.
        int randomIndex = Random.Range(0, footstepTextures.Length);
        transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.mainTexture = footstepTextures[randomIndex];
        transform.GetChild(1).gameObject.GetComponent<MeshRenderer>().material.mainTexture = footstepTextures[randomIndex];
    }

    IEnumerator FadeOut()
    {
        Material footstepMaterial0 = transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material;
        Material footstepMaterial1 = transform.GetChild(1).gameObject.GetComponent<MeshRenderer>().material;

        Color footstepColor = footstepMaterial0.color;
        float size = 0f;

        // Size grows 0.5 per second, so reaching 0.3 takes about 0.6 s. For example, size 0.15
        // gives scale 0.15 and alpha 0.5.
        while (size < maxSize)
        {
            size += 0.5f * Time.deltaTime;
            transform.localScale = Vector3.one * size;
            footstepColor = new Color(footstepColor.r, footstepColor.g, footstepColor.b, 1f - size / maxSize);
            footstepMaterial0.color = footstepColor;
            footstepMaterial1.color = footstepColor;
            yield return new WaitForFixedUpdate();
        }

        Destroy(gameObject);
    }
}
