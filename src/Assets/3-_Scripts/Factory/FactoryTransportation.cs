/*
 * Cycles a fixed pool of cubes along a path of offsets from this object. The next cube spawns at
 * the first point whenever the newest one is more than cubesDistance away from it. Each cube walks
 * from waypoint to waypoint at cubeSpeed and is deactivated at the last; the pool is reused
 * round-robin. It needs at least one cube and two offsets, since cubes start heading for offset 1.
 */
using UnityEngine;

public class FactoryTransportation : MonoBehaviour
{
    public Vector3[] positionOffsets;
    public GameObject cubePrefab;
    public int cubesNumber;
    public float cubesDistance = 3f;

    public float cubeSpeed = 1f;

    private GameObject[] cubes;
    private Rigidbody[] cubesRigidbody;
    /// <summary>
    /// For each cube, the index of the waypoint it is heading for.
    /// </summary>
    private int[] cubesOffsetIndex;
    /// <summary>
    /// Index of the most recently spawned cube.
    /// </summary>
    private int firstCubeIndex;

    private void Start()
    {
        cubes = new GameObject[cubesNumber];
        cubesRigidbody = new Rigidbody[cubesNumber];
        for (int i = 0; i < cubesNumber; i++)
        {
            cubes[i] = Instantiate(cubePrefab);
            cubes[i].SetActive(false);
            cubes[i].transform.SetParent(transform);
            cubesRigidbody[i] = cubes[i].GetComponent<Rigidbody>();
        }
        cubesOffsetIndex = new int[cubesNumber];
        for (int i = 0; i < cubesNumber; i++)
        {
            cubesOffsetIndex[i] = 1;
        }

        cubes[0].SetActive(true);
        cubes[0].transform.position = transform.position + positionOffsets[0];
        firstCubeIndex = 0;

    }

    private void FixedUpdate()
    {
        for (int i = 0; i < cubesNumber; i++)
        {
            cubes[i].transform.position = Vector3.MoveTowards(cubes[i].transform.position, transform.position + positionOffsets[cubesOffsetIndex[i]], cubeSpeed * Time.deltaTime);
            if (cubes[i].transform.position == transform.position + positionOffsets[cubesOffsetIndex[i]])
            {
                // With three offsets a cube targets 1, then 2. The index then becomes 3, equal to
                // the length, so it resets to 0 and the cube hides.
                cubesOffsetIndex[i]++;
                if (cubesOffsetIndex[i] == positionOffsets.Length)
                {
                    cubesOffsetIndex[i] = 0;
                    cubes[i].SetActive(false);
                }
            }
        }

        if (Vector3.Distance(transform.position + positionOffsets[0], cubes[firstCubeIndex].transform.position) > cubesDistance)
        {
            // With cubesNumber 3 the spawn order is 0, 1, 2, 0.
            firstCubeIndex = (firstCubeIndex + 1) % cubesNumber;
            cubes[firstCubeIndex].SetActive(true);
            cubes[firstCubeIndex].transform.position = transform.position + positionOffsets[0];
            cubesOffsetIndex[firstCubeIndex] = 1;
        }
    }
}
