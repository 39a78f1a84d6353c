using UnityEngine;

/// <summary>
/// Data holder only: segments are set in the Inspector and nothing here reads them.
/// </summary>
public class Rail : MonoBehaviour
{
    [System.Serializable]
    public struct RailSegment
    {
        public Vector3 start;
        public Vector3 end;
        public int previous;
        public int next;
        public bool drawGizmo;
    }

    public RailSegment[] railSegments;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
