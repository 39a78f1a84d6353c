/*
 * Static helpers with no state of their own. They project a point onto a segment, play an FMOD
 * impact sound with material and strength parameters, and fade a shader's _Level float on every
 * material under an object. They also raycast a screen point into the world and flatten a vector
 * onto the XZ plane. Dissolve is a coroutine and must run through StartCoroutine;
 * DissolveImmediate is the instant form it falls back to when the duration is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class InkedUtils : MonoBehaviour
{
    public enum ObjectHitSoundType
    {
        None,
        Default,
        Wood,
        Ice,
        Sand,
        Snow,
        Stone,
        Metal,
    }

    /// <summary>
    /// Projects value onto the line from a to b and returns its place along it as a fraction,
    /// clamped to 0..1. For a=(0,0,0), b=(10,0,0) and value=(5,3,0) the result is 50/100 = 0.5; any
    /// point past b gives 1.
    /// </summary>
    public static float InverseLerp(Vector3 a, Vector3 b, Vector3 value)
    {
        Vector3 line = b - a;
        Vector3 lineFromA = value - a;

        return Mathf.Clamp01(Vector3.Dot(lineFromA, line) / Vector3.Dot(line, line));
    }

    public static void PlayObjectHitSound(Transform targetTransform, Rigidbody targetRigidbody, float strenght, ObjectHitSoundType objectHitSoundType)
    {
        if (objectHitSoundType == ObjectHitSoundType.None)
            return;

        FMOD.Studio.EventInstance objectHitInstance = RuntimeManager.CreateInstance(InkedPrefabs.inkedPrefabs.objectHitClip);
        FMOD.Studio.ParameterInstance materialParameter = null;

        // Default matches no branch, so only Strength gets set. Each material turns on its own
        // event parameter by setting it to 1.
        if (objectHitSoundType == ObjectHitSoundType.Wood)
            objectHitInstance.getParameter("Wood", out materialParameter);
        else if (objectHitSoundType == ObjectHitSoundType.Ice)
            objectHitInstance.getParameter("Ice", out materialParameter);
        else if (objectHitSoundType == ObjectHitSoundType.Sand)
            objectHitInstance.getParameter("Sand", out materialParameter);
        else if (objectHitSoundType == ObjectHitSoundType.Snow)
            objectHitInstance.getParameter("Snow", out materialParameter);
        else if (objectHitSoundType == ObjectHitSoundType.Stone)
            objectHitInstance.getParameter("Stone", out materialParameter);
        else if (objectHitSoundType == ObjectHitSoundType.Metal)
            objectHitInstance.getParameter("Metal", out materialParameter);

        if (materialParameter != null)
            materialParameter.setValue(1);

        FMOD.Studio.ParameterInstance strenghtParameter;
        objectHitInstance.getParameter("Strength", out strenghtParameter);

        strenghtParameter.setValue(strenght);

        // Attaching makes the sound follow the object. Releasing right after start lets FMOD free
        // the instance once playback ends.
        RuntimeManager.AttachInstanceToGameObject(objectHitInstance, targetTransform, targetRigidbody);
        objectHitInstance.start();
        objectHitInstance.release();
    }

    /// <summary>
    /// changes _Level property of the shader to finalLevel during duration
    /// _Level properties goes between 0 and 1 - 0 being nothing gets cut - 1 being everything gets cut
    /// </summary>
    /// <param name="dissolveObject"></param>
    /// <param name="finalLevel"></param>
    /// <param name="duration"></param>
    /// <returns></returns>
    public static IEnumerator Dissolve(GameObject dissolveObject, float finalLevel, float duration)
    {
        if (duration == 0)
        {
            DissolveImmediate(dissolveObject, finalLevel);
            yield break;
        }

        // When several materials carry _Level, the last one read sets the start value; when none
        // do, it stays 1.
        float startLevel = 1;
        Renderer[] myMRs = dissolveObject.GetComponentsInChildren<Renderer>();

        foreach (Renderer myRenderer in myMRs)
        {
            if (myRenderer == null)
                continue;

            foreach (Material myMaterial in myRenderer.materials)
            {
                if (myMaterial.HasProperty("_Level"))
                {
                    startLevel = myMaterial.GetFloat("_Level");
                }
            }
        }

        float elapsedTime = 0.0f;

        // elapsedTime is a 0..1 fraction of the duration. With a duration of 2 and 0.02 s frames
        // it grows by 0.01 per frame, taking about 100 frames.
        while (elapsedTime < 1.0f)
        {
            foreach (Renderer myRenderer in myMRs)
            {
                // A renderer destroyed while the fade runs compares equal to null in Unity and is
                // skipped.
                if (myRenderer == null)
                    continue;

                foreach (Material myMaterial in myRenderer.materials)
                {
                    if (myMaterial.HasProperty("_Level"))
                    {
                        myMaterial.SetFloat("_Level", Mathf.Lerp(startLevel, finalLevel, elapsedTime));
                    }
                }
            }

            yield return null;

            elapsedTime += Time.deltaTime / duration;
        }

        // The loop exits with its last lerp step below 1, so the exact final level is written
        // here.
        foreach (Renderer myRenderer in myMRs)
        {
            if (myRenderer == null)
                continue;

            foreach (Material myMaterial in myRenderer.materials)
            {
                if (myMaterial.HasProperty("_Level"))
                {
                    myMaterial.SetFloat("_Level", finalLevel);
                }
            }
        }
    }

    public static void DissolveImmediate(GameObject dissolveObject, float finalLevel)
    {
        Renderer[] myMRs = dissolveObject.GetComponentsInChildren<Renderer>();

        foreach (Renderer myRenderer in myMRs)
        {
            foreach (Material myMaterial in myRenderer.materials)
            {
                if (myMaterial.HasProperty("_Level"))
                {
                    myMaterial.SetFloat("_Level", finalLevel);
                }
            }
        }
    }

    /// <summary>
    /// Casts through CameraFollow.mainCamera with no distance limit. A miss returns Vector3.zero,
    /// which the caller cannot tell apart from a real hit at the origin.
    /// </summary>
    public static Vector3 CalculateWorldPosition(Vector2 screenPosition)
    {
        // We need to actually hit an object
        RaycastHit hit = new RaycastHit();

        Ray ray = CameraFollow.mainCamera.ScreenPointToRay(screenPosition);

        if (Physics.Raycast(ray, out hit))
        {
            return hit.point;
        }
        else
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Drops the height, so (3, 7, -2) becomes (3, 0, -2).
    /// </summary>
    public static Vector3 Vector3XZ(Vector3 original)
    {
        return new Vector3(original.x, 0, original.z);
    }
}
