/*
 * Tests prologue and first-act puzzle behaviour through the GameTest harness. Each fact builds a
 * small scene from World helpers and plain GameObjects, advances simulated time with Engine.Run,
 * Step or RunUntil, and drives input with World.Tap or Player. It then asserts on positions,
 * velocities, component state and IsDone flags. Private helpers build shared fixtures (pillars,
 * fountains, planks, buses, and a level with checkpoints and spikes) so several facts reuse one
 * layout and its numbers. Every fact ends by asserting that Engine.exceptions is empty, so an
 * exception in any simulated frame fails the test even when its other checks hold.
 */
using Rewired;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class PrologueAct1Tests : GameTest
    {
        /// <summary>
        /// Builds a pillar with a box collider at the given place, with half a unit of y travel per
        /// cube, cube limits of -2 to 2 and a 0.5 second move delay; the expected heights in the
        /// pair fact follow from the 0.5 per cube and the limit of 2.
        /// </summary>
        private static Pillar Pillar(Vector3 position)
        {
            GameObject go = new GameObject("Pillar");
            go.transform.position = position;
            go.AddComponent<BoxCollider>();
            Pillar pillar = go.AddComponent<Pillar>();
            pillar.triggerCenter = new Vector3(0f, 0.75f, 0f);
            pillar.triggerDimensions = new Vector3(1f, 0.5f, 1f);
            pillar.movePerCube = new Vector3(0f, 0.5f, 0f);
            pillar.minCubes = -2;
            pillar.maxCubes = 2;
            pillar.moveDelay = 0.5f;
            return pillar;
        }

        // A pair of pillars: the one with more cubes sinks by half a unit per cube of difference
        // (at most two) and the other rises as much.
        [Fact]
        public void PillarPairBalancesByTheCubesOnEach()
        {
            World.Level();
            Pillar left = Pillar(new Vector3(10f, 0f, 5f));
            Pillar right = Pillar(new Vector3(14f, 0f, 5f));
            left.secondPillar = right;
            right.secondPillar = left;
            // Three cubes are stacked at x 10 from y 1 upward, one unit apart, so all of them sit
            // over the left pillar and none over the right.
            for (int i = 0; i < 3; i++)
            {
                World.Block("Cube", new Vector3(10f, 1f + i, 5f));
            }
            Engine.Run(5f);

            // Three cubes against none is a difference of 3, capped at two, so the left pillar
            // sinks 2 × 0.5 = 1 to y -1 and the right rises to +1.
            Assert.Equal(3, left.CubesNumber());
            Assert.Equal(-1f, left.transform.position.y, 3);
            Assert.Equal(1f, right.transform.position.y, 3);

            // Two cubes over the right pillar leave a difference of 3 - 2 = 1, so the left pillar
            // ends at -0.5 and the right at +0.5.
            World.Block("Cube", new Vector3(14f, 2f, 5f));
            World.Block("Cube", new Vector3(14f, 3f, 5f));
            Engine.Run(5f);

            Assert.Equal(2, right.CubesNumber());
            Assert.Equal(-0.5f, left.transform.position.y, 3);
            Assert.Equal(0.5f, right.transform.position.y, 3);
            Assert.Empty(Engine.exceptions);
        }

        // A fountain: its start (child 0) is the box that a block stops, its spray (child 1) and
        // the area (child 2) that lifts what stands in it.
        private static GameObject Fountain(Vector3 position)
        {
            GameObject fountain = new GameObject("Fountain");
            fountain.transform.position = position;
            // The start box sits 2.5 above the fountain root at half scale; the facts place a
            // kinematic cube at exactly that height to block a fountain.
            Transform start = World.Child(fountain, "Start").transform;
            start.localPosition = new Vector3(0f, 2.5f, 0f);
            start.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            // Child order matters: the facts read the spray as GetChild(1), so Start, Spray and
            // Area are created in that order.
            World.Child(fountain, "Spray").AddComponent<ParticleSystem>();
            World.Child(fountain, "Area");
            return fountain;
        }

        /// <summary>
        /// Places three fountains ten units apart at x -10, 0 and 10, all at z 10 and the given
        /// height, and wires them to a new PressurePuzzle as fountain1 to fountain3. The array
        /// comes back through the out parameter so a fact can reach each spray.
        /// </summary>
        private static PressurePuzzle Fountains(float height, out GameObject[] fountains)
        {
            fountains = new[] { Fountain(new Vector3(-10f, height, 10f)), Fountain(new Vector3(0f, height, 10f)), Fountain(new Vector3(10f, height, 10f)) };
            PressurePuzzle puzzle = new GameObject("PressurePuzzle").AddComponent<PressurePuzzle>();
            puzzle.fountain1 = fountains[0];
            puzzle.fountain2 = fountains[1];
            puzzle.fountain3 = fountains[2];
            return puzzle;
        }

        // Switched on, the fountains spray: Sam in a blocked fountain stays on the ground, Sam in
        // an open one is thrown up (and forward).
        [Fact]
        public void SwitchedPressurePuzzleLaunchesSamInAnOpenFountainOnly()
        {
            Samuel sam = World.Level();
            GameObject[] fountains;
            PressurePuzzle puzzle = Fountains(0f, out fountains);
            // A kinematic cube at y 2.5 fills the start box of the fountain at x -10, so that
            // fountain is the blocked one; being kinematic, the cube is not pulled down by
            // gravity.
            World.Block("Cube", new Vector3(-10f, 2.5f, 10f)).GetComponent<Rigidbody>().isKinematic = true;
            // The lever sits at x 1, beside the origin where Sam is put before the Interact tap.
            World.Lever(new Vector3(1f, 0f, 0f), puzzle);
            sam.transform.position = new Vector3(-10f, 0.5f, 10f);
            Engine.Run(2f);
            // Before the lever is used nothing lifts Sam: from a start of y 0.5 he is expected to
            // stay below 0.6.
            Assert.True(sam.transform.position.y < 0.6f);

            // Sam goes back beside the lever, and one second passes before the tap.
            sam.transform.position = Vector3.zero;
            Engine.Run(1f);
            World.Tap("Interact");
            Engine.Run(5f);
            // After the switch, the blocked fountain's spray start speed is expected at 5 and the
            // open one's at 10, half of the open value.
            Assert.Equal(5f, fountains[0].transform.GetChild(1).GetComponent<ParticleSystem>().startSpeed);
            Assert.Equal(10f, fountains[1].transform.GetChild(1).GetComponent<ParticleSystem>().startSpeed);
            sam.transform.position = new Vector3(-10f, 0.5f, 10f);
            Engine.Run(2f);
            Assert.True(sam.transform.position.y < 0.6f);

            // In the open fountain, Sam is expected above y 1.5 and past z 10 within a tenth of a
            // second.
            sam.transform.position = new Vector3(0f, 0.5f, 10f);
            Engine.Run(0.1f);
            Assert.True(sam.transform.position.y > 1.5f);
            Assert.True(sam.transform.position.z > 10f);
            Assert.Empty(Engine.exceptions);
        }

        // Each fountain turns a blue plank in its area by its own pressure: with fountain 3
        // blocked, the plank over open fountain 1 turns twice as fast as the one over fountain 3.
        [Fact]
        public void PressurePuzzleTurnsEachPlankByItsOwnFountain()
        {
            World.Level();
            GameObject[] fountains;
            // With the fountains at height 5 each start box is at y 7.5, where the cube blocks
            // fountain 3 at x 10.
            PressurePuzzle puzzle = Fountains(5f, out fountains);
            World.Block("Cube", new Vector3(10f, 7.5f, 10f)).GetComponent<Rigidbody>().isKinematic = true;
            // The open plank sits over fountain 1 at x -10, and the blocked one over fountain 3 at
            // x 10.
            Rigidbody open = Plank(new Vector3(-10f, 5.5f, 10f));
            Rigidbody blocked = Plank(new Vector3(10f, 4.75f, 10f));
            World.Lever(new Vector3(1f, 0f, 0f), puzzle);
            Engine.Run(1f);

            World.Tap("Interact");
            // RunUntil waits up to ten seconds for the open plank to spin faster than 0.2 about z;
            // one more second passes before the two speeds are compared.
            Assert.True(Engine.RunUntil(() => open.angularVelocity.z > 0.2f, 10f));
            Engine.Run(1f);

            Assert.Equal(10f, fountains[0].transform.GetChild(1).GetComponent<ParticleSystem>().startSpeed);
            Assert.Equal(5f, fountains[2].transform.GetChild(1).GetComponent<ParticleSystem>().startSpeed);
            // Start speeds of 10 and 5 give an expected ratio of angular speeds of 10 / 5 = 2,
            // checked to one decimal.
            Assert.Equal(2f, open.angularVelocity.z / blocked.angularVelocity.z, 1);
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// Makes a flattened, heavy BluePlank block. FreezePositionY stops the spray from lifting
        /// it out of the area, so the fact can compare how fast each plank spins about z.
        /// </summary>
        private static Rigidbody Plank(Vector3 position)
        {
            GameObject plank = World.Block("BluePlank", position);
            plank.transform.localScale = new Vector3(0.5f, 0.1f, 0.5f);
            Rigidbody body = plank.GetComponent<Rigidbody>();
            body.mass = 100f;
            body.constraints = RigidbodyConstraints.FreezePositionY;
            return body;
        }

        // The bird feeder's lever: the camera turns to the feeder, the birds' scene plays, the
        // Creator writes its text, the sickness and the voice line follow; at the end Sam has his
        // control and the camera back, and the scene reports done.
        [Fact]
        public void PrologueBirdsLeverPlaysTheBirdFeederSceneAndReportsDone()
        {
            Samuel sam = World.Level();
            World.CreatorArms();
            World.Apartment();
            PrologueBirds birds = new GameObject("PrologueBirds").AddComponent<PrologueBirds>();
            // The scene's animation is given 12 seconds; the later RunUntil allows up to 20 for
            // the whole scene to report done.
            birds.animationDuration = 12f;
            birds.cutscene05a1 = new GameObject("Cutscene05a1");
            Animator cutscene = birds.cutscene05a1.AddComponent<Animator>();
            birds.cameraTarget = new GameObject("BirdFeeder").transform;
            GameObject text = new GameObject("Text");
            text.AddComponent<MeshRenderer>();
            birds.textDissolve = text.AddComponent<TextDissolve>();
            birds.voiceline = new GameObject("Sickness").AddComponent<SicknessEvent>();
            // The curve rises from 0 to 1 at its midpoint and falls back to 0 at the end. It is
            // shared by all four sickness effects over the 2 second duration.
            AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
            birds.voiceline.chromaticAbberationCurve = birds.voiceline.depthOfFieldCurve = curve;
            birds.voiceline.fisheyeCurveX = birds.voiceline.fisheyeCurveY = curve;
            birds.voiceline.duration = 2f;
            // The second voice line is a kinematic door with a one-second opening; the fact
            // expects it to end at Vector3.up.
            GameObject door = new GameObject("Voiceline2");
            door.AddComponent<Rigidbody>().isKinematic = true;
            birds.voiceline2 = door.AddComponent<SwitchableDoor>();
            birds.voiceline2.finalPosition = Vector3.up;
            birds.voiceline2.openDuration = 1f;
            World.Lever(new Vector3(1f, 0f, 0f), birds);
            Engine.Run(1f);
            // Before the tap, only the first scene flag is expected on the animator.
            Assert.True(cutscene.GetBool("Scene05a1"));
            Assert.False(cutscene.GetBool("Scene05a2"));

            World.Tap("Interact");
            // The camera must turn to the feeder within ten seconds of the Interact tap, and by
            // then the second scene flag is set.
            Assert.True(Engine.RunUntil(() => CameraFollow.cameraFollow.GetTarget() == birds.cameraTarget, 10f));
            Assert.True(cutscene.GetBool("Scene05a2"));
            Engine.Run(4f);
            // Four seconds in, while the scene plays, Sam's control and checkpoint restart are
            // both expected to be off.
            Assert.False(sam.GetComponent<SamuelController>().CanControl());
            Assert.False(InkedUI.CanRestartCheckpoint());
            Assert.True(Engine.RunUntil(birds.IsDone, 20f));

            // Once the scene is done the camera is expected back on Sam's transform, with control
            // and restart available again.
            Assert.Equal(Samuel.samuelTran, CameraFollow.cameraFollow.GetTarget());
            Assert.True(sam.GetComponent<SamuelController>().CanControl());
            Assert.True(InkedUI.CanRestartCheckpoint());
            // The text's material _Level is expected at 0 at the end of the scene.
            Assert.Equal(0f, text.GetComponent<Renderer>().material.GetFloat("_Level"));
            Assert.Equal(Vector3.up, door.transform.position);
            Assert.True(CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.Fisheye>().enabled);
            Assert.Empty(Engine.exceptions);
        }

        // A level where Sam can die and be redrawn at his last checkpoint: a checkpoint where he
        // starts, another at x 20 and spikes at x 30.
        private static void DyingLevel()
        {
            World.RespawnLevel();
            World.Checkpoint(Vector3.zero, Vector3.zero);
            World.Checkpoint(new Vector3(20f, 0f, 0f), Vector3.zero);
            // The spikes are a 2 × 2 × 2 box at x 30, beyond both checkpoints, so only the move in
            // SaveAndDie reaches them.
            World.KillArea(new Vector3(30f, 0f, 0f), new Vector3(2f, 2f, 2f), SamuelDeathType.Spikes);
        }

        // Sam passes the checkpoint at x 20, runs onto the spikes and is redrawn at that checkpoint.
        private static void SaveAndDie()
        {
            // One second at x 20 lets the checkpoint there take effect before Sam is moved onto
            // the spikes. The five seconds after that cover the death and the redraw.
            Samuel.samuelTran.position = new Vector3(20f, 0.5f, 0f);
            Engine.Run(1f);
            Samuel.samuelTran.position = new Vector3(30f, 0.5f, 0f);
            Engine.Run(5f);
        }

        // A bridge whose planks fall once Sam is on it: a checkpoint saved after the fall and
        // reloaded when Sam dies keeps the bridge fallen.
        [Fact]
        public void FallenBridgeStaysFallenAfterACheckpointReload()
        {
            DyingLevel();
            GameObject bridge = new GameObject("FallingBridge");
            // The bridge stays inactive while its planks and components are added and configured.
            // It is activated only after that, so its components start with the planks and
            // settings already in place.
            bridge.SetActive(false);
            bridge.transform.position = new Vector3(10f, 0f, 0f);
            Rigidbody[] planks = new Rigidbody[3];
            for (int i = 0; i < planks.Length; i++)
            {
                GameObject plank = World.Child(bridge, "Plank" + i);
                // The planks lie at local x -1, 0 and 1, half a unit down, across the 3-unit width
                // of the trigger set below.
                plank.transform.localPosition = new Vector3(i - 1f, -0.5f, 0f);
                plank.AddComponent<BoxCollider>();
                planks[i] = plank.AddComponent<Rigidbody>();
                // The planks start kinematic; after the fall, each is expected to be neither
                // kinematic nor collidable.
                planks[i].isKinematic = true;
            }
            FallingBridge fallingBridge = bridge.AddComponent<FallingBridge>();
            fallingBridge.triggerDimensions = new Vector3(3f, 2f, 2f);
            fallingBridge.fallingParts = planks;
            RememberFallingBridge remember = bridge.AddComponent<RememberFallingBridge>();
            // Each remembered object in these tests has its own id: 40 here, and 42 and 43 in the
            // bus fixtures.
            remember.id = 40;
            bridge.SetActive(true);
            Engine.Run(1f);

            // Sam is put on the bridge at x 10, and two seconds are allowed for the planks to
            // fall.
            Samuel.samuelTran.position = new Vector3(10f, 0.5f, 0f);
            Engine.Run(2f);
            Assert.True(fallingBridge.IsDone());
            Assert.All(planks, p => Assert.False(p.isKinematic || p.GetComponent<Collider>().enabled));

            // The checkpoint at x 20 is saved after the fall, so the reload that follows the
            // spikes must bring the bridge back fallen.
            SaveAndDie();

            Assert.Equal(20f, Samuel.samuelTran.position.x, 1);
            Assert.True(fallingBridge.IsDone());
            Assert.All(planks, p => Assert.False(p.isKinematic || p.GetComponent<Collider>().enabled));
            Assert.Empty(Engine.exceptions);
        }

        // The bus the Creator draws: a body with wheels.
        private static void BusPrefab()
        {
            // Registers a bus prefab with a body, a collider and a Bus component as InkedPrefabs'
            // busPrefab; the facts count the spawned Bus objects.
            GameObject bus = Engine.Prefab("Bus");
            bus.AddComponent<Rigidbody>();
            bus.AddComponent<BoxCollider>();
            bus.AddComponent<Bus>();
            // Four named wheel children are added, all at the same local offset.
            foreach (string wheel in new[] { "wheel", "wheel 2", "wheel 3", "wheel 4" })
            {
                World.Child(bus, wheel).transform.localPosition = new Vector3(1f, -0.5f, 1f);
            }
            InkedPrefabs.inkedPrefabs.busPrefab = bus;
        }

        /// <summary>
        /// Returns two spawn points two units apart around the given x, at height 1 and z 8. With
        /// two spawns per attack, two attacks give the four buses the bus fact counts.
        /// </summary>
        private static Transform[] BusSpawns(float x)
        {
            Transform[] spawns = { new GameObject("BusSpawn").transform, new GameObject("BusSpawn").transform };
            spawns[0].position = new Vector3(x - 1f, 1f, 8f);
            spawns[1].position = new Vector3(x + 1f, 1f, 8f);
            return spawns;
        }

        // The aqueduct's bus attack, set off by Sam at x 6, and its record in the checkpoint saves.
        private static AquaductBusAttack Aqueduct(Transform[] spawns)
        {
            GameObject aqueduct = new GameObject("AquaductBusAttack");
            aqueduct.transform.position = new Vector3(6f, 0f, 0f);
            AquaductBusAttack attack = aqueduct.AddComponent<AquaductBusAttack>();
            // A 2-unit box around x 6 is the area a fact reaches by moving Sam to x 6.
            attack.triggerDimensions = new Vector3(2f, 2f, 2f);
            attack.busesTransforms = spawns;
            // Id 42 marks the aqueduct attack's record; the gauntlet uses 43.
            aqueduct.AddComponent<RememberAquaductBusAttack>().id = 42;
            return attack;
        }

        // The Creator's bus attacks on the aqueduct and in the gauntlet: once one has run and a
        // checkpoint saved it as done, a reload after Sam's death does not set it off again.
        [Fact]
        public void BusAttacksDoneAtACheckpointDoNotReturnAfterAReload()
        {
            DyingLevel();
            BusPrefab();
            AquaductBusAttack attack = Aqueduct(BusSpawns(6f));
            GameObject gauntlet = new GameObject("GauntletBusPuzzle");
            gauntlet.transform.position = new Vector3(12f, 0f, 0f);
            GauntletBusPuzzle puzzle = gauntlet.AddComponent<GauntletBusPuzzle>();
            puzzle.triggerDimensions = new Vector3(2f, 2f, 2f);
            puzzle.busesTransforms = BusSpawns(12f);
            gauntlet.AddComponent<RememberGauntletBusPuzzle>().id = 43;
            Engine.Run(1f);

            Samuel.samuelTran.position = new Vector3(6f, 0.5f, 0f);
            // Each attack is given a few seconds to report done once Sam enters its area: three
            // for the aqueduct and five for the gauntlet.
            Assert.True(Engine.RunUntil(attack.IsDone, 3f));
            Samuel.samuelTran.position = new Vector3(12f, 0.5f, 0f);
            Assert.True(Engine.RunUntil(puzzle.IsDone, 5f));
            // Two spawn points for each of the two attacks give 2 + 2 = 4 buses.
            Assert.Equal(4, Object.FindObjectsOfType<Bus>().Length);

            // The save at x 20 comes after both attacks are done, so after the redraw no bus is
            // left.
            SaveAndDie();
            Assert.Equal(20f, Samuel.samuelTran.position.x, 1);
            Assert.Empty(Object.FindObjectsOfType<Bus>());

            // Walking back through both areas, gauntlet first, must not start either attack again
            // or spawn any bus.
            Samuel.samuelTran.position = new Vector3(12f, 0.5f, 0f);
            Engine.Run(3f);
            Samuel.samuelTran.position = new Vector3(6f, 0.5f, 0f);
            Engine.Run(3f);
            Assert.True(attack.IsDone() && puzzle.IsDone());
            Assert.Empty(Object.FindObjectsOfType<Bus>());
            Assert.Empty(Engine.exceptions);
        }

        // A bus of the aqueduct attack runs Sam over: the reload from the checkpoint before it
        // takes the buses away and the attack comes again when Sam walks back in.
        [Fact]
        public void AquaductBusRunsSamOverAndTheAttackComesAgainAfterTheReload()
        {
            DyingLevel();
            BusPrefab();
            // Spawns around x 7 put the second bus at x 8, z 8; the first is moved to z -8, on the
            // line of Sam at x 6.
            Transform[] spawns = BusSpawns(7f);
            spawns[0].position = new Vector3(6f, 1f, -8f); // this bus drives at Sam
            AquaductBusAttack attack = Aqueduct(spawns);
            Engine.Run(1f);

            Samuel.samuelTran.position = new Vector3(6f, 0.5f, 0f);
            // Sam is expected to die and then be alive again, within five seconds each.
            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 5f));
            Assert.True(Engine.RunUntil(() => Samuel.isAlive, 5f));
            // The last checkpoint before the attack is the one at the origin, so the redraw puts
            // Sam back there and the attack has not been saved as done.
            Assert.Equal(Vector3.zero, Samuel.samuelTran.position);
            Assert.Empty(Object.FindObjectsOfType<Bus>());

            // Walking back into the area at x 6 brings both buses again: two spawn points, two
            // buses.
            Samuel.samuelTran.position = new Vector3(6f, 0.5f, 0f);
            Engine.Run(1.5f);
            Assert.Equal(2, Object.FindObjectsOfType<Bus>().Length);
            Assert.Empty(Engine.exceptions);
        }

        // Sam falling onto a jump mushroom (faster than 3 down) is thrown up at 8, at 12 with
        // Jump held; walking onto it only squashes it.
        [Fact]
        public void JumpshroomBouncesSamWhoFallsOnItHigherWithJumpHeld()
        {
            Samuel sam = World.Level();
            GameObject mushroom = new GameObject("Jumpshroom");
            mushroom.transform.position = new Vector3(5f, 0.5f, 5f);
            // The root's collider is a trigger, while the cap's flat 1 × 0.2 × 1 box is solid.
            mushroom.AddComponent<BoxCollider>().isTrigger = true;
            World.Child(mushroom, "Cap").AddComponent<BoxCollider>().size = new Vector3(1f, 0.2f, 1f);
            mushroom.AddComponent<Jumpshroom>();
            Rigidbody body = sam.GetComponent<Rigidbody>();
            Engine.Run(1f);

            sam.transform.position = new Vector3(5f, 0.5f, 5f);
            // Two physics steps are enough for a walk onto the mushroom to squash it (y scale
            // under 1) without giving Sam an upward speed of 1 or more.
            Engine.Step();
            Engine.Step();
            Assert.True(mushroom.transform.localScale.y < 1f);
            Assert.True(body.velocity.y < 1f);

            float[] bounces = new float[2];
            for (int i = 0; i < 2; i++)
            {
                // Each round drops Sam from y 4 with a set downward speed of 5, above the 3
                // threshold; in the second round Jump is held before the landing.
                sam.transform.position = new Vector3(5f, 4f, 5f);
                Engine.Run(1f);
                if (i == 1)
                {
                    Player.Press("Jump");
                }
                body.velocity = new Vector3(0f, -5f, 0f);
                // RunUntil waits for Sam's speed to turn upward, and 0.06 seconds more pass before
                // it is read. Jump is released afterwards so it is not left held.
                Assert.True(Engine.RunUntil(() => body.velocity.y > 0f, 2f));
                Engine.Run(0.06f);
                bounces[i] = body.velocity.y;
                Player.Release("Jump");
                Engine.Run(1f);
                Assert.True(sam.transform.position.y > 2f);
            }
            // The expected bounces are 8 without Jump and 12 with it, each checked to one decimal.
            Assert.Equal(8f, bounces[0], 1);
            Assert.Equal(12f, bounces[1], 1);
            Assert.Empty(Engine.exceptions);
        }

        // Sam bumps into the first of a row of columns: it tips over and, near the end of its
        // fall, knocks the next, which knocks the last.
        [Fact]
        public void TippingColumnFallsOnSamsTouchAndKnocksOverTheNext()
        {
            Samuel sam = World.Level();
            TippingColumn[] columns = new TippingColumn[3];
            // Columns are built from last to first so that the one at index i + 1 already exists
            // when it is assigned as nextCollumn; the last column gets null.
            for (int i = columns.Length - 1; i >= 0; i--)
            {
                GameObject column = new GameObject("Column" + i);
                // The columns stand two units apart from x 5, 4 tall with their centres at y 2.
                column.transform.position = new Vector3(5f + 2f * i, 2f, 5f);
                column.transform.localScale = new Vector3(1f, 4f, 1f);
                column.AddComponent<Rigidbody>().isKinematic = true;
                column.AddComponent<BoxCollider>();
                columns[i] = column.AddComponent<TippingColumn>();
                // A final rotation of -80 about z reads back from Unity as an euler z of -80 + 360
                // = 280, which the closing InRange of 279.5 to 281 checks.
                columns[i].finalRotationEuler = new Vector3(0f, 0f, -80f);
                columns[i].nextCollumn = i + 1 < columns.Length ? columns[i + 1] : null;
                columns[i].eventEmitterHit = column.AddComponent<FMODUnity.StudioEventEmitter>();
                columns[i].eventEmitterHit.Event = "event:/Hit";
                columns[i].eventEmitterRubble = column.AddComponent<FMODUnity.StudioEventEmitter>();
                columns[i].eventEmitterRubble.Event = "event:/Rubble";
            }
            Engine.Run(1f);
            Assert.False(columns[0].IsDone());

            // At x 4.4 Sam stands just left of the first column's face at x 4.5, since its 1-wide
            // box spans 4.5 to 5.5.
            sam.transform.position = new Vector3(4.4f, 0.5f, 5f);
            Engine.Run(1f);
            Assert.True(columns[0].IsDone());
            Assert.False(columns[1].IsDone());
            Assert.True(Engine.RunUntil(columns[2].IsDone, 5f));
            // The hit emitter of column 1 is expected to be playing once column 2 has fallen.
            Assert.True(columns[1].eventEmitterHit.instance.playing);
            Engine.Run(3f);
            foreach (TippingColumn column in columns)
            {
                Assert.InRange(column.transform.eulerAngles.z, 279.5f, 281f);
            }
            Assert.Empty(Engine.exceptions);
        }
    }
}
