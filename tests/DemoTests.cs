using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Inked.Tests
{
    public class DemoTests : GameTest
    {
        // Every level holds an InkedDemo, set as the build is (a demo or the full game); the
        // "DemoEnd" scene holds Sam and the demo end screen with its purchase button.
        private static void Build(bool isDemo)
        {
            // Each scene load runs this builder with the scene's name.
            Engine.sceneBuilder = scene =>
            {
                World.Level();
                if (scene == "DemoEnd")
                {
                    // A UI object needs a RectTransform.
                    GameObject ui = new GameObject("DemoEndUI", typeof(RectTransform));
                    InkedDemoEndUI demoEnd = ui.AddComponent<InkedDemoEndUI>();
                    GameObject purchase = World.Child(ui, "Purchase");
                    purchase.AddComponent<Image>();
                    // The click is wired to the end screen's handler, as the scene's button would
                    // be.
                    purchase.AddComponent<Button>().onClick.AddListener(demoEnd.OnPurchaseButtonClick);
                }
                else
                {
                    new GameObject("InkedDemo").AddComponent<InkedDemo>().isDemo = isDemo;
                }
            };
        }

        private static string Level(LoadLevelInBackground.InkedScene scene)
        {
            return LoadLevelInBackground.inkedSceneNames[(int)scene];
        }

        private static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            // Half a second lets a loaded level run and, in the demo, send the player on to
            // DemoEnd.
            Engine.Run(0.5f);
        }

        // In the demo the first five levels play; the sixth sends the player to the demo end.
        // The full game plays it.
        [Fact]
        public void DemoSendsLevelsPastTheFifthToDemoEnd()
        {
            Build(true);
            Load(Level(LoadLevelInBackground.InkedScene.Act1Gauntlet));
            Assert.True(InkedDemo.IsDemo());
            Load(Level(LoadLevelInBackground.InkedScene.Act2Underground));
            // The sixth level is still loaded first and DemoEnd follows it, so the redirect
            // happens from inside that level.
            Assert.Equal(new[] { Level(LoadLevelInBackground.InkedScene.Act1Gauntlet), Level(LoadLevelInBackground.InkedScene.Act2Underground), "DemoEnd" }, SceneManager.loadedScenes);

            // A fresh engine, so the full build's loads are listed alone.
            Engine.Reset();
            Build(false);
            Load(Level(LoadLevelInBackground.InkedScene.Act2Underground));
            Assert.False(InkedDemo.IsDemo());
            Assert.Equal(new[] { Level(LoadLevelInBackground.InkedScene.Act2Underground) }, SceneManager.loadedScenes);
            Assert.Empty(Engine.exceptions);
        }

        // The demo end holds Sam still whatever the player presses; without Steam the purchase
        // button asks for nothing and the game stays where it is.
        [Fact]
        public void DemoEndKeepsSamStillAndCannotPurchaseWithoutSteam()
        {
            Build(true);
            Load("DemoEnd");
            // A second of holding right moves Sam less than 0.01 on x.
            World.HoldAxis("Move Horizontal", 1f, 1f);
            Assert.False(Samuel.samuelController.CanControl());
            Assert.False(Samuel.samuelController.CanDraw());
            Assert.InRange(Samuel.samuelTran.position.x, -0.01f, 0.01f);

            Object.FindObjectOfType<Button>().Click();
            Engine.Run(1f);
            // No store request was made.
            Assert.Empty(SteamFriends.storeRequests);
            Assert.Equal(new[] { "DemoEnd" }, SceneManager.loadedScenes);
            Assert.False(Samuel.samuelController.CanControl());
            Assert.Empty(Engine.exceptions);
        }

        // With the Steam client running, the button only opens the store page in the overlay:
        // nothing is bought and the demo end stays.
        [Fact]
        public void DemoEndPurchaseOpensTheStoreThroughSteam()
        {
            SteamAPI.clientRunning = true;
            Build(true);
            Load("DemoEnd");
            Object.FindObjectOfType<Button>().Click();
            Engine.Run(1f);

            // Exactly one request, which adds the game to the cart and shows it.
            Assert.Equal(EOverlayToStoreFlag.k_EOverlayToStoreFlag_AddToCartAndShow, SteamFriends.storeRequests.Single().Value);
            Assert.Equal(new[] { "DemoEnd" }, SceneManager.loadedScenes);
            Assert.False(Samuel.samuelController.CanControl());
            Assert.Empty(Engine.exceptions);
        }
    }
}
