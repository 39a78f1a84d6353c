/*
 * Saves a numbered screenshot each time G is pressed.
 */
using UnityEngine;

public class ScreenshotCapture : MonoBehaviour
{
    int num;

    /// <summary>
    /// Supersize factor; a value of 2 saves at twice the screen resolution.
    /// </summary>
    public int size = 1;
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.G))
        {
            string path = "InkedScreenshot" + num + ".png";
            num++;
            Application.CaptureScreenshot(path, size);
        }
    }
}
