/*
 * Builds a splash screen with an audio source and two three-second logo movies, runs ten seconds,
 * then checks for a quit request, no loaded scene, a stopped Inked movie and no exceptions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Inked.Tests
{
    public class SplashScreenTests : GameTest
    {
        // The first scene: with the Steam client not running, the game quits at its Steam check.
        [Fact]
        public void SplashScreenQuitsWhenSteamRefusesTheLaunch()
        {
            GameObject splash = new GameObject("SplashScreen");
            splash.AddComponent<AudioSource>();
            SplashScreen screen = splash.AddComponent<SplashScreen>();
            screen.logoRevealInked = new GameObject("Inked").AddComponent<RawImage>();
            screen.logoRevealInked.texture = new MovieTexture("Inked", 3f);
            screen.logoRevealSOLVITIX = new GameObject("SOLVITIX").AddComponent<RawImage>();
            screen.logoRevealSOLVITIX.texture = new MovieTexture("SOLVITIX", 3f);

            // Ten seconds is longer than both three-second movies together.
            Engine.Run(10f);

            Assert.True(Engine.quitRequested);
            Assert.Empty(SceneManager.loadedScenes);
            // The Inked logo movie must not still be playing after the quit request.
            Assert.False(((MovieTexture)screen.logoRevealInked.texture).isPlaying);
            Assert.Empty(Engine.exceptions);
        }
    }
}
