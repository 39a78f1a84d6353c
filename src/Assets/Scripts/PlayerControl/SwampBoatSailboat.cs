/*
 * Moves a boat that Samuel rides across the swamp in fixed steps, when it is blown on from the
 * direction required at the nearest stop. Directions are quarter turns counted 0 to 3. OnBlow
 * checks the direction, and OnBlowIE turns the boat if it faces another way and sails it with
 * BlowBoat. A collision or a reload through LoadSwampBoat cuts the sail short. CanExitBoat keeps
 * Samuel aboard while it moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwampBoatSailboat : SwampBoatBase, IBlowable {
    public SailboatStop[] sailboatStops;
    public int boatRotation = 2;
    public int distancePerBlow = 10;

    private bool isMoving;
    private bool isCollision;

    [System.Serializable]
    public struct SailboatStop {
        public Vector3 worldPosition;
        public int neededRotation;
    }

    public void OnBlow(Vector3 blowerPos, int blowerRot) {
        // C#'s % keeps the sign of the left operand, so negative rotations are first lifted into 0
        // to 3 by adding whole turns.
        while (blowerRot < 0) {
            blowerRot += 4;
        }
        if (blowerRot % 4 == NeededRotation()) {
            StartCoroutine(OnBlowIE(blowerPos, blowerRot));
        }
    }

    private int NeededRotation() {
        // The nearest stop decides. With no stops, the default struct's neededRotation of 0 is
        // returned.
        float minDist = 99999f;
        SailboatStop selectedSailboatStop = new SailboatStop();
        foreach (SailboatStop ss in sailboatStops) {
            if (Vector3.Distance(transform.position, ss.worldPosition) < minDist) {
                minDist = Vector3.Distance(transform.position, ss.worldPosition);
                selectedSailboatStop = ss;
            }
        }
        return selectedSailboatStop.neededRotation;
    }

    private IEnumerator OnBlowIE(Vector3 blowerPos, int blowerRot) {
        while (blowerRot < 0) {
            blowerRot += 4;
        }
        while (boatRotation < 0) {
            boatRotation += 4;
        }

        // Rotation and sailing start in the same frame, so the boat turns while it begins to move.
        if (isIn && !isMoving) {
            if (blowerRot % 4 != boatRotation % 4) {
                StartCoroutine(RotateBoat(blowerRot));
            }
            StartCoroutine(BlowBoat(blowerRot));
        }
        yield return null;
    }

    private IEnumerator RotateBoat(int rot) {
        float duration = 1.0f;
        Vector3 direction;
        // Example: boat 1 blown from 3 gives a 180-degree turn over 2 seconds and boatRotation 3.
        // Boat 0 blown from 3 and boat 3 blown from 0 are the wrap-around cases, turning -90 and
        // +90.
        if (Mathf.Abs(rot % 4 - boatRotation % 4) == 2) { //invert
            direction = new Vector3(0, 180, 0);
            boatRotation += 2;
            duration = 2.0f;
        } else if (rot % 4 == 3 && boatRotation % 4 == 0) {
            direction = new Vector3(0, -90, 0);
            boatRotation -= 1;
        } else if (rot % 4 > boatRotation % 4) {
            direction = new Vector3(0, 90, 0);
            boatRotation += 1;
        } else if (rot % 4 == 0 && boatRotation % 4 == 3) {
            direction = new Vector3(0, 90, 0);
            boatRotation += 1;
        } else {
            direction = new Vector3(0, -90, 0);
            boatRotation -= 1;
        }

        StartCoroutine(MakeWave());
        for (float i = 0.0f; i < duration; ) {
            // Scaling by 1/duration spreads the full turn in direction over duration seconds.
            transform.Rotate(direction * (1.0f / duration) * Time.deltaTime);
            i += Time.deltaTime;
            yield return null;
        }
        StartCoroutine(MakeWave());
    }

    private IEnumerator BlowBoat(int rot) {
        soundEventSailing.start();
        isMoving = true;
        isCollision = false;
        Vector3 direction;
        // Quarter turns map to axes: 1 is -X, 2 is +Z, 3 is +X and 0 is -Z.
        if (rot % 4 == 1) {
            direction = new Vector3(-1, 0, 0);
        } else if (rot % 4 == 2) {
            direction = new Vector3(0, 0, 1);
        } else if (rot % 4 == 3) {
            direction = new Vector3(1, 0, 0);
        } else {
            direction = new Vector3(0, 0, -1);
        }

        StartCoroutine(MakeWave());

        Vector3 startPos = transform.position;
        float nextWaveTime = 0.05f;
        float smoothParam = 0.0f;
        // The move of distancePerBlow units takes about eight seconds. The parameter advances by
        // deltaTime/8 per frame, so the random wave gap of 0.2 to 0.5 divided by 8 is 0.2 to 0.5
        // real seconds.
        for (float i = 0.0f; i < 1.0f; i += Time.deltaTime / 8.0f) {
            // LoadSwampBoat can clear isMoving from outside, which ends the sail on the next
            // frame.
            if (isCollision || !isMoving) {
                break;
            }
            smoothParam = InkedCurves.inkedCurves.fadeInSharpSmooth.Evaluate(i);
            transform.position = Vector3.Lerp(startPos, startPos + distancePerBlow * direction, smoothParam);

            if (i > nextWaveTime) {
                nextWaveTime = i + Random.Range(0.2f, 0.5f) / 8f;
                StartCoroutine(MakeWave());
            }
            yield return null;
        }
        isMoving = false;
        soundEventSailing.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public override void OnTriggerEnter(Collider other) {
        base.OnTriggerEnter(other);
        // Only solid, untagged colliders count as obstacles. Children of an object named
        // BoatColliders and the object named footstepPlaceholder are excluded.
        if (!other.isTrigger && other.gameObject.tag.Equals("Untagged") && (other.transform.parent == null || !other.transform.parent.name.Equals("BoatColliders")) && !other.gameObject.name.Equals("footstepPlaceholder")) {
            isCollision = true;
        }
    }

    public override bool CanExitBoat() {
        return !isMoving;
    }

    public override void LoadSwampBoat(Vector3 pos, Quaternion rot, int boatRotationDirection) {
        isIn = false;
        isMoving = false;
        currentSwampBoat = null;
        transform.position = pos;
        transform.rotation = rot;
        boatRotation = boatRotationDirection;
        soundEventSailing.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        Samuel.ToggleSwampBoat(false);
        Samuel.ToggleProjector(true);
    }
}
