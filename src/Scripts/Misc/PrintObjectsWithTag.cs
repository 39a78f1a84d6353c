using UnityEngine;

public class PrintObjectsWithTag : MonoBehaviour
{

    public string printTag;

    // Use this for initialization
    void Start()
    {
        // A null or empty printTag falls back to this object's own tag.
        GameObject[] gs = GameObject.FindGameObjectsWithTag(string.IsNullOrEmpty(printTag) ? tag : printTag);
        foreach (GameObject g in gs)
        {
            print(g.name);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
