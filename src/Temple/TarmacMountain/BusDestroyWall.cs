/*
 * Breaks a wall apart the first time something with a rigidbody hits it faster than 3 units per
 * second, unless it is Samuel or is named footstepPlaceholder.
 */
using UnityEngine;

public class BusDestroyWall : MonoBehaviour
{
    private bool isDone;

    private void OnCollisionEnter(Collision other)
    {
        if (!isDone && other.rigidbody != null)
        {
            if (other.rigidbody.velocity.magnitude > 3.0f && !other.gameObject.Equals(Samuel.samuel) && !other.gameObject.name.Equals("footstepPlaceholder"))
            {
                isDone = true;
                GetComponent<BoxCollider>().enabled = false;
                // Every child needs a Rigidbody. Each one is made non-kinematic and pushed by an
                // explosion of force 1000 and radius 5 centred on the hitting object.
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.GetComponent<Rigidbody>().isKinematic = false;
                    transform.GetChild(i).gameObject.GetComponent<Rigidbody>().AddExplosionForce(1000, other.transform.position, 5.0f);
                }
            }
        }
    }
}
