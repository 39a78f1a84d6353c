/*
 * Shrinks Samuel as he walks into this trigger and sends him back to the camera when he strays too
 * far. Entering records his x minus z and points the camera at him. While he stays inside, his
 * scale follows how far that value has dropped. Leaving restores his scale and the camera target.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class SmallArea : MonoBehaviour
{
    Vector3 samSize;
    public float enterParam;
    float redrawDistanceFromEntry = 15f;

    // Start is called before the first frame update
    void Start()
    {
        // Samuel's scale is captured once here, and every restore uses this value.
        samSize = Samuel.samuelTran.localScale;
    }


    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.Equals(Samuel.samuel))
        {
            enterParam = other.gameObject.transform.position.x - other.gameObject.transform.position.z;
            CameraFollow.cameraFollow.SetTarget(other.gameObject.transform);
        }
    }
    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.Equals(Samuel.samuel))
        {
            float nowMetric = other.gameObject.transform.position.x - other.gameObject.transform.position.z;
            // Each unit that x−z falls below its entry value lowers the scale by 1/30. A drop of 9
            // gives 1 − 9/30 = 0.7, and a drop of 18 or more is held at 0.4. A rise above the
            // entry value makes him larger than normal.
            float scaleFactor = 1f - (enterParam - nowMetric) / (redrawDistanceFromEntry * 2);
            Samuel.samuelTran.localScale = scaleFactor > 0.4f ? samSize * scaleFactor : samSize * 0.4f;

            // More than 15 units from the camera, he is moved to the camera's position and given
            // his full size again.
            if (Vector3.Distance(Samuel.samuelTran.position, CameraFollow.cameraFollow.transform.position) > redrawDistanceFromEntry)
            {
                RedrawSamuel();
                Samuel.samuelTran.localScale = samSize;
            }
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.Equals(Samuel.samuel))
        {
            float nowMetric = Samuel.samuelTran.position.x - Samuel.samuelTran.position.z;
            // When he leaves, he is moved to the camera only if x−z ended more than 2 below its
            // entry value.
            if (nowMetric + 2 < enterParam)
                RedrawSamuel();

            Samuel.samuelTran.localScale = samSize;
            CameraFollow.cameraFollow.SetTarget(Samuel.samuelTran);
        }
    }

    void RedrawSamuel()
    {
        Samuel.samuelTran.position = CameraFollow.cameraFollow.transform.position;
    }
}
