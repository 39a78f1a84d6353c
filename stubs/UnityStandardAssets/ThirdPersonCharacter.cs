// Stand-in for Unity's Standard Assets ThirdPersonCharacter: Move drives the character's
// Rigidbody along the ground (no animation, root motion, turning, crouch or jump here).
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(CapsuleCollider))]
    [RequireComponent(typeof(Animator))]
    public class ThirdPersonCharacter : MonoBehaviour
    {
        // Ground speed for a full move (a move vector of length 1), in units per second.
        public float m_MoveSpeedMultiplier = 1f;

        // Sets the Rigidbody's velocity to the move (at most length 1) on the ground plane times
        // the speed, keeping its vertical velocity.
        public void Move(Vector3 move, bool crouch, bool jump)
        {
            if (move.magnitude > 1f)
            {
                move.Normalize();
            }
            Rigidbody body = GetComponent<Rigidbody>();
            if (body == null)
            {
                return;
            }
            Vector3 velocity = move * m_MoveSpeedMultiplier;
            velocity.y = body.velocity.y;
            body.velocity = velocity;
        }
    }
}
