/*
 * Collects itself once Samuel comes within radius. It adds charge 3 if ChargesMax(3) returns 0,
 * sends a black projectile from its position, calls ChargePlus(3) and fades the blob out.
 * isCollected is set before the pickup runs, so the pickup happens once and IsCollected reports
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewBlackCharge : MonoBehaviour
{
    private bool isCollected;
    public float radius = 5f;

    void Update()
    {
        if (!isCollected)
        {
            if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < radius)
            {
                isCollected = true;
                OnPickup();
            }
        }
    }

    private void OnPickup()
    {
        if (ObjectsScript.objectsScript.ChargesMax(3) == 0)
        {
            ObjectsScript.objectsScript.AddCharge(3);
        }
        ObjectCreationProjectile.CreateProjectile(Colour.BlackColour, transform.position, false, 0f);
        ObjectsScript.objectsScript.ChargePlus(3);

        StartCoroutine(FadeOutInkBlob());
    }

    private IEnumerator FadeOutInkBlob() {
        Vector3 startScale = transform.localScale;
        Color color = GetComponent<Renderer>().material.color;

        float i = 0;
        while (i < 1f)
        {
            // In about 0.25 s the blob shrinks to half its scale while its alpha drops to 0; alpha
            // is set to 0 after the loop to cover the last frame's overshoot.
            transform.localScale = (1 - i/2) * startScale;
            color = new Color(color.r, color.g, color.b, 1 - i);
            GetComponent<Renderer>().material.color = color;
            yield return null;
            i += 4 * Time.deltaTime;
        }
        color = new Color(color.r, color.g, color.b, 0);
        GetComponent<Renderer>().material.color = color;

    }

    public bool IsCollected() {
        return isCollected;
    }
}
