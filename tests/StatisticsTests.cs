using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Inked.Tests
{
    public class StatisticsTests : GameTest
    {
        // The level "Valley" with a statistics master holding one puzzle: its enter area at the
        // origin, its exit area 20 ahead.
        private static StatisticsMaster Level()
        {
            SceneManager.LoadScene("Valley");
            Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Valley", 1f);
            World.Level();
            Samuel.samuelTran.position = new Vector3(0f, 0f, -20f);
            StatisticsMaster master = new GameObject("StatisticsMaster").AddComponent<StatisticsMaster>();
            StatisticsPuzzle puzzle = World.Child(master.gameObject, "Puzzle").AddComponent<StatisticsPuzzle>();
            puzzle.puzzleName = "Bridge";
            puzzle.triggerEnterDimensions = new Vector3(4f, 4f, 4f);
            puzzle.triggerExitCenter = new Vector3(0f, 0f, 20f);
            puzzle.triggerExitDimensions = new Vector3(4f, 4f, 4f);
            return master;
        }

        // Sam enters the puzzle and solves it ten seconds later: one play and its time are kept in
        // PlayerPrefs. In the next session he enters and leaves the level unsolved: saving the
        // statistics counts the exit and writes the puzzle's line to "statistics - Valley.txt".
        [Fact]
        public void PuzzlePlaysTimesAndExitsAreCountedAndWritten()
        {
            string saves = Engine.persistentDataPath;
            Level();
            Engine.Run(1.5f);
            Samuel.samuelTran.position = Vector3.zero;
            Engine.Run(1f);
            Samuel.samuelTran.position = new Vector3(0f, 0f, 10f);
            Engine.Run(8f);
            Samuel.samuelTran.position = new Vector3(0f, 0f, 20f);
            Engine.Run(2f);
            Assert.Equal(1, PlayerPrefs.GetInt("StatisticsPuzzlePlaysBridge", 0));
            float time = PlayerPrefs.GetFloat("StatisticsPuzzleTimeBridge", 0f);
            Assert.InRange(time, 8f, 11f);

            Engine.Reset();
            Engine.persistentDataPath = saves;
            StatisticsMaster master = Level();
            Engine.Run(1.5f);
            Samuel.samuelTran.position = Vector3.zero;
            Engine.Run(3f);
            master.SaveStatistics();

            Assert.Equal(1, PlayerPrefs.GetInt("StatisticsPuzzleExitBridge", 0));
            string text = File.ReadAllText(Path.Combine(saves, "statistics - Valley.txt"));
            Assert.Contains("Bridge", text);
            Assert.Contains("Times played: 1 ", text);
            Assert.Contains("Total time: " + (int)time + " ", text);
            Assert.Contains("Times exited: 1 ", text);
            Assert.Empty(Engine.exceptions);
        }
    }
}
