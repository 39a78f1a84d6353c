/*
 * Drives desert and frostland puzzle scripts through the test engine. Each test builds a level
 * with World.Level and assembles a puzzle's objects by hand. It then moves Sam, a coal chunk or a
 * bus by setting positions directly, advances simulated time with Engine.Run, Step or RunUntil,
 * and asserts on the resulting state. The builder helpers create each object inactive, fill the
 * component's public fields, then activate it, so the component's startup sees a complete setup.
 * Every test ends by checking that Engine.exceptions stayed empty, so a script that throws fails
 * the test even when the visible outcome looks right.
 */
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class DesertFrostlandTests : GameTest
    {
        // A buffalo bus standing idle (far from Sam), with its safe spots and arrow.
        private static BuffaloBus BuffaloBus(Vector3 position)
        {
            GameObject bus = new GameObject("BuffaloBus");
            bus.SetActive(false);
            bus.transform.position = position;
            bus.AddComponent<Rigidbody>();
            bus.AddComponent<BoxCollider>();
            BuffaloBus buffaloBus = bus.AddComponent<BuffaloBus>();
            // The safe spots parent is a root object rather than a child of the bus, so it keeps
            // its place when the bus moves; its one safe spot sits at the bus's starting position.
            buffaloBus.safeSpotsParent = new GameObject("SafeSpots").transform;
            World.Child(buffaloBus.safeSpotsParent.gameObject, "SafeSpot").transform.position = position;
            buffaloBus.arrowParent = World.Child(bus, "Arrow");
            bus.SetActive(true);
            return buffaloBus;
        }

        // The mountain pass from the pass entry (z 5) up to two fire places (z 15 and 30); the
        // freeze shows in the camera's chromatic aberration (a straight curve).
        private static MountainPassPuzzle MountainPass()
        {
            // The heat and cold effects, a DrawnObjects root and a WindSnow with its
            // ParticleSystem are made before the puzzle, which is handed the WindSnow below.
            World.HeatAndColdEffects();
            new GameObject("DrawnObjects").AddComponent<DrawnObjects>();
            GameObject snow = new GameObject("WindSnow");
            snow.AddComponent<ParticleSystem>();
            WindSnow windSnow = snow.AddComponent<WindSnow>();

            GameObject pass = new GameObject("MountainPass");
            pass.SetActive(false);
            MountainPassPuzzle puzzle = pass.AddComponent<MountainPassPuzzle>();
            // One linear curve (0 to 0, 1 to 1) feeds all four camera effects, so none of them
            // reshapes the value Freeze reads.
            AnimationCurve straight = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            puzzle.chromaticAbberationCurve = straight;
            puzzle.depthOfFieldCurve = straight;
            puzzle.fisheyeCurveX = straight;
            puzzle.fisheyeCurveY = straight;
            // The test puts Sam at z 5, on the entry position, and then at z 9, short of the first
            // safe location at z 15.
            puzzle.enterLocations = new[] { new MountainPassPuzzle.MountainPassEnter { enterPosition = new Vector3(0f, 0.5f, 5f), dimensions = new Vector3(6f, 4f, 2f) } };
            puzzle.exitLocations = new[] { new MountainPassPuzzle.MountainPassExit { exitPosition = new Vector3(0f, 0.5f, 60f), dimensions = new Vector3(6f, 4f, 2f) } };
            puzzle.safeLocations = new[]
            {
                new MountainPassPuzzle.SafeLocation { safePosition = new Vector3(0f, 0.5f, 15f), safeDimensions = new Vector3(6f, 4f, 6f), secondsToDeath = 10 },
                new MountainPassPuzzle.SafeLocation { safePosition = new Vector3(0f, 0.5f, 30f), safeDimensions = new Vector3(6f, 4f, 6f), secondsToDeath = 4 },
            };
            // The end trigger at z 100 lies beyond the exit at z 60, and no test step moves Sam
            // that far.
            puzzle.endTriggerPosition = new Vector3(0f, 0.5f, 100f);
            puzzle.endTriggerDimensions = new Vector3(6f, 4f, 2f);
            puzzle.windSnow = windSnow;
            pass.SetActive(true);
            return puzzle;
        }

        /// <summary>
        /// The test treats the main camera's chromatic aberration as the freeze amount: it rises
        /// while Sam is in the cold and must fall to exactly 0 once he is warmed.
        /// </summary>
        private static float Freeze()
        {
            return CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().chromaticAberration;
        }

        [Fact]
        public void MountainPassFreezesSamOutsideTheFirePlaces()
        {
            World.Level();
            MountainPass();
            // Half a second lets the level and the puzzle start before Sam is moved.
            Engine.Run(0.5f);

            // into the pass, out in the cold: the freeze rises
            Samuel.samuelTran.position = new Vector3(0f, 0.5f, 5f);
            Engine.Run(0.5f);
            Samuel.samuelTran.position = new Vector3(0f, 0.5f, 9f);
            // Two seconds in the cold must push the freeze above 0.1, and one more second must
            // raise it further, so the freeze keeps climbing instead of jumping to a fixed value.
            Engine.Run(2f);
            float frozen = Freeze();
            Assert.True(frozen > 0.1f);
            Engine.Run(1f);
            Assert.True(Freeze() > frozen);

            // in the first fire place without a fire, the freeze holds; a fire there warms Sam up
            Samuel.samuelTran.position = new Vector3(0f, 0.5f, 15f);
            // The value is sampled after 1.5 s in the unlit fire place and must not drop over the
            // next second: shelter alone does not warm Sam.
            Engine.Run(1.5f);
            frozen = Freeze();
            Engine.Run(1f);
            Assert.True(Freeze() >= frozen);
            // The campfire is a trigger BoxCollider with FireBurning, fallDown off, one unit to
            // the side of the fire place centre.
            GameObject fire = new GameObject("Campfire");
            fire.transform.position = new Vector3(1f, 0.5f, 15f);
            fire.AddComponent<BoxCollider>().isTrigger = true;
            fire.AddComponent<FireBurning>().fallDown = false;
            Engine.Run(1.5f);
            Assert.True(Freeze() < frozen);
            // RunUntil reports whether the condition came true within the time given; here the
            // freeze must reach exactly 0 within 5 s.
            Assert.True(Engine.RunUntil(() => Freeze() == 0f, 5f));

            // on to the next fire place, too slowly: past 1 Sam dies of cold
            Samuel.samuelTran.position = new Vector3(0f, 0.5f, 22f);
            // The first call must time out after 2 s with Sam alive, and the second must see him
            // die within 6 s more.
            Assert.False(Engine.RunUntil(() => !Samuel.isAlive, 2f));
            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 6f));
            Assert.Empty(Engine.exceptions);
        }

        // A box that burns, with one fire position.
        private static BurnableObject Burnable(Vector3 position)
        {
            // The FirePositions child and its one FirePosition exist before BurnableObject is
            // added and the box is activated.
            GameObject box = new GameObject("Burnable");
            box.SetActive(false);
            box.transform.position = position;
            box.AddComponent<BoxCollider>();
            World.Child(World.Child(box, "FirePositions"), "FirePosition");
            BurnableObject burnable = box.AddComponent<BurnableObject>();
            burnable.objectHeightOffset = 0f;
            box.SetActive(true);
            return burnable;
        }

        // The lighthouse at (20, 0, 0): the coal chunk goes to its foot, the three fires are up
        // the tower; the water door, the burn platform and its door, the big fire and the boat.
        private static LighthousePuzzle Lighthouse(CoalChunk coalChunk)
        {
            GameObject lighthouse = new GameObject("Lighthouse");
            lighthouse.SetActive(false);
            lighthouse.transform.position = new Vector3(20f, 0f, 0f);
            LighthousePuzzle puzzle = lighthouse.AddComponent<LighthousePuzzle>();
            puzzle.coalChunk = coalChunk;
            puzzle.coalChunkFinalPosition = new Vector3(0f, 0.5f, 0f);
            // Three burnables are stacked at heights 10, 12 and 14 over the lighthouse; the test
            // expects all three to start burning in the same frame.
            puzzle.b1 = Burnable(new Vector3(20f, 10f, 0f));
            puzzle.b2 = Burnable(new Vector3(20f, 12f, 0f));
            puzzle.b3 = Burnable(new Vector3(20f, 14f, 0f));
            puzzle.smokePS = World.Child(lighthouse, "Smoke");
            GameObject waterDoor = new GameObject("WaterDoor");
            waterDoor.transform.position = new Vector3(-20f, 0.5f, 20f);
            waterDoor.AddComponent<Rigidbody>().isKinematic = true;
            puzzle.waterDoor = waterDoor.AddComponent<SnapOnDoor>();
            puzzle.waterDoor.useHandTransform = World.Child(waterDoor, "Hand").transform;
            puzzle.burnPlatform = World.SwitchableDoor(new Vector3(25f, 0f, 0f), new Vector3(0f, 10f, 0f));
            puzzle.burnPlatformDoor = World.SwitchableDoor(new Vector3(26f, 0f, 0f), new Vector3(0f, 3f, 0f));
            puzzle.bigFire = Burnable(new Vector3(25f, 20f, 0f));
            puzzle.boat = new GameObject("Boat").transform;
            puzzle.boat.position = new Vector3(40f, 0f, 0f);
            puzzle.boatRadius = 3f;
            puzzle.boatParticles = World.Child(puzzle.boat.gameObject, "BoatParticles").AddComponent<ParticleSystem>();
            puzzle.particleSys = World.Child(lighthouse, "PlatformParticles").AddComponent<ParticleSystem>();
            lighthouse.SetActive(true);
            // The lever is made after the lighthouse is active and receives the puzzle as its
            // second argument.
            puzzle.switchLever = World.Lever(new Vector3(1f, 0f, 0f), puzzle);
            return puzzle;
        }

        [Fact]
        public void LighthouseFiresLightWhenTheBurningCoalChunkReachesIt()
        {
            World.Level();
            CoalChunk chunk = World.CoalChunk(new Vector3(20f, 0.5f, 0f));
            LighthousePuzzle puzzle = Lighthouse(chunk);

            // the chunk at the lighthouse, but not burning
            Engine.Run(2f);
            Assert.False(puzzle.b1.startedBurning);

            // lit at a campfire away from the lighthouse: not yet
            chunk.transform.position = new Vector3(-10f, 0.5f, 5f);
            World.Campfire(new Vector3(-10f, 0.5f, 5.5f));
            Assert.True(Engine.RunUntil(() => chunk.IsBurning(), 2f));
            Engine.Run(1f);
            Assert.False(puzzle.b1.startedBurning);
            Assert.False(puzzle.smokePS.activeSelf);

            // carried to the lighthouse
            chunk.transform.position = new Vector3(21f, 0.5f, 1f);
            // A single Step after the lit chunk reaches the lighthouse must start all three fires
            // and the smoke, so the reaction takes one frame.
            Engine.Step();
            Assert.True(puzzle.b1.startedBurning);
            Assert.True(puzzle.b2.startedBurning);
            Assert.True(puzzle.b3.startedBurning);
            Assert.True(puzzle.smokePS.activeSelf);
            // Lighting the tower alone does not finish the puzzle.
            Assert.False(puzzle.IsDone());
            Assert.Empty(Engine.exceptions);
        }

        // The coal chunk, lit, is carried into the herd's trigger: the buffaloes charge to their
        // target and are inked away (crashed) six seconds later.
        [Fact]
        public void BurningCoalChunkScaresTheBuffaloHerdAway()
        {
            World.Level();
            GameObject herd = new GameObject("Herd");
            BuffaloBus[] buffaloes = { BuffaloBus(new Vector3(40f, 0.5f, 0f)), BuffaloBus(new Vector3(42f, 0.5f, 2f)) };
            foreach (BuffaloBus buffalo in buffaloes)
            {
                // Passing true keeps each bus at its world position under the herd.
                buffalo.transform.SetParent(herd.transform, true);
            }
            GameObject target = new GameObject("HerdTarget");
            target.transform.position = new Vector3(40f, 0.5f, 60f);
            CoalChunk chunk = World.CoalChunk(new Vector3(-10f, 0.5f, 5f));
            GameObject trigger = new GameObject("BuffaloHerdPuzzle");
            // The trigger object is inactive while the puzzle's fields are filled, as in the other
            // builders.
            trigger.SetActive(false);
            trigger.transform.position = new Vector3(20f, 0f, 0f);
            BuffaloHerdPuzzle puzzle = trigger.AddComponent<BuffaloHerdPuzzle>();
            puzzle.triggerPosition = new Vector3(0f, 0.5f, 0f);
            puzzle.triggerDimensions = new Vector3(6f, 4f, 6f);
            puzzle.buffaloHerdParent = herd.transform;
            puzzle.buffaloHerdTarget = target.transform;
            puzzle.coalChunk = chunk;
            trigger.SetActive(true);
            Engine.Run(1f);

            // cold coal in the trigger does nothing
            chunk.transform.position = new Vector3(20f, 0.5f, 0f);
            Engine.Run(1f);
            Assert.Equal(new Vector3(40f, 0.5f, 0f), buffaloes[0].transform.position);

            // The chunk goes back to its start, is lit beside a new campfire, and then returns to
            // the trigger.
            chunk.transform.position = new Vector3(-10f, 0.5f, 5f);
            World.Campfire(new Vector3(-10f, 0.5f, 5.5f));
            Assert.True(Engine.RunUntil(() => chunk.IsBurning(), 2f));
            chunk.transform.position = new Vector3(20f, 0.5f, 0f);
            Engine.Run(2f);
            // After 2 s every bus must be past z 5, heading for the target at z 60, yet the puzzle
            // is not done.
            Assert.All(buffaloes, b => Assert.True(b.transform.position.z > 5f));
            Assert.False(puzzle.IsDone());

            Assert.True(Engine.RunUntil(() => puzzle.IsDone(), 5f));
            // The extra Step lets the buses' destruction take effect; Unity destroys objects at
            // the end of a frame, and a destroyed object then compares equal to null.
            Engine.Step();
            Assert.All(buffaloes, b => Assert.True(b == null));
            Assert.Empty(Engine.exceptions);
        }

        // A jet cube in its pool: each switch plate toggles its jet (and sprinkler), which pushes
        // the cube its way; a cube pushed out of the pool comes back to its place.
        [Fact]
        public void JetcubeIsPushedByTheSwitchedJetsAndKeptInThePool()
        {
            World.Level();
            GameObject cube = new GameObject("Jetcube");
            cube.SetActive(false);
            cube.transform.position = new Vector3(0f, 0.5f, 10f);
            cube.AddComponent<Rigidbody>();
            cube.AddComponent<BoxCollider>();
            Jetcube jetcube = cube.AddComponent<Jetcube>();
            jetcube.triggerDimensions = new Vector3(10f, 4f, 10f);
            // The index of each switch plate, jet direction and sprinkler lines up: index 0 is the
            // x jet (2, 0, 0) with SprinklerX, and index 1 is the z jet with SprinklerZ.
            jetcube.directions = new[] { new Vector3(2f, 0f, 0f), new Vector3(0f, 0f, 2f) };
            jetcube.sprinklers = new[] { World.Child(cube, "SprinklerX"), World.Child(cube, "SprinklerZ") };
            cube.SetActive(true);
            SwitchLever east = World.Lever(new Vector3(1f, 0f, 0f), jetcube);
            SwitchLever north = World.Lever(new Vector3(-20f, 0f, 0f), jetcube);
            // switchPlates is filled only after the cube is active and both levers exist.
            jetcube.switchPlates = new Switch[] { east, north };
            Engine.Run(1f);
            Assert.False(jetcube.sprinklers[0].activeSelf);

            // OnSwitch is called directly, not through input. The first plate turns on only
            // sprinkler 0, and a second later the body moves along +x faster than 1.5 with z speed
            // exactly 0, matching directions[0].
            east.OnSwitch();
            Assert.True(jetcube.sprinklers[0].activeSelf);
            Assert.False(jetcube.sprinklers[1].activeSelf);
            Engine.Run(1f);
            Rigidbody body = cube.GetComponent<Rigidbody>();
            Assert.True(body.velocity.x > 1.5f);
            Assert.Equal(0f, body.velocity.z);
            Assert.True(cube.transform.position.x > 0.5f);

            // pushed out of the pool, it is put back
            Assert.True(Engine.RunUntil(() => cube.transform.position.x > 4.5f, 5f));
            Assert.True(Engine.RunUntil(() => cube.transform.position.x < 1f, 1f));

            // switched again: that jet is off
            east.OnSwitch();
            Assert.False(jetcube.sprinklers[0].activeSelf);
            Assert.Empty(Engine.exceptions);
        }

        [Fact]
        public void BuffaloPenClosesOnceEveryBusIsInside()
        {
            World.Level();
            BuffaloBus first = BuffaloBus(new Vector3(40f, 0.5f, 0f));
            BuffaloBus second = BuffaloBus(new Vector3(-40f, 0.5f, 0f));
            GameObject pen = new GameObject("BuffaloPen");
            pen.transform.position = new Vector3(0f, 0f, 40f);
            BuffaloPenPuzzle puzzle = pen.AddComponent<BuffaloPenPuzzle>();
            puzzle.triggerPosition = new Vector3(0f, 0.5f, 0f);
            puzzle.triggerDimensions = new Vector3(10f, 4f, 10f);
            puzzle.buffaloBus = new[] { first, second };
            puzzle.doorTransform = World.Child(pen, "Door").transform;
            // The door starts turned 90 degrees about y; the test reads closing as its rotation
            // coming within 3 degrees of identity.
            puzzle.doorTransform.localRotation = Quaternion.Euler(0f, 90f, 0f);
            Engine.Run(1f);

            // one bus in: it stops there, the door stays open
            first.transform.position = new Vector3(2f, 0.5f, 40f);
            Engine.Run(2f);
            Assert.False(first.enabled);
            Assert.True(second.enabled);
            Assert.False(puzzle.IsDone());
            Assert.Equal(90f, puzzle.doorTransform.localEulerAngles.y, 3);

            // a bus that leaves the pen runs again
            first.transform.position = new Vector3(20f, 0.5f, 40f);
            Engine.Run(0.5f);
            Assert.True(first.enabled);

            // With both buses inside, the puzzle must be done within 3 s, the door closed and both
            // buses disabled.
            first.transform.position = new Vector3(2f, 0.5f, 40f);
            second.transform.position = new Vector3(-2f, 0.5f, 42f);
            Assert.True(Engine.RunUntil(() => puzzle.IsDone(), 3f));
            Assert.True(Quaternion.Angle(Quaternion.identity, puzzle.doorTransform.localRotation) < 3f);
            Assert.False(first.enabled);
            Assert.False(second.enabled);
            Assert.Empty(Engine.exceptions);
        }
    }
}
