using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class Act3Tests : GameTest
    {
        // A belt 4 long (x) whose top is at y 0.5, carrying along +x at 1 unit a second.
        private static ConveyorBelt Belt(Vector3 center)
        {
            GameObject belt = new GameObject("ConveyorBelt");
            // Kept inactive while the fields are set, so the belt's Awake and OnEnable run only at
            // SetActive(true) with them in place.
            belt.SetActive(false);
            belt.transform.position = center;
            // With the centre at y 0.25, the belt spans x -2 to 2, z 9 to 11, and has its top at y
            // 0.5.
            belt.transform.localScale = new Vector3(4f, 0.5f, 2f);
            belt.AddComponent<BoxCollider>();
            ConveyorBelt conveyorBelt = belt.AddComponent<ConveyorBelt>();
            conveyorBelt.beltDirection = Vector3.right;
            conveyorBelt.isWorking = true;
            conveyorBelt.myRenderer = belt.AddComponent<MeshRenderer>();
            belt.SetActive(true);
            return conveyorBelt;
        }

        // The downhill slope from z 10 to z 30: Sam slides down it with the camera tilted and the
        // paper tilted by the Creator; loose bodies on the slope are pushed downhill.
        [Fact]
        public void DownhillTiltsTheCameraOnEntryAndIsDoneOnLeaving()
        {
            World.Level();
            Animator arms = World.CreatorArms().GetComponent<Animator>();
            GameObject slope = new GameObject("Downhill");
            // Inactive until the puzzle's fields are set. The same holds for the balloon puzzle
            // and the factory line below.
            slope.SetActive(false);
            DownhillPuzzle puzzle = slope.AddComponent<DownhillPuzzle>();
            puzzle.triggerPosition = new Vector3(0f, 0.5f, 20f);
            // The trigger spans z 10 to 30 and x -3 to 3. The force area is 20 wide, so it also
            // covers the box at x 8.
            puzzle.triggerDimensions = new Vector3(6f, 4f, 20f);
            puzzle.forceAreaPosition = new Vector3(0f, 0.5f, 20f);
            puzzle.forceAreaDimensions = new Vector3(20f, 4f, 20f);
            puzzle.busSpawnTransform = World.Child(slope, "BusSpawns").transform;
            slope.SetActive(true);
            Rigidbody box = World.Body("Box", new Vector3(8f, 1f, 15f));
            Transform camera = CameraFollow.mainCamera.transform;
            Vector3 startAngles = camera.eulerAngles;
            // Before Sam enters, nothing pushes the box.
            Engine.Run(2.5f);
            Assert.Equal(Vector3.zero, box.velocity);

            Samuel.samuelTran.position = new Vector3(0f, 0f, 10.5f);
            Engine.Step();
            // The slope limit is -1 while Sam slides. It goes back to 30 when the puzzle is done.
            Assert.Equal(-1f, Samuel.samuelController.maxSlopeAngle);
            Assert.True(arms.GetBool("PaperTiltCW"));
            // The camera rolls 30 degrees about z.
            Assert.True(Engine.RunUntil(() => camera.eulerAngles == startAngles + new Vector3(0f, 0f, 30f), 2.5f));
            Assert.True(Samuel.samuelTran.position.z > 15f);
            Assert.True(box.velocity.z > 5f);
            Assert.False(puzzle.IsDone());

            Assert.True(Engine.RunUntil(() => puzzle.IsDone(), 3f));
            Assert.True(Samuel.samuelTran.position.z > 30f);
            Assert.Equal(30f, Samuel.samuelController.maxSlopeAngle);
            Assert.True(arms.GetBool("PaperTiltCCW"));
            Assert.True(Engine.RunUntil(() => camera.eulerAngles == startAngles, 2.5f));
            // Once the puzzle is done Sam is no longer pushed, so z holds to one decimal over the
            // next second.
            float z = Samuel.samuelTran.position.z;
            Engine.Run(1f);
            Assert.Equal(z, Samuel.samuelTran.position.z, 1);
            Assert.Empty(Engine.exceptions);
        }

        // The balloon at z 10: its burner (two fire positions) is lit from a fire beside it; the
        // basket is the trigger.
        [Fact]
        public void BalloonRisesOnceTheBurnerIsAllBurningWithSamAboard()
        {
            World.Level();
            World.DesertFirePrefab();
            // The burner has two fire positions, 2 above the balloon's spot at z 10.
            BurnableObject burnable = World.Burnable(new Vector3(0f, 2f, 10f), 2);

            GameObject balloon = new GameObject("Balloon");
            balloon.transform.position = new Vector3(0f, 0f, 10f);
            balloon.AddComponent<Rigidbody>().isKinematic = true;
            SwitchableDoor rise = balloon.AddComponent<SwitchableDoor>();
            rise.finalPosition = new Vector3(0f, 20f, 0f);
            GameObject basketDoor = World.Child(balloon, "BasketDoor");
            GameObject puzzleObject = new GameObject("BalloonPuzzle");
            puzzleObject.SetActive(false);
            puzzleObject.transform.position = new Vector3(0f, 0f, 10f);
            BalloonPuzzle puzzle = puzzleObject.AddComponent<BalloonPuzzle>();
            puzzle.triggerPosition = new Vector3(0f, 0.5f, 0f);
            puzzle.triggerDimensions = new Vector3(3f, 3f, 3f);
            puzzle.burnableFire = burnable;
            puzzle.balloon = rise;
            puzzle.balloonDoor = basketDoor.AddComponent<BoxCollider>();
            puzzleObject.SetActive(true);
            Engine.Run(1f);

            // aboard, the burner cold
            Samuel.samuelTran.position = new Vector3(0f, 0f, 10f);
            Engine.Run(2f);
            // Sam is aboard, but the burner is cold: the balloon stays.
            Assert.True(rise.IsAtStart());

            // off the balloon, the burner lit
            Samuel.samuelTran.position = new Vector3(0f, 0f, 5f);
            // The campfire at x -1 is beside the burner, so it lights it.
            World.Campfire(new Vector3(-1f, 2f, 10f));
            Assert.True(Engine.RunUntil(() => burnable.IsAllBurning(), 5f));
            Engine.Run(1f);
            Assert.True(rise.IsAtStart());

            // aboard: up it goes
            Samuel.samuelTran.position = new Vector3(0f, 0f, 10f);
            // The rise starts on the first frame in which Sam is aboard and the burner is all
            // burning.
            Engine.Step();
            Assert.True(rise.IsOpen());
            Assert.False(Samuel.samuelController.CanControl());
            Engine.Run(4.5f);
            // The basket door stays for the rise and is switched off between 4.5 s and 5.5 s.
            Assert.True(basketDoor.activeSelf);
            Engine.Run(1f);
            Assert.False(basketDoor.activeSelf);
            // The start (0, 0, 10) plus finalPosition (0, 20, 0).
            Assert.Equal(new Vector3(0f, 20f, 10f), balloon.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        // The factory line: cubes enter at the first point, travel along the points at their
        // speed and leave at the last; a new cube comes in each time the last one is far enough.
        [Fact]
        public void FactoryTransportationSendsCubesAlongTheLine()
        {
            World.Level();
            GameObject cubePrefab = Engine.Prefab("FactoryCube");
            cubePrefab.AddComponent<BoxCollider>();
            cubePrefab.AddComponent<Rigidbody>().isKinematic = true;
            GameObject line = new GameObject("FactoryLine");
            line.SetActive(false);
            line.transform.position = new Vector3(0f, 1f, 10f);
            FactoryTransportation transportation = line.AddComponent<FactoryTransportation>();
            // Relative to the line at (0, 1, 10), the points are (0, 1, 10), (4, 1, 10) and (4, 1,
            // 14), a path 8 long.
            transportation.positionOffsets = new[] { Vector3.zero, new Vector3(4f, 0f, 0f), new Vector3(4f, 0f, 4f) };
            transportation.cubePrefab = cubePrefab;
            transportation.cubesNumber = 3;
            transportation.cubesDistance = 3f;
            transportation.cubeSpeed = 2f;
            line.SetActive(true);
            Engine.Step();
            // All three cubes are made on the first frame, but only the first is active.
            Assert.Equal(3, line.transform.childCount);
            Transform first = line.transform.GetChild(0);
            Assert.True(Vector3.Distance(new Vector3(0f, 1f, 10f), first.position) < 0.05f);
            Assert.False(line.transform.GetChild(1).gameObject.activeSelf);

            // at 2 a second, the first cube turns the corner at 2 s; at 3 units from the start
            // the second cube comes in
            Engine.Run(1.4f);
            // 1.4 s at 2 a second is 2.8 units along x.
            Assert.Equal(2.8f, first.position.x, 1);
            Assert.False(line.transform.GetChild(1).gameObject.activeSelf);
            // At 1.6 s the first cube is 3.2 units out, past cubesDistance 3.
            Engine.Run(0.2f);
            Assert.True(line.transform.GetChild(1).gameObject.activeSelf);
            Engine.Run(1f);
            // It reached the corner at x 4 at 2 s, then 0.6 s at 2 a second took it 1.2 along z,
            // to z 11.2.
            Assert.Equal(4f, first.position.x, 3);
            Assert.Equal(11.2f, first.position.z, 1);

            // at the end of the line it leaves
            Assert.True(Engine.RunUntil(() => !first.gameObject.activeSelf, 2f));
            // The second cube is still on the line when the first leaves.
            Assert.True(line.transform.GetChild(1).gameObject.activeSelf);
            Assert.Empty(Engine.exceptions);
        }

        [Fact]
        public void ConveyorBeltCarriesWhatLiesOnIt()
        {
            World.Level();
            ConveyorBelt belt = Belt(new Vector3(0f, 0.25f, 10f));
            Rigidbody onBelt = World.Body("Box", new Vector3(-1f, 1f, 10f));
            // At z 14 this box is outside the belt's z 9 to 11.
            Rigidbody beside = World.Body("Box", new Vector3(-1f, 1f, 14f));
            Engine.Run(1f);
            Assert.Equal(0f, onBelt.position.x, 1);
            Assert.Equal(-1f, beside.position.x);
            // A working belt scrolls its texture.
            Assert.NotEqual(Vector2.zero, belt.myRenderer.material.mainTextureOffset);

            // carried off the end of the belt, it stops there
            Engine.Run(4f);
            // Four more seconds at 1 a second would reach x 4, but the box stops at 2.5, past the
            // belt's end at x 2.
            Assert.Equal(2.5f, onBelt.position.x, 1);
            Assert.Equal(10f, onBelt.position.z);
            Engine.Run(1f);
            Assert.Equal(2.5f, onBelt.position.x, 1);

            // a belt that is not working carries nothing
            ConveyorBelt stopped = Belt(new Vector3(0f, 0.25f, 20f));
            // Turned off after the belt is enabled, so the flag counts while the belt runs, not
            // only at its start.
            stopped.isWorking = false;
            Rigidbody onStopped = World.Body("Box", new Vector3(-1f, 1f, 20f));
            Engine.Run(1f);
            Assert.Equal(-1f, onStopped.position.x);
            Assert.Empty(Engine.exceptions);
        }
    }
}
