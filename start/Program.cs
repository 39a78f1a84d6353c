// The start: Unity launches Inked with its first scene, whose one object holds the SplashScreen,
// its two logo RawImages (the logo movies are not in the project: blank MovieTextures) and an
// AudioSource. This builds that object, runs the player loop until the game quits or loads
// another scene, and says what happened.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        Engine.echoLog = true;
        SceneManager.LoadScene("SplashScreen");
        Engine.Step();

        GameObject splash = new GameObject("SplashScreen");
        splash.AddComponent<AudioSource>();
        SplashScreen screen = splash.AddComponent<SplashScreen>();
        screen.logoRevealInked = Logo(splash, "LogoRevealInked");
        screen.logoRevealSOLVITIX = Logo(splash, "LogoRevealSOLVITIX");

        const float limitSeconds = 60f;
        bool ended = Engine.RunUntil(() => Engine.quitRequested || SceneManager.GetActiveScene().name != "SplashScreen", limitSeconds);

        foreach (Exception e in Engine.exceptions)
        {
            Console.WriteLine("Exception: " + e.Message);
        }
        if (Engine.quitRequested)
        {
            Console.WriteLine(string.Format("The game quit after {0:F2} s: Steam refused the launch (the Steam client is not running, so RestartAppIfNecessary answered true).", Time.realtimeSinceStartup));
            return 0;
        }
        if (ended)
        {
            Console.WriteLine("The game loaded the scene \"" + SceneManager.GetActiveScene().name + "\".");
            return 0;
        }
        Console.WriteLine("The game was still running after " + limitSeconds + " s.");
        return 1;
    }

    private static RawImage Logo(GameObject parent, string name)
    {
        GameObject logo = new GameObject(name);
        logo.transform.SetParent(parent.transform, false);
        RawImage image = logo.AddComponent<RawImage>();
        image.texture = new MovieTexture(name, 3f);
        image.enabled = false;
        return image;
    }
}
