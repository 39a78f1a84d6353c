using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class DevToolsTests : GameTest
    {
        /// <summary>
        /// One tap per frame: two presses in a row must each get their own step, or the capture
        /// could see only one.
        /// </summary>
        private static void PressG()
        {
            World.TapKey(KeyCode.G);
            Engine.Step();
        }

        // The width and height in a PNG file's header.
        private static int[] PngSize(string path)
        {
            byte[] png = File.ReadAllBytes(path);
            // PNG stores the IHDR width and height big-endian at bytes 16 to 23, after the 8-byte
            // signature and the chunk's length and type. For example, bytes 00 00 07 80 give 1920.
            int width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
            int height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
            return new[] { width, height };
        }

        // Each press of G writes the next numbered screenshot beside the game (the working
        // folder), at the screen's size times the capture's size.
        [Fact]
        public void ScreenshotCaptureWritesNumberedScreenshotsOnG()
        {
            string previous = Directory.GetCurrentDirectory();
            // Screenshots go to the working folder, so it is pointed at a writable one here. The
            // finally block puts it back so other tests keep theirs.
            Directory.SetCurrentDirectory(Application.persistentDataPath);
            try
            {
                ScreenshotCapture capture = new GameObject("ScreenshotCapture").AddComponent<ScreenshotCapture>();
                capture.size = 2;
                // Without a press nothing is written, even after a tenth of a second of frames.
                Engine.Run(0.1f);
                Assert.False(File.Exists("InkedScreenshot0.png"));

                PressG();
                PressG();
                Engine.Run(0.1f);
                // With size 2 an 800 x 600 screen gives a 1600 x 1200 file. The second press gets
                // the next number, and a third file would mean a press was counted twice.
                Assert.Equal(new[] { 2 * Screen.width, 2 * Screen.height }, PngSize("InkedScreenshot0.png"));
                Assert.True(File.Exists("InkedScreenshot1.png"));
                Assert.False(File.Exists("InkedScreenshot2.png"));
                Assert.Empty(Engine.exceptions);
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }

        // PrintObjectsWithTag logs the names of the objects with the tag asked for, or with its
        // own tag when none is asked for.
        [Fact]
        public void PrintObjectsWithTagLogsTheTaggedObjects()
        {
            GameObject sam = new GameObject("Samuel");
            sam.tag = "Player";
            GameObject floor = new GameObject("Floor");
            floor.tag = "Floor";
            new GameObject("Printer").AddComponent<PrintObjectsWithTag>().printTag = "Player";
            GameObject ownTag = new GameObject("FloorPrinter");
            ownTag.tag = "Floor";
            ownTag.AddComponent<PrintObjectsWithTag>();
            Engine.Step();

            // Exactly once: only the "Player" printer logs Samuel. The printer with its own tag
            // logs the two Floor-tagged objects, and the total of three rules out anything else.
            Assert.Equal(1, Engine.log.FindAll(line => line == "Log: Samuel").Count);
            Assert.Contains("Log: Floor", Engine.log);
            Assert.Contains("Log: FloorPrinter", Engine.log);
            Assert.Equal(3, Engine.log.Count);
            Assert.Empty(Engine.exceptions);
        }

        // The spawn capsule (a marker seen only in the editor) hides itself when the level starts;
        // the cherry test drives its animator's parameters along its curves.
        [Fact]
        public void SpawnCapsuleHidesAndCherryTestAnimates()
        {
            GameObject capsule = new GameObject("SpawnCapsule");
            MeshRenderer capsuleRenderer = capsule.AddComponent<MeshRenderer>();
            capsule.AddComponent<SpawnCapsule>();
            GameObject cherry = new GameObject("Cherry");
            Animator animator = cherry.AddComponent<Animator>();
            CherryTest test = cherry.AddComponent<CherryTest>();
            test.upDown = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(2f, 1f));
            test.leftRight = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
            test.leftRightScale = 0.5f;
            Engine.Run(1f);

            Assert.False(capsuleRenderer.enabled);
            Assert.InRange(animator.GetFloat("upDown"), 0.49f, 0.51f);
            Assert.InRange(animator.GetFloat("leftRight"), 0.49f, 0.51f);
            Assert.Empty(Engine.exceptions);
        }

        // SteamTest logs the player's Steam name only when Steam runs.
        [Fact]
        public void SteamTestLogsThePlayerNameOnlyWithSteam()
        {
            new GameObject("SteamTest").AddComponent<SteamTest>();
            Engine.Step();
            Assert.DoesNotContain("Log: Player", Engine.log);

            // Reset clears the log, so the second check sees only the run with Steam.
            Engine.Reset();
            // Set after the Reset and before the component is made, so this one starts with Steam
            // running.
            SteamAPI.clientRunning = true;
            new GameObject("SteamTest").AddComponent<SteamTest>();
            Engine.Step();
            Assert.Contains("Log: Player", Engine.log);
            Assert.Empty(Engine.exceptions);
        }
    }
}
