using UnityEngine;
using System.Collections;

public class IntroDrawingAnimation : MonoBehaviour
{
    public bool playAnimationOnStart;

    private void Start()
    {
        if (!playAnimationOnStart)
        {
            gameObject.SetActive(false);
            return;
        }

        StartCoroutine(StartIntro());
        Samuel.samuelController.CanControl(false);
        Samuel.SetSamuelVisible(false);
    }

    private void Update()
    {
        if (InkedInput.PauseButtonDown())
        {
            GetComponent<Animator>().SetTrigger("End");
            GetComponent<AudioSource>().Stop();
            GetComponent<AudioSource>().clip = null;
            EnableSamuel();
        }
    }

    private IEnumerator StartIntro()
    {
        yield return new WaitForSeconds(3);
        CameraFollow.cameraFollow.SetCameraSize(7);
        yield return new WaitForSeconds(2);
        GetComponent<Animator>().SetTrigger("Start");
        yield return new WaitForSeconds(10);
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(55);
    }

    public void EnableSamuel()
    {
        Samuel.samuelController.CanControl(true);
        Samuel.SetSamuelVisible(true);
        CameraFollow.cameraFollow.ResetCameraSize();
    }
}
