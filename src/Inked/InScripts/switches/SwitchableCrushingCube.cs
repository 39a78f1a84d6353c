/*
 * Each OnSwitch toggles isCrushing; while it is set, Update starts a cycle whenever the cube is
 * back at its start: move by finalPosition over duration seconds, wait two seconds, then return
 * over duration. Turning it off lets a running cycle finish but starts no new one. Samuel dies on
 * contact; any other colliding object is moved 100 units down.
 */
using UnityEngine;
using System.Collections;

public class SwitchableCrushingCube : Switchable {

    public Vector3 finalPosition;
    private Vector3 startPosition;
    public float duration = 5f;
    public float shakeParam = 0.5f;
    private bool isAtStart = true;
    private bool isCrushing;

    void Start()
    {
        startPosition = transform.position;
    }

    public override void OnSwitch(Switch newSwitch)
    {
        isCrushing = !isCrushing;
    }

    void Update()
    {
        if (isCrushing == true && isAtStart == true)
        {
            isAtStart = false;
            StartCoroutine(Crush());
        }
    }

    IEnumerator Crush()
    {
        if (duration != 0)
            CameraFollow.cameraFollow.BigShake(duration, shakeParam);

        float i = 0f;

        while (i < 1f)
        {
            i += Time.deltaTime / duration;
            // finalPosition is an offset added to the world start position, not an absolute
            // target.
            transform.position = Vector3.Lerp(startPosition, startPosition + finalPosition, i);

            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForSeconds(2f);

        i = 0f;

        while (i < 1f)
        {
            i += Time.deltaTime / duration;
            transform.position = Vector3.Lerp(startPosition + finalPosition, startPosition, i);

            yield return new WaitForFixedUpdate();
        }

        // Set only after the return finishes, so Update cannot start an overlapping cycle.
        isAtStart = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.Equals(Samuel.samuel) == true)
        {
            Samuel.SamDie(SamuelDeathType.HardKick);
        }
        else
        {
            // Translate uses the other object's own axes, so down is relative to its rotation.
            collision.transform.Translate(100 * Vector3.down);
        }
    }
}
