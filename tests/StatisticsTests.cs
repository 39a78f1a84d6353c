using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Inked.Tests
{
    public class StatisticsTests : GameTest
    {
        // The level "Valley" with a statistics master holding two puzzles along z: "Bridge"
        // entered at 0 and solved at 20, "Gate" entered at 40 and solved at 60.
        private static void Level()
        {
            SceneManager.LoadScene("Valley");
            // The load takes effect over frames, so this waits up to a second for it.
            Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Valley", 1f);
            World.Level();
            // Sam starts at z -20, outside both puzzles' enter boxes.
            Samuel.samuelTran.position = new Vector3(0f, 0f, -20f);
            GameObject master = new GameObject("StatisticsMaster");
            master.AddComponent<StatisticsMaster>();
            foreach (string name in new[] { "Bridge", "Gate" })
            {
                GameObject child = World.Child(master, name);
                child.transform.position = new Vector3(0f, 0f, name == "Bridge" ? 0f : 40f);
                StatisticsPuzzle puzzle = child.AddComponent<StatisticsPuzzle>();
                puzzle.puzzleName = name;
                puzzle.triggerEnterDimensions = new Vector3(4f, 4f, 4f);
                puzzle.triggerExitCenter = new Vector3(0f, 0f, 20f);
                puzzle.triggerExitDimensions = new Vector3(4f, 4f, 4f);
            }
        }

        private static void WalkTo(float z, float seconds)
        {
            // Sam is placed at the spot directly and left there, so each call is an enter, a stay
            // or a leave.
            Samuel.samuelTran.position = new Vector3(0f, 0f, z);
            Engine.Run(seconds);
        }

        private static string Line(string puzzleName)
        {
            string text = File.ReadAllText(Path.Combine(Engine.persistentDataPath, "statistics - Valley.txt"));
            return text.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Single(line => line.StartsWith(puzzleName + " "));
        }

        // Sam solves the bridge about nine seconds after entering it, walks into the gate and leaves
        // the level: as the next scene loads, "statistics - Valley.txt" lists the bridge played once
        // in its time and the gate exited once. In the next session he walks into the gate again and
        // quits the game: it is written again, with a second exit.
        [Fact]
        public void LeavingTheLevelWritesItsPuzzleStatistics()
        {
            string saves = Engine.persistentDataPath;
            Level();
            // 1.5 seconds for the level to start up before Sam moves.
            Engine.Run(1.5f);
            WalkTo(0f, 1f);
            WalkTo(10f, 8f);
            WalkTo(20f, 2f);
            WalkTo(40f, 2f);
            // Nothing is written while the level is still running.
            Assert.False(File.Exists(Path.Combine(saves, "statistics - Valley.txt")));

            SceneManager.LoadScene("Desert");
            // One step for the scene change to write the file.
            Engine.Step();
            // The solve time is read back in whole seconds. 8 to 10 fits the 1 + 8 seconds from
            // entering at z 0 to reaching z 20.
            int time = (int)PlayerPrefs.GetFloat("StatisticsPuzzleTimeBridge", 0f);
            Assert.InRange(time, 8, 10);
            Assert.Contains("Times played: 1  , Average time to solve: " + time + " ", Line("Bridge"));
            Assert.Contains("Times exited: 0 ", Line("Bridge"));
            Assert.Contains("Times exited: 1 ", Line("Gate"));

            // Reset starts a new session and clears the data path, so the path is set back to keep
            // the first session's file.
            Engine.Reset();
            Engine.persistentDataPath = saves;
            Level();
            Engine.Run(1.5f);
            WalkTo(40f, 2f);
            Application.Quit();
            Assert.Contains("Times exited: 2 ", Line("Gate"));
            // Total time carries over from the first session, since the bridge is not played
            // again.
            Assert.Contains("Total time: " + time + " ", Line("Bridge"));
            Assert.Empty(Engine.exceptions);
        }
    }
}
