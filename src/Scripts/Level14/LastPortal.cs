/*
 * Loads the scene named Loading as soon as an object tagged Player enters this trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LastPortal : MonoBehaviour
{
	private void OnTriggerEnter(Collider collision)
	{
		if (collision.gameObject.tag.Equals("Player"))
		{
            SceneManager.LoadScene("Loading");
        }
	}
}
