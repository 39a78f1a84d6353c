/*
 * Speeds up objects tagged YellowLight, BlueSphere or Sphere while they stay in this trigger, in
 * proportion to their own velocity.
 */
using UnityEngine;

public class BallSpeedup : MonoBehaviour
{
    public float speed = 0.5f;

    void OnTriggerStay(Collider collision)
    {
        if (collision.gameObject.tag.Equals("YellowLight") || collision.gameObject.tag.Equals("BlueSphere") || collision.gameObject.tag.Equals("Sphere"))
        {
            // Growth compounds each step; speed 0.5, velocity 4 and a 0.02 s step add 0.04.
            collision.gameObject.GetComponent<Rigidbody>().velocity += collision.gameObject.GetComponent<Rigidbody>().velocity * speed * Time.deltaTime;
        }
    }
}
