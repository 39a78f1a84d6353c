/*
 * When it starts, scatters a random number of leaf copies in a square around this object, each
 * with a random yaw, and places them under one shared LeavesParent object. When switched, it blows
 * every leaf that still exists.
 */
using UnityEngine;

public class SwitchableLeafGroupSpawn : Switchable
{
    public GameObject leaf;
    GameObject[] leaves;

    public static GameObject leavesParent;

    public float radius = 2f;
    public int minLeavesNumber = 10;
    public int maxLeavesNumber = 15;

    // Start is called before the first frame update
    void Start()
    {
        // The first instance to start finds or creates the static parent, and later instances
        // reuse it.
        if (leavesParent == null)
        {
            leavesParent = GameObject.Find("LeavesParent");

            if (leavesParent == null)
            {
                leavesParent = new GameObject("LeavesParent");
            }
        }

        // The integer Random.Range excludes its maximum, so the defaults give 10 to 14 leaves.
        int leavesNumber = Random.Range(minLeavesNumber, maxLeavesNumber);
        leaves = new GameObject[leavesNumber];
        for (int i = 0; i < leavesNumber; i++)
        {
            float posX = Random.Range(-radius * 0.5f * (1 + i / leavesNumber), radius * 0.5f * (1 + i / leavesNumber));
            float posZ = Random.Range(-radius * 0.5f * (1 + i / leavesNumber), radius * 0.5f * (1 + i / leavesNumber));

            // Adds a whole number of degrees from 0 to 359 to the prefab's own yaw.
            float rotY = Random.Range(0, 360);
            Vector3 rot = leaf.transform.rotation.eulerAngles + new Vector3(0f, rotY, 0f);
            leaves[i] = Instantiate(leaf, this.transform.position + new Vector3(posX, 0f, posZ), Quaternion.Euler(rot));
            leaves[i].transform.SetParent(leavesParent.transform);
        }
    }

    public override void OnSwitch(Switch newSwitch)
    {
        foreach (GameObject l in leaves)
        {
            // Blown leaves destroy themselves after fading, and Unity treats destroyed objects as
            // null, so a later switch skips them.
            if (l != null)
            {
                l.GetComponent<Leaf>().Blow();
            }
        }
    }
}
