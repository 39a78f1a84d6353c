/*
 * Shows a rotating hint while the scene named in the saved game state loads asynchronously and
 * replaces this one. Start resets the menu flags and the time scale, then starts the hint cycle.
 * It turns the stored enum name into a scene file name through LoadLevelInBackground's name table.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    public GameObject[] hints;
    /// <summary>
    /// Static, so the rotation carries on from where the previous visit to this scene stopped.
    /// </summary>
    static int hintIndex = 0;

    void Start()
    {
        // WaitForSeconds in the hint loop runs on scaled time, so a time scale left at zero would
        // freeze the hints.
        Time.timeScale = 1;

        if (InkedUIMenu.isChapterSelect)
        {
            InkedUIMenu.isChapterSelect = false;
            InkedUIMenu.isMainMenu = false;
        }
        else
        {
            InkedUIMenu.isMainMenu = true;
        }

        StartCoroutine(HintChange());

        string currentSceneString = RememberGameState.gameState.currentSceneName;
        // The stored value is an InkedScene member name, not a file name; Enum.Parse throws if it
        // matches no member.
        LoadLevelInBackground.InkedScene nextScene = (LoadLevelInBackground.InkedScene)System.Enum.Parse(typeof(LoadLevelInBackground.InkedScene), currentSceneString);
        string nextLevel = LoadLevelInBackground.inkedSceneNames[(int)nextScene];

        AsyncOperation async = SceneManager.LoadSceneAsync(nextLevel, LoadSceneMode.Single);
        async.allowSceneActivation = true;
    }

	IEnumerator HintChange()
    {
        for (int i = 0; i < hints.Length; i++)
        {
            hints[i].SetActive(false);
        }

        if (hintIndex < 0)
        {
            hintIndex = 0;
        }

        if (hintIndex > hints.Length - 1)
        {
            hintIndex = hints.Length - 1;
        }

        while (true)
        {
            for (int i = 0; i < hints.Length; i++)
            {
                hints[i].SetActive(false);
            }

            hints[hintIndex].SetActive(true);

            hintIndex = (hintIndex + 1) % hints.Length;

            yield return new WaitForSeconds(5);
        }
    }
}
