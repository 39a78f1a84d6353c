/*
 * Launches small ink projectiles between a world point and the on-screen charge slot.
 * CreateProjectile finds the slot's screen position, raycasts through it to get a world point,
 * spawns the prefab, and calls Setup with the direction chosen by fromUI. Setup tints the
 * particles and starts Fly. Fly lerps along the path while following camera movement, splatters on
 * arrival when flying from the UI, and then destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectCreationProjectile : MonoBehaviour
{
    /// <summary>
    /// Index 1 is green, 2 red, 3 black; 0 and any other value keep the prefab's colour. Both
    /// endpoints are pushed 10 units toward the camera before flying.
    /// </summary>
    public void Setup(Vector3 startPos, Vector3 endPos, float startDelay, bool fromUI, int sketchTypeIndex = 0)
    {
        if(sketchTypeIndex == 1)
        {
            GetComponent<ParticleSystem>().startColor = new Color(0f, 0.4f, 0f, 1f);
        }
        else if(sketchTypeIndex == 2)
        {
            GetComponent<ParticleSystem>().startColor = new Color(0.8f, 0f, 0f, 1f);
        }
        else if(sketchTypeIndex == 3)
        {
            GetComponent<ParticleSystem>().startColor = new Color(0f, 0f, 0f, 1f);
        }
        StartCoroutine(Fly(startPos + 10f * CameraFollow.TowardsCamera(startPos), endPos + 10f* CameraFollow.TowardsCamera(endPos), startDelay, fromUI, sketchTypeIndex));
    }

    /// <summary>
    /// i advances by 3 × deltaTime, so the flight takes about a third of a second after the start
    /// delay.
    /// </summary>
    IEnumerator Fly(Vector3 startPos, Vector3 endPos, float startDelay, bool fromUI, int sketchTypeIndex)
    {
        yield return new WaitForSeconds(startDelay);
        Vector3 startCameraPos = CameraFollow.cameraFollow.transform.position;
        for(float i = 0f; i < 1f; i += 3f * Time.deltaTime)
        {
            // The target is shifted by 1.5 times the camera's movement since launch. If the camera
            // moved +2 on x, the end point moves +3 on x, so the projectile keeps pace with a
            // moving view.
            transform.position = Vector3.Lerp(startPos, endPos - (1.5f) * (startCameraPos - CameraFollow.cameraFollow.transform.position), i);
            yield return null;
        }
        // Snaps to the exact end, since the loop stops with i just below 1.
        transform.position = Vector3.Lerp(startPos, endPos - (1.5f) * (startCameraPos - CameraFollow.cameraFollow.transform.position), 1f);

        if (fromUI)
        {
            CameraFollow.cameraFollow.ObjectCreationShake();
            InkedInput.VibrateJoystick(this, 0.1f, 0.2f);
            // The splatter is pulled 10 units away from the camera from the shifted end point,
            // back toward the surface the flight was offset from.
            GameObject go = (GameObject)Instantiate(InkedPrefabs.inkedPrefabs.splatterParticlePrefab, endPos - 10f * CameraFollow.TowardsCamera(endPos), InkedPrefabs.inkedPrefabs.splatterParticlePrefab.transform.rotation);
            if (sketchTypeIndex == 1)
            {
                go.GetComponent<ParticleSystem>().startColor = new Color(0f, 0.4f, 0f, 1f);
                go.GetComponent<SplatterParticle>().decalColor = new Color(0f, 0.4f, 0f, 1f);
            }
            else if (sketchTypeIndex == 2)
            {
                go.GetComponent<ParticleSystem>().startColor = new Color(0.8f, 0f, 0f, 1f);
                go.GetComponent<SplatterParticle>().decalColor = new Color(0.8f, 0f, 0f, 1f);
            }
            else if (sketchTypeIndex == 3)
            {
                go.GetComponent<ParticleSystem>().startColor = new Color(0f, 0f, 0f, 1f);
                go.GetComponent<SplatterParticle>().decalColor = new Color(0f, 0f, 0f, 1f);
            }

        }

        // The short delay keeps the projectile visible briefly at its destination before it is
        // removed.
        yield return new WaitForSeconds(0.1f);
        Destroy(gameObject);
    }

    public static void CreateProjectile(int sketchTypeIndex, Vector3 position, bool fromUI = false, float startDelay = 0f)
    {
        // Slot index is the charges left for the type, plus 3 + (type − 1) for non-zero types. For
        // example, type 2 with one charge left gives 1 + 3 + 1 = 5, and type 0 with two left gives
        // 2.
        int index = ObjectsScript.ChargesLeft(sketchTypeIndex);
        if(sketchTypeIndex != 0)
        {
            index += 3 + (sketchTypeIndex-1);
        }
        Vector3 worldCoord = InkedUICharges.GetChargeScreenPosition(index);
        Ray ray = CameraFollow.mainCamera.ScreenPointToRay(worldCoord);
        RaycastHit hit;
        // If the ray through the slot hits no collider, no projectile is created.
        if (Physics.Raycast(ray, out hit))
        {
            GameObject go = Instantiate(InkedPrefabs.inkedPrefabs.creationProjectilePrefab);
            // Setup sets the start colour again afterwards, so for index 1 its darker 0.4 green is
            // the colour that remains.
            if(sketchTypeIndex == 1)
            {
                go.GetComponent<ParticleSystem>().startColor = new Color(0f, 0.8f, 0f, 1f);
            }
            else if(sketchTypeIndex == 2)
            {
                go.GetComponent<ParticleSystem>().startColor = new Color(0.8f, 0f, 0f, 1f);
            }
            else if(sketchTypeIndex == 3)
            {
                go.GetComponent<ParticleSystem>().startColor = new Color(0f, 0f, 0f, 1f);
            }
            
            // With fromUI the projectile flies from the charge slot to `position`; otherwise it
            // flies from `position` into the slot, as NewCharge does.
            if(fromUI)
            {
                go.GetComponent<ObjectCreationProjectile>().Setup(hit.point, position, startDelay, true, sketchTypeIndex);
            }
            else
            {
                go.GetComponent<ObjectCreationProjectile>().Setup(position, hit.point, startDelay, false, sketchTypeIndex);
            }
        }
    }



}
