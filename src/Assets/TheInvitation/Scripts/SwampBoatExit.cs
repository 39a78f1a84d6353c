/*
 * Checks the current swamp boat every frame and reports to it while it is inside this exit's area,
 * which is either a sphere of radius distance or an axis-aligned box of size dimensions, both
 * centred on this object. AtExit is called on every frame the boat stays inside, with the current
 * time and this exit. The box is built only in Start, so moving the exit afterwards does not move
 * the box area.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwampBoatExit : MonoBehaviour
{
    public ExitShape exitShape;
    public float distance = 10;
    public Vector3 dimensions = new Vector3(10, 2, 10);
    public Vector3 respawnPosition;

    private Bounds exitBounds;

    public Transform boatTransform;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(CheckDistance());
        if (exitShape == ExitShape.Box)
        {
            exitBounds = new Bounds(transform.position, dimensions);
        }
    }

    IEnumerator CheckDistance()
    {
        while (true)
        {
            if (SwampBoatBase.currentSwampBoat != null)
            {
                if (exitShape == ExitShape.Sphere && Vector3.Distance(SwampBoatBase.currentSwampBoat.gameObject.transform.position, transform.position) < distance)
                {
                    SwampBoatBase.currentSwampBoat.AtExit(Time.time, this);
                }
                else if (exitShape == ExitShape.Box && exitBounds.Contains(SwampBoatBase.currentSwampBoat.gameObject.transform.position))
                {
                    SwampBoatBase.currentSwampBoat.AtExit(Time.time, this);
                }
            }
            yield return null;
        }
    }
}
