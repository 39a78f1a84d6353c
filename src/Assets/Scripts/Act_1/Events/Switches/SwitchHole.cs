/*
 * Kills Samuel when his solid collider enters and swallows spheres to fire its switchables. An
 * accepted sphere is slowed, pulled to the hole's horizontal centre in about 0.2 s and made
 * kinematic. It is then sunk 2 units along the hole's up in about 1 s, and deleted or moved 100
 * units down before OnSwitch runs. lastSwitchObject ignores that same object until 2 s after the
 * switch.
 */
using System.Collections;
using UnityEngine;

public class SwitchHole : Switch
{
    private GameObject lastSwitchObject;

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.Equals(lastSwitchObject))
        {
            return;
        }
        
        // Only Samuel, objects tagged BlueSphere or Sphere, or objects named Sphere go on.
        if(!other.gameObject.Equals(Samuel.samuel) && !other.gameObject.tag.Equals("BlueSphere") && !other.gameObject.tag.Equals("Sphere") && !other.gameObject.name.Equals("Sphere"))
        {
            return;
        }

        // Only his non-trigger collider while he is alive counts, so a second enter cannot repeat
        // the death.
        if (Samuel.isAlive && !other.isTrigger && other.gameObject.Equals(Samuel.samuel))
        {
            Samuel.samuel.GetComponent<CapsuleCollider>().enabled = false;
            Samuel.samuelRigid.drag = 1.0f;
            Samuel.samuelRigid.velocity = Vector3.zero;

            Samuel.SamDie(SamuelDeathType.FallInHole);
            Samuel.samuel.GetComponent<BehindTheWallEffect>().effectEnabled = false;
        }
        else if(!other.gameObject.Equals(Samuel.samuel))
        {
            StartCoroutine(OnSwitchHole(other.gameObject));
        }
    }

    public override void ResetSwitch()
    {

    }

    IEnumerator OnSwitchHole(GameObject switchObject)
    {
        Rigidbody rigidbody = switchObject.GetComponent<Rigidbody>();
        lastSwitchObject = switchObject;

        if (rigidbody != null)
        {
            rigidbody.drag = 10f;
            rigidbody.angularDrag = 0.1f;
        }

        if (switchObject.GetComponent<BehindTheWallEffect>() != null)
        {
            switchObject.GetComponent<BehindTheWallEffect>().effectEnabled = false;
        }

        Vector3 startPos = switchObject.transform.position;
        Vector3 endPos = new Vector3(transform.position.x, startPos.y, transform.position.z);
        // A step of 5 * deltaTime gives about 0.2 s; the object's height is kept.
        for (float i = 0; i < 1f; i += 5f * Time.deltaTime)
        {
            // The object can be destroyed mid-animation; the coroutine then ends without
            // switching.
            if (switchObject == null)
            {
                yield break;
            }

            switchObject.transform.position = Vector3.Lerp(startPos, endPos, i);

            yield return null;
        }

        switchObject.GetComponent<Rigidbody>().isKinematic = true;

        startPos = endPos;
        endPos = endPos - 2f * transform.up;
        for (float i = 0; i < 1f; i += Time.deltaTime)
        {
            if(switchObject == null)
            {
                yield break;
            }

            switchObject.transform.position = Vector3.Lerp(startPos, endPos, i);

            yield return null;
        }

        if (switchObject.GetComponent<DrawnObject>() != null)
        {
            switchObject.GetComponent<DrawnObject>().DeleteObject();
        }
        else
        {
            // Objects without DrawnObject are moved far below instead of being destroyed.
            switchObject.transform.Translate(100 * Vector3.down);
        }

        OnSwitch();

        yield return new WaitForSeconds(2f);
        lastSwitchObject = null;
    }
}
