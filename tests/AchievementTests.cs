using Steamworks;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class AchievementTests : GameTest
    {
        // A level with the Steam stats object and the achievement counters, loaded.
        private static void Level(bool steamRunning)
        {
            // Set ahead of the level and the Steam stats object so that everything created below
            // starts with this value.
            SteamAPI.clientRunning = steamRunning;
            World.Level();
            new GameObject("SteamStats").AddComponent<SteamStatsAndAchievements>();
            RememberAchievements achievements = new GameObject("RememberAchievements").AddComponent<RememberAchievements>();
            achievements.isGlobal = true;
            achievements.id = 3;
            // One frame lets the level's components start before a test adds its areas.
            Engine.Step();
        }

        private static T Area<T>(Vector3 position) where T : MonoBehaviour
        {
            GameObject area = new GameObject(typeof(T).Name);
            area.transform.position = position;
            return area.AddComponent<T>();
        }

        // Sam walking into an achievement area unlocks its achievement in Steam's user stats;
        // the gauntlet's start unlocks the progression ones.
        [Fact]
        public void AchievementAreaAndGauntletStartUnlockWithSteamRunning()
        {
            Level(true);
            Area<AchievementArea>(new Vector3(0f, 0f, 20f)).achievement = InkedAchievement.ACH_INKEDU;
            Area<GauntletStart>(Vector3.zero);
            // Half a second with Sam away from the area at z 20: nothing may be unlocked yet.
            Engine.Run(0.5f);
            Assert.False(World.Achieved(InkedAchievement.ACH_INKEDU));
            Assert.False(World.Achieved(InkedAchievement.ACH_PROGRESSION_1));

            Samuel.samuelTran.position = new Vector3(0f, 0f, 20f);
            Engine.Run(1f);
            Assert.True(World.Achieved(InkedAchievement.ACH_INKEDU));
            Assert.True(World.Achieved(InkedAchievement.ACH_PROGRESSION_1));
            // The gauntlet's start unlocks the progression achievements only up to the third. The
            // fourth and the unrelated bird one stay locked.
            Assert.True(World.Achieved(InkedAchievement.ACH_PROGRESSION_3));
            Assert.False(World.Achieved(InkedAchievement.ACH_PROGRESSION_4));
            Assert.False(World.Achieved(InkedAchievement.ACH_BIRDS_1));
            Assert.Empty(Engine.exceptions);
        }

        // While Steam is not running, UnlockAchievement does nothing.
        [Fact]
        public void NothingIsUnlockedWhileSteamIsNotRunning()
        {
            Level(false);
            Area<AchievementArea>(Vector3.zero).achievement = InkedAchievement.ACH_INKEDU;
            Engine.Run(1f);
            // Steam is turned on only to read the stats back. The unlock attempted while it was
            // off must have left nothing stored.
            SteamAPI.clientRunning = true;
            SteamAPI.Init();
            Assert.False(World.Achieved(InkedAchievement.ACH_INKEDU));
            Assert.Empty(Engine.exceptions);
        }

        // A level with the water slide's area at z 20 and the ice ramp's at z -20.
        private static void SlidesLevel()
        {
            Level(true);
            Area<WaterSlideAchievement>(new Vector3(0f, 0f, 20f));
            Area<IceRampAchievement>(new Vector3(0f, 0f, -20f));
            Engine.Step();
        }

        // Sam runs through the water slide's area and the ice ramp's, once each.
        private static void RunThroughTheSlides()
        {
            // Sam steps back to z 0 between the two areas, so each area sees exactly one entry per
            // call.
            foreach (float z in new[] { 20f, 0f, -20f, 0f })
            {
                Samuel.samuelTran.position = new Vector3(0f, 0f, z);
                Engine.Run(0.2f);
            }
        }

        // The water slide and the ice ramp count Sam's runs through their areas; the counts are
        // saved and loaded again with the next session, and the third run unlocks the achievement.
        [Fact]
        public void SlideCountersSurviveSavingAndTheThirdRunUnlocks()
        {
            // Kept so the second session, after Engine.Reset, reads the save files the first one
            // wrote.
            string saves = Engine.persistentDataPath;
            SlidesLevel();
            for (int run = 0; run < 2; run++)
            {
                RunThroughTheSlides();
            }
            // Two runs count 2, one short of the third run that unlocks.
            Assert.Equal(2, RememberAchievements.achievementsData.waterSlideCount);
            Assert.False(World.Achieved(InkedAchievement.ACH_SKILL_3));

            Engine.Reset();
            // Put back after the reset so the new session loads the first session's saves.
            Engine.persistentDataPath = saves;
            SlidesLevel();
            // Both counts come back from the save, not from a fresh start.
            Assert.Equal(2, RememberAchievements.achievementsData.waterSlideCount);
            Assert.Equal(2, RememberAchievements.achievementsData.iceRampCount);
            RunThroughTheSlides();
            // The third run unlocks both slides' achievements.
            Assert.True(World.Achieved(InkedAchievement.ACH_SKILL_3));
            Assert.True(World.Achieved(InkedAchievement.ACH_SKILL_5));
            Assert.Empty(Engine.exceptions);
        }

        // Sam surfs with Interact on a board: the board is marked used, and the fifth board used
        // unlocks the surf achievement.
        [Fact]
        public void SurfingTheFifthBoardUnlocksTheSurfAchievement()
        {
            Level(true);
            // Boards 0 to 3 are marked as already used, so this board, index 4, is the fifth.
            for (int i = 0; i < 4; i++)
            {
                RememberAchievements.achievementsData.surfboardUsed[i] = true;
            }
            GameObject surfGo = new GameObject("Surfboard");
            surfGo.AddComponent<Animator>();
            Surfboard surfboard = surfGo.AddComponent<Surfboard>();
            surfboard.id = 10;
            surfboard.triggerDimensions = new Vector3(2f, 2f, 2f);
            surfboard.dummySamuelMainTransform = World.Child(surfGo, "DummySam").transform;
            surfboard.dummySurfboardTransform = World.Child(surfGo, "DummyBoard").transform;
            surfboard.dummySurfboardTransform.localPosition = new Vector3(0f, 0f, 1f);
            surfboard.dummyObjects = new GameObject[0];
            surfboard.animationDuration = 1f;
            surfboard.surfBoard = new GameObject("Board");
            // Kinematic, so gravity does not move the board.
            surfboard.surfBoard.AddComponent<Rigidbody>().isKinematic = true;
            surfboard.surfDirection = new Vector3(0f, 0f, 5f);
            surfboard.endTriggerPosition = new Vector3(0f, 0f, 10f);
            surfboard.endTriggerDimensions = new Vector3(4f, 4f, 4f);
            surfboard.achievementIndex = 4;
            Engine.Run(0.5f);

            World.Tap("Interact");
            // Six seconds cover the 1 s animation and the ride at 5 units a second toward the end
            // trigger at z 10, about 2 s.
            Engine.Run(6f);

            Assert.True(surfboard.IsDone());
            Assert.True(RememberAchievements.achievementsData.surfboardUsed[4]);
            Assert.True(World.Achieved(InkedAchievement.ACH_SKILL_1));
            // Sam has ridden with the board toward the end trigger, not stayed at the start.
            Assert.True(Samuel.samuelTran.position.z > 7f);
            Assert.Empty(Engine.exceptions);
        }
    }
}
