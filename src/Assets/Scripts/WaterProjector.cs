using UnityEngine;

public class WaterProjector : MonoBehaviour
{
    private Vector3 startPos;
    public float speed = 1f;
    public float maxOffset = 1f;
    public Vector3 direction = Vector3.right;

    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        // Slides along direction and snaps back once it is farther than maxOffset from the start,
        // so the motion loops; with speed 1 and maxOffset 1, about once per second.
        transform.localPosition += direction * Time.deltaTime * speed;
        
        if(Vector3.Distance(transform.localPosition, startPos) > maxOffset)
        {
            transform.localPosition = startPos;
        }
    }
}
