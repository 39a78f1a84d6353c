/*
 * Tests for freeing caged birds and collecting secrets. Each test builds a small level and places
 * a cage or secret near Sam. It drives input through OpenCage, then checks the saved game state,
 * the secrets counter, Steam achievements and the objects linked to a cage. Penhen builds the cage
 * that every bird test uses. Level adds the Steam stats object, steps once, and only then marks
 * earlier birds as freed in RememberGameState.gameState.
 */
using Steamworks;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class CollectibleTests : GameTest
    {
        // A bird cage: a penhen behind a snap-on door that Sam slides up.
        private static SecretPenhen Penhen(Vector3 position, int index)
        {
            // The cage holds a Door child that carries a SnapOnDoor and a Hand transform. It also
            // holds a Penhen child whose Animator the release sets.
            GameObject cage = new GameObject("Cage");
            cage.transform.position = position;
            GameObject doorGo = World.Child(cage, "Door");
            doorGo.AddComponent<Rigidbody>().isKinematic = true;
            SnapOnDoor door = doorGo.AddComponent<SnapOnDoor>();
            door.useHandTransform = World.Child(doorGo, "Hand").transform;
            door.targetPosition = new Vector3(0f, 0f, -1f);
            door.finalPosOffset = new Vector3(0f, 2f, 0f);
            door.snapOffWhenDone = true;
            SecretPenhen penhen = cage.AddComponent<SecretPenhen>();
            penhen.door = door;
            // The index is the slot in gameState.penhenCollected that gets marked, so index 7 sets
            // penhenCollected[7].
            penhen.penhenGlobalIndex = index;
            penhen.penHenAnimator = World.Child(cage, "Penhen").AddComponent<Animator>();
            return penhen;
        }

        private static void OpenCage()
        {
            // The first Interact takes hold of the door. Four seconds of Move Vertical at 1 slide
            // it up, and the second Interact lets go. The final five seconds leave time for the
            // release.
            World.Tap("Interact");
            Engine.Step();
            World.HoldAxis("Move Vertical", 1f, 4f);
            World.Tap("Interact");
            Engine.Run(5f);
        }

        // A level with the Steam stats object, its first birds already freed.
        private static void Level(int birdsFreed)
        {
            World.Level();
            new GameObject("SteamStats").AddComponent<SteamStatsAndAchievements>();
            Engine.Step();
            // Birds 0 to birdsFreed-1 are marked straight in the state. So Level(4) followed by
            // freeing index 7 gives five birds.
            for (int i = 0; i < birdsFreed; i++)
            {
                RememberGameState.gameState.penhenCollected[i] = true;
            }
        }

        // Sam slides a cage door open: the fifth bird freed is marked and saved, the counter shows
        // five birds, and the first bird achievement is unlocked (not the second).
        [Fact]
        public void FreeingThePenhenSavesItShowsTheCounterAndUnlocksTheBirdAchievement()
        {
            // The Steam client is set as running before the level is built, so the stats object
            // starts with Steam available.
            SteamAPI.clientRunning = true;
            Level(4);
            SecretPenhen penhen = Penhen(new Vector3(0f, 0.5f, 1.5f), 7);
            Engine.Run(1f);

            OpenCage();

            Assert.True(penhen.IsDone());
            Assert.True(penhen.penHenAnimator.GetBool("release"));
            Assert.True(RememberGameState.gameState.penhenCollected[7]);
            // 4 earlier birds plus this one gives "5". That count reaches the first bird
            // achievement but not the second.
            Assert.Equal("5", Object.FindObjectOfType<InkedUISecretsCounter>().countText.text);
            Assert.True(World.Achieved(InkedAchievement.ACH_BIRDS_1));
            Assert.False(World.Achieved(InkedAchievement.ACH_BIRDS_2));

            // Clearing the in-memory state and loading again shows that penhenCollected[7] comes
            // back from the save.
            RememberGameState.gameState = null;
            Game.LoadGame();
            Object.FindObjectOfType<RememberGameState>().Load();
            Assert.True(RememberGameState.gameState.penhenCollected[7]);
            Assert.Equal(5, RememberGameState.CollectedPenhens());
            Assert.Empty(Engine.exceptions);
        }

        // The twentieth bird unlocks all three bird achievements, and only then does the final
        // flock (which hid the birds not yet freed) fly off when Sam comes to it.
        [Fact]
        public void TwentiethBirdUnlocksEveryBirdAchievementAndTheFinalFlockFlies()
        {
            SteamAPI.clientRunning = true;
            Level(19);
            GameObject flockGo = new GameObject("FinalFightPenhens");
            // Components added to an inactive object get Awake only when it is activated. This
            // lets triggerDimensions be set before FinalFightPenhens starts.
            flockGo.SetActive(false);
            flockGo.transform.position = new Vector3(10f, 0f, 0f);
            flockGo.AddComponent<Animator>();
            // There are 40 birds, and those past the freed count are hidden. With 19 freed, child
            // 18 shows, child 19 is hidden, and child 39 has no collider.
            for (int i = 0; i < 40; i++)
            {
                GameObject bird = World.Child(flockGo, "Bird" + i);
                bird.AddComponent<MeshRenderer>();
                bird.AddComponent<SphereCollider>();
            }
            FinalFightPenhens flock = flockGo.AddComponent<FinalFightPenhens>();
            flock.triggerDimensions = new Vector3(4f, 4f, 4f);
            flockGo.SetActive(true);
            SecretPenhen penhen = Penhen(new Vector3(0f, 0.5f, 1.5f), 19);
            Engine.Run(1f);
            Assert.False(flockGo.transform.GetChild(19).GetComponent<Renderer>().enabled);
            Assert.True(flockGo.transform.GetChild(18).GetComponent<Renderer>().enabled);
            Assert.False(flockGo.transform.GetChild(39).GetComponent<Collider>().enabled);

            // Before the twentieth bird, reaching the flock does not whistle it. Sam is then moved
            // back to the origin so he is at the cage again.
            Samuel.samuelTran.position = new Vector3(10f, 0f, 0f);
            Engine.Run(0.5f);
            Assert.False(flock.IsWhistled());
            Samuel.samuelTran.position = Vector3.zero;
            Engine.Run(0.5f);

            OpenCage();
            Assert.True(World.Achieved(InkedAchievement.ACH_BIRDS_1));
            Assert.True(World.Achieved(InkedAchievement.ACH_BIRDS_2));
            Assert.True(World.Achieved(InkedAchievement.ACH_BIRDS_3));

            Samuel.samuelTran.position = new Vector3(10f, 0f, 0f);
            Engine.Run(0.5f);
            Assert.True(flock.IsWhistled());
            Assert.True(flockGo.GetComponent<Animator>().GetBool("FlyToBridge"));
            Assert.Empty(Engine.exceptions);
        }

        // With Steam not running, freeing a bird still saves it but unlocks nothing.
        [Fact]
        public void FreeingABirdWithoutSteamUnlocksNothing()
        {
            Level(4);
            Penhen(new Vector3(0f, 0.5f, 1.5f), 4);
            Engine.Run(1f);

            OpenCage();
            Assert.Equal(5, RememberGameState.CollectedPenhens());
            // Steam is turned on only after the bird was freed. The achievement check then shows
            // that nothing was unlocked or queued while Steam was off.
            SteamAPI.clientRunning = true;
            SteamAPI.Init();
            Assert.False(World.Achieved(InkedAchievement.ACH_BIRDS_1));
            Assert.Empty(Engine.exceptions);
        }

        // The aqueduct's cage opens only once the bus has gone; a speaker bird flies out of its
        // cage when the door is open.
        [Fact]
        public void AqueductCageWaitsForTheBusAndSpeakerbirdFliesWhenFreed()
        {
            World.Level();
            SecretPenhen penhen = Penhen(new Vector3(0f, 0.5f, 1.5f), 0);
            // With canSnapOn false, the first Interact cannot take hold of the door, so the door
            // stays unsnapped.
            penhen.door.canSnapOn = false;
            GameObject bus = new GameObject("Bus");
            bus.transform.position = new Vector3(5f, 0f, 0f);
            AquaductBusPenhen aqueduct = new GameObject("AquaductBusPenhen").AddComponent<AquaductBusPenhen>();
            aqueduct.bus = bus;
            aqueduct.penhenDoor = penhen.door;
            GameObject birdGo = new GameObject("Speakerbird");
            birdGo.AddComponent<Animator>();
            SecretSpeakerbird speaker = penhen.gameObject.AddComponent<SecretSpeakerbird>();
            speaker.speakerBird = birdGo.AddComponent<Bird>();
            speaker.door = penhen.door;
            Engine.Run(1f);

            World.Tap("Interact");
            Engine.Run(0.5f);
            Assert.False(penhen.door.IsSnappedOn());

            // Moving the bus from x 5 to x 30 counts as the bus having gone, and the aqueduct then
            // allows the door to snap on.
            bus.transform.position = new Vector3(30f, 0f, 0f);
            Engine.Run(0.5f);
            Assert.True(penhen.door.canSnapOn);
            OpenCage();
            Assert.True(speaker.IsDone());
            Assert.True(birdGo.GetComponent<Animator>().GetBool("fly"));
            // A position away from the origin shows that the speaker bird has moved out.
            Assert.True(birdGo.transform.position != Vector3.zero);
            Assert.Empty(Engine.exceptions);
        }

        // Sam reaching a secret: after its reveal it is marked and saved and the counter shows
        // it; Interact translates it into the HUD's secret panel and Interact again closes it.
        [Fact]
        public void SecretRevealIsCollectedAndTranslatedWithInteract()
        {
            World.Level();
            // These give the shared prefabs object the translate icon, back icon and reveal
            // particle that the secret uses.
            InkedPrefabs.inkedPrefabs.translateIconPrefab = Engine.Prefab("TranslateIcon");
            InkedPrefabs.inkedPrefabs.backIconPrefab = Engine.Prefab("BackIcon");
            InkedPrefabs.inkedPrefabs.secretRevealParticlePrefab = Engine.Prefab("SecretRevealParticle");
            GameObject secretGo = new GameObject("Secret");
            secretGo.transform.position = new Vector3(0f, 0f, 5f);
            // The secret sits 5 units from Sam's start at the origin, so he collects it within the
            // first second without moving. The reveal then takes control from him.
            SecretReveal secret = secretGo.AddComponent<SecretReveal>();
            secret.secretTransform = World.Child(secretGo, "Stone").transform;
            secret.translateIconTransform = secret.secretTransform;
            secret.translateCameraTarget = secret.secretTransform;
            secret.useTranslation = true;
            secret.secretGlobalIndex = 3;
            secret.title1 = secretGo.AddComponent<SecretText>();
            secret.title1.SetLocalizedText("The Pen");
            Engine.Run(1f);
            Assert.True(secret.IsCollected());
            Assert.False(Samuel.samuelController.CanControl());

            // 17 seconds covers the reveal. Afterwards slot 3 of secretCollected is set, the
            // counter reads "1" and control returns.
            Engine.Run(17f);
            Assert.True(secret.IsDoneCollecting());
            Assert.True(RememberGameState.gameState.secretCollected[3]);
            Assert.Equal("1", Object.FindObjectOfType<InkedUISecretsCounter>().countText.text);
            Assert.True(Samuel.samuelController.CanControl());

            World.Tap("Interact");
            Engine.Step();
            Assert.True(secret.IsTranslated());
            Assert.True(Object.FindObjectOfType<InkedUI>().secretBackground.activeSelf);
            // The panel shows title1's text in the first child of its first child.
            Assert.Equal("The Pen", Object.FindObjectOfType<InkedUI>().secretBackground.transform.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Text>().text);

            Engine.Run(0.5f);
            World.Tap("Interact");
            Engine.Step();
            Assert.False(secret.IsTranslated());
            Assert.False(Object.FindObjectOfType<InkedUI>().secretBackground.activeSelf);
            Assert.Empty(Engine.exceptions);
        }
    }
}
