/*
 * Spawns boulder spheres without end in a four-step cycle, one step per second. Each entry of faze
 * chooses which spawnPoint entries get a sphere, and every sphere is destroyed 10 seconds after it
 * appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boulders : MonoBehaviour
{
	public Transform[] spawnPoint;
	public GameObject sphere;
	
	private int faza;
	/// <summary>
	/// Digits name spawn points counted from 1: 1 spawns at index 0, 3 at index 2, 24 at indices 1
	/// and 3, and 1234 at all four, for 8 spheres per cycle.
	/// </summary>
	private int[] faze = { 1, 3, 24, 1234 };
	
	void Start()
	{
        StartCoroutine(SpawnSpheres());
    }

    void Update ()
	{
	}

    IEnumerator SpawnSpheres()
    {
        for (;;)
        {
            if (faze[faza] == 1)
            {
                GameObject temp = Instantiate(sphere, spawnPoint[0].position, Quaternion.Euler(0, 0, 0));
                Destroy(temp, 10);
            }
            else if (faze[faza] == 3)
            {
                GameObject temp = Instantiate(sphere, spawnPoint[2].position, Quaternion.Euler(0, 0, 0));
                // Clearing the clip silences a sphere. Only the single sphere of step 1 and the
                // index-3 sphere of step 24 keep theirs.
                temp.GetComponent<AudioSource>().clip = null;
                Destroy(temp, 10);
            }
            else if (faze[faza] == 24)
            {
                GameObject temp1 = Instantiate(sphere, spawnPoint[1].position, Quaternion.Euler(0, 0, 0));
                GameObject temp2 = Instantiate(sphere, spawnPoint[3].position, Quaternion.Euler(0, 0, 0));
                temp1.GetComponent<AudioSource>().clip = null;
                Destroy(temp1, 10);
                Destroy(temp2, 10);
            }
            else if (faze[faza] == 1234)
            {
                GameObject temp1 = Instantiate(sphere, spawnPoint[0].position, Quaternion.Euler(0, 0, 0));
                GameObject temp2 = Instantiate(sphere, spawnPoint[1].position, Quaternion.Euler(0, 0, 0));
                GameObject temp3 = Instantiate(sphere, spawnPoint[2].position, Quaternion.Euler(0, 0, 0));
                GameObject temp4 = Instantiate(sphere, spawnPoint[3].position, Quaternion.Euler(0, 0, 0));
                temp1.GetComponent<AudioSource>().clip = null;
                temp2.GetComponent<AudioSource>().clip = null;
                temp3.GetComponent<AudioSource>().clip = null;
                temp4.GetComponent<AudioSource>().clip = null;
                Destroy(temp1, 10);
                Destroy(temp2, 10);
                Destroy(temp3, 10);
                Destroy(temp4, 10);
            }

            // Wraps through 0 to 3, so the pattern repeats every four seconds. spawnPoint needs at
            // least four entries.
            faza = (faza + 1) % 4;
            
            yield return new WaitForSeconds(1.0f);
        }
    }
}
