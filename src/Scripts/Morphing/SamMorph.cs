/*
 * Animates the character's body, hat and pen by stepping through texture frames every 0.1 s, using
 * one of three texture sets that SetTex chooses. Awake registers the static instance and starts on
 * the blue set. Start launches the endless MorphUpdate loop, which always reads whichever arrays
 * SetTex last assigned.
 */
using UnityEngine;
using System.Collections;

public class SamMorph : MonoBehaviour
{
    public Texture[] samBlueBody;
    public Texture[] samBlueHat;
    public Texture[] samBluePen;
    public Texture[] samBlackBody;
    public Texture[] samBlackHat;
    public Texture[] samBlackPen;
    public Texture[] samShadowBody;
    public Texture[] samShadowHat;
    public Texture[] samShadowPen;

    [Space(20f)]
    public GameObject samBody;
    public GameObject samHat;
    public GameObject samPen;

    public Color samBlueColor;
    public Color samBlackColor;
    public static SamMorph samMorph;
    public enum SamTextureType
    {
        BLUE,
        BLACK,
        SHADOW
    }

    /// <summary>
    /// Frame counter shared by all three arrays. It is kept when SetTex switches sets.
    /// </summary>
    private int index = 0;

    private Texture[] samBodyTex;
    private Texture[] samHatTex;
    private Texture[] samPenTex;

    void Awake()
    {
        samMorph = this;
        samBodyTex = samBlueBody;
        samHatTex = samBlueHat;
        samPenTex = samBluePen;
    }

    void Start()
    {
        StartCoroutine(MorphUpdate());
    }

    /// <summary>
    /// Swaps the arrays MorphUpdate reads and tints all three materials. SHADOW uses the blue tint.
    /// Tint changes happen only here, not in Awake.
    /// </summary>
    public void SetTex(SamTextureType texType)
    {
        if (texType == SamTextureType.BLUE)
        {
            samBodyTex = samBlueBody;
            samHatTex = samBlueHat;
            samPenTex = samBluePen;

            samBody.GetComponent<SkinnedMeshRenderer>().material.color = samBlueColor;
            samHat.GetComponent<MeshRenderer>().material.color = samBlueColor;
            samPen.GetComponent<MeshRenderer>().material.color = samBlueColor;
        }
        else if (texType == SamTextureType.BLACK)
        {
            samBodyTex = samBlackBody;
            samHatTex = samBlackHat;
            samPenTex = samBlackPen;

            samBody.GetComponent<SkinnedMeshRenderer>().material.color = samBlackColor;
            samHat.GetComponent<MeshRenderer>().material.color = samBlackColor;
            samPen.GetComponent<MeshRenderer>().material.color = samBlackColor;
        }
        else if (texType == SamTextureType.SHADOW)
        {
            samBodyTex = samShadowBody;
            samHatTex = samShadowHat;
            samPenTex = samShadowPen;

            samBody.GetComponent<SkinnedMeshRenderer>().material.color = samBlueColor;
            samHat.GetComponent<MeshRenderer>().material.color = samBlueColor;
            samPen.GetComponent<MeshRenderer>().material.color = samBlueColor;
        }
    }
    
    IEnumerator MorphUpdate()
    {
        while (true)
        {
            // The index advances before use, so with four hat frames the sequence shown is 1, 2,
            // 3, 0. Body and pen arrays need at least as many frames as the hat array, and an
            // empty hat array makes the modulo throw.
            index = (index + 1) % samHatTex.Length;
            samBody.GetComponent<SkinnedMeshRenderer>().material.mainTexture = samBodyTex[index];
            samHat.GetComponent<MeshRenderer>().material.mainTexture = samHatTex[index];
            samPen.GetComponent<MeshRenderer>().material.mainTexture = samPenTex[index];
            
            yield return new WaitForSeconds(0.1f);
        }
    }
}
