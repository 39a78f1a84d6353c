/*
 * Moves a ThirdPersonCharacter toward waypoints that are the children of a target transform,
 * comparing positions only on the horizontal plane. Patrol mode cycles through every child. Jump
 * mode waits until Samuel is within 5 units, walks toward the first child, then goes idle once it
 * is more than 2 units above it. Start detaches target from this object and hides its meshes.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

[RequireComponent(typeof(ThirdPersonCharacter))]
public class Shadowmen : MonoBehaviour {
    public enum ShadowmenType {Patrol, Jump};
    public ShadowmenType shadowmenType;
    public float moveSpeed = 0.5f;
    public Transform target;
    private ThirdPersonCharacter character;
    private int patrolIndex;

    void Start () {
        character =  GetComponent<ThirdPersonCharacter>();
        // Detaching keeps the waypoints from moving with the character.
        if (target.parent == transform) { 
            target.SetParent(target.parent.parent);
        }
        foreach (MeshRenderer meshRenderer in target.GetComponentsInChildren<MeshRenderer>()) {
            meshRenderer.enabled = false;
        }
    }

	void Update () {
		if (shadowmenType == ShadowmenType.Jump) {
            // patrolIndex doubles as the Jump state: 0 waits, 1 walks, and 2 has no branch, so
            // Move is no longer called.
            if (patrolIndex == 0) {
                if (Vector3.Distance(Samuel.samuelTran.position, transform.position) < 5) {
                    patrolIndex = 1;
                }
                character.Move(Vector3.zero, false, false);
            }
            else if (patrolIndex == 1) {
                Vector3 jumpNowPosition = transform.position;
                jumpNowPosition.y = 0;
                Vector3 jumpTargetPosition = target.GetChild(0).position;
                jumpTargetPosition.y = 0;
                
                if (Vector3.Distance(jumpNowPosition, jumpTargetPosition) > 1) {
                    character.Move(moveSpeed * (jumpTargetPosition - jumpNowPosition).normalized, false, false);
                }
                else {
                    character.Move(Vector3.zero, false, false);
                }
                
                // Once more than 2 units above the first child, the Jump type stops steering.
                if (transform.position.y - target.GetChild(0).position.y > 2) {
                    patrolIndex = 2;
                }
            }
        }
        else if (shadowmenType == ShadowmenType.Patrol) {
            Vector3 patrolNowPosition = transform.position;
            patrolNowPosition.y = 0;
            Vector3 patrolTargetPosition = target.GetChild(patrolIndex).position;
            patrolTargetPosition.y = 0;
            
            // Arriving within one horizontal unit advances to the next child, wrapping after the
            // last one.
            if (Vector3.Distance(patrolNowPosition, patrolTargetPosition) > 1) {
                
                character.Move(moveSpeed * (patrolTargetPosition - patrolNowPosition).normalized, false, false);
            }
            else {
                patrolIndex = (patrolIndex+1)%(target.childCount);
            }
        }
    }
    public int PatrolIndex() {
        return patrolIndex;
    }
}
