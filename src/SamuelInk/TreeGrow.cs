/*
 * Grows a tree with a bridge once three separate puzzles are solved. Each frame it checks that the
 * light sphere is in, the bush has burned and the pipe has turned. The first time all three hold,
 * Grow runs once: it focuses the camera, scales up the trunk and then the bridge and leaves, and
 * finally returns the camera to Samuel.
 */
using System.Collections;
using UnityEngine;

public class TreeGrow : MonoBehaviour
{
    private Transform bridge;
    private Transform trunk;
    /// <summary>
    /// Start expects at least six children in order: bridge, trunk, then four leaves. All start at
    /// zero scale.
    /// </summary>
    private Transform[] leaves = new Transform[4];
    private bool isGrown;
    public LightSphereCheck lightSphereCheck;
    public BushBurn bushBurn;
    public HalfPipe halfPipe;

    // Start is called before the first frame update
    void Start()
    {
        bridge = transform.GetChild(0);
        trunk  = transform.GetChild(1);
        leaves[0] = transform.GetChild(2);
        leaves[1] = transform.GetChild(3);
        leaves[2] = transform.GetChild(4);
        leaves[3] = transform.GetChild(5);

        bridge.localScale = new Vector3(0, 0, 0);
        trunk.localScale = new Vector3(0, 0, 0);
        leaves[0].localScale = new Vector3(0, 0, 0);
        leaves[1].localScale = new Vector3(0, 0, 0);
        leaves[2].localScale = new Vector3(0, 0, 0);
        leaves[3].localScale = new Vector3(0, 0, 0);
    }

    void Update()
    {
        // All three must hold in the same frame. The light check can turn false again, while the
        // other two stay true once set.
        if(!isGrown && lightSphereCheck.IsIn() && bushBurn.IsDone() && halfPipe.IsTurned())
        {
            isGrown = true;
            StartCoroutine(Grow());
        }
    }

    IEnumerator Grow()
    {
        CameraFollow.cameraFollow.SetTarget(transform);
        CameraFollow.cameraFollow.SetCameraSize(9);

        yield return new WaitForSeconds(1f);

        float t = 0;
        while (t <= 1)
        {
            // The trunk grows in two phases: about 1.43 seconds to (0.3, 0.4, 0.3), then about 2
            // seconds to full size. The first phase starts from (0.2, 0, 0.2), not zero.
            trunk.localScale = Vector3.Lerp(new Vector3(0.2f, 0f, 0.2f), new Vector3(0.3f, 0.4f, 0.3f), t);
            t += 0.7f * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        t = 0;
        while (t <= 1)
        {
            trunk.localScale = Vector3.Lerp(new Vector3(0.3f, 0.4f, 0.3f), new Vector3(1, 1, 1), t);
            t += 0.5f * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        t = 0;
        while (t <= 1)
        {
            // The bridge stretches along x only while the leaves grow from zero, together over
            // about 2 seconds.
            bridge.localScale = Vector3.Lerp(new Vector3(0,1,1), new Vector3(1, 1, 1), t);

            for(int i=0; i<4; i++)
            {
                leaves[i].localScale = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(1, 1, 1), t);
            }

            t += 0.5f * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }

        // After a 2 second hold the camera returns to Samuel at its default size.
        yield return new WaitForSeconds(2f);
        CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
        CameraFollow.cameraFollow.ResetCameraSize();
    }
}
