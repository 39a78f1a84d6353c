using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    /// <summary>
    /// These are the water puzzles and effects. As in the underground tests, helpers build objects
    /// inactive so components wake with their fields set.
    /// </summary>
    public class WaterTests : GameTest
    {
        // A pool whose water rises through the pipes when switched; its three holes are at
        // x -1, 0 and 1 in the pool's floor, and the water (on the Water layer) covers them.
        private static SwitchableWaterrise Pool(Vector3 position, int plugged)
        {
            GameObject pool = new GameObject("Pool");
            // The pool stays inactive until every part and field is set.
            pool.SetActive(false);
            pool.transform.position = position;
            GameObject water = World.Child(pool, "Water");
            water.layer = LayerMask.NameToLayer("Water");
            water.transform.localScale = new Vector3(4f, 1f, 4f);
            water.AddComponent<BoxCollider>();
            GameObject pipes = World.Child(pool, "Pipes");
            GameObject pipes2 = World.Child(pool, "Pipes2");
            for (int i = 0; i < 3; i++)
            {
                World.Child(pipes2, "Stream" + i);
            }
            SwitchableWaterrise rise = pool.AddComponent<SwitchableWaterrise>();
            rise.waterTransform = water.transform;
            rise.pipesTransform = pipes.transform;
            rise.pipesTransform2 = pipes2.transform;
            // Full water sits 2 units above its start, the height the first assert checks.
            rise.waterFinalPosition = new Vector3(0f, 2f, 0f);
            Transform[] holes = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                holes[i] = World.Child(pool, "Hole" + i).transform;
                holes[i].localPosition = new Vector3(i - 1f, 0f, 0f);
                // The first `plugged` holes get a cube: 3 plugs every hole, while 2 leaves the
                // hole at x 1 open.
                if (i < plugged)
                {
                    GameObject cube = new GameObject("Cube");
                    // The cube goes at the hole's world position, y 1 with the pool a unit up.
                    cube.transform.position = holes[i].position;
                    cube.transform.localScale = 0.5f * Vector3.one;
                    cube.AddComponent<BoxCollider>();
                }
            }
            rise.cubeTransform1 = holes[0];
            rise.cubeTransform2 = holes[1];
            rise.cubeTransform3 = holes[2];
            pool.SetActive(true);
            return rise;
        }

        // The water rises all the way only when the three holes are plugged; otherwise it stays
        // a little above the bottom and drains again. (The pool stands a unit above the ground.)
        [Fact]
        public void WaterRisesFullyOnlyWithTheThreeHolesPlugged()
        {
            Samuel sam = World.Level();
            SwitchableWaterrise full = Pool(new Vector3(0f, 1f, 10f), 3);
            SwitchableWaterrise leaking = Pool(new Vector3(10f, 1f, 10f), 2);
            // One trigger switches both pools.
            World.AreaTrigger(new Vector3(-5f, 0.5f, 0f), full, leaking);
            Engine.Run(1f);

            sam.transform.position = new Vector3(-5f, 0.5f, 0f);
            Engine.Run(0.5f);
            // Sam steps off at once, and the pools go on rising without him there.
            sam.transform.position = Vector3.zero;
            Engine.Run(6.5f);
            Assert.Equal(2f, full.waterTransform.localPosition.y, 2);
            // With a hole open, the water stops at 0.2, a tenth of the full 2.
            Assert.Equal(0.2f, leaking.waterTransform.localPosition.y, 2);
            Assert.True(full.pipesTransform2.localScale.x > 0.9f);

            Engine.Run(5f);
            // Within five more seconds the leaking pool drains to its floor, and the full one has
            // started draining too.
            Assert.InRange(leaking.waterTransform.localPosition.y, 0f, 0.01f);
            Assert.True(full.waterTransform.localPosition.y < 2f);
            // The second pipes shrink back to zero width once the water drains.
            Assert.Equal(new Vector3(0f, 1f, 1f), full.pipesTransform2.localScale);
            Assert.Empty(Engine.exceptions);
        }

        // The box hidden under the water comes up (shown, a little under its floating height,
        // with its emerge sound) when Sam walks into the trigger, and only then; its buoyancy
        // against gravity then holds it still just under its floating height (the water's surface
        // plus its offset).
        [Fact]
        public void RiseFloatableTriggerBringsTheSunkenBoxUpWhenSamWalksIn()
        {
            Samuel sam = World.Level();
            GameObject water = new GameObject("Water");
            water.transform.position = new Vector3(0f, 2f, 10f);
            water.transform.localScale = new Vector3(0.4f, 1f, 0.4f);
            water.AddComponent<BoxCollider>();
            water.AddComponent<WaterPhysics>();
            GameObject box = World.Body("Box", new Vector3(0f, 0.6f, 10f)).gameObject;
            FloatingObject floating = box.AddComponent<FloatingObject>();
            // -1 is the value before the trigger; it must become -0.2 when the box comes up.
            floating.floatingOffsetY = -1f;
            RiseFloatableTrigger trigger = new GameObject("RiseFloatableTrigger").AddComponent<RiseFloatableTrigger>();
            trigger.transform.position = new Vector3(0f, 0.5f, 5f);
            trigger.triggerDimensions = new Vector3(2f, 2f, 2f);
            trigger.fo = floating;
            Engine.Run(1f);
            // The box is hidden from the start until the trigger fires.
            Assert.False(box.activeSelf);
            Assert.False(trigger.IsDone());

            sam.transform.position = new Vector3(0f, 0.5f, 5f);
            // One step is enough for the trigger to fire.
            Engine.Step();
            Assert.True(trigger.IsDone());
            Assert.True(box.activeSelf);
            Assert.Equal(-0.2f, floating.floatingOffsetY);
            Assert.Contains(FMODUnity.RuntimeManager.oneShots, s => s.path.EndsWith("Box emerge from water"));
            Engine.Run(0.5f);
            Assert.True(floating.IsInWater());
            // The box floats up from where it was hidden at 0.6.
            Assert.True(box.transform.position.y > 0.6f);
            Engine.Run(4f);
            Assert.True(floating.IsInWater());
            // Water at y 2 plus the -0.2 offset gives 1.8, and the box settles just below it.
            Assert.InRange(box.transform.position.y, 1.69f, 1.8f);
            Assert.True(box.GetComponent<Rigidbody>().velocity.magnitude < 0.01f);
            Assert.Empty(Engine.exceptions);
        }

        // The pool's wall: each hit by a moving object (one a second at most) moves it and spreads
        // the water, and lowers the pool's gate a little; the third hit pushes it out and opens the
        // gate.
        [Fact]
        public void ThreeHitsOnThePoolWallOpenItsGate()
        {
            World.Level();
            GameObject pool = new GameObject("Pool");
            pool.transform.position = new Vector3(0f, 0.5f, 10f);
            GameObject wallGo = World.Child(pool, "Wall");
            wallGo.transform.localScale = new Vector3(4f, 1f, 1f);
            wallGo.AddComponent<BoxCollider>();
            PoolPuzzle wall = wallGo.AddComponent<PoolPuzzle>();
            wall.water = World.Child(pool, "Water").transform;
            // Each counted hit moves the wall 0.1 in z and widens the water by 0.1 in x and z.
            wall.hitOffset = new Vector3(0f, 0f, 0.1f);
            wall.waterSpread = new Vector3(0.1f, 0f, 0.1f);
            GameObject gateGo = new GameObject("Gate");
            gateGo.transform.position = new Vector3(0f, 1f, 20f);
            gateGo.AddComponent<Rigidbody>().isKinematic = true;
            SwitchableDoor gate = gateGo.AddComponent<SwitchableDoor>();
            gate.finalPosition = new Vector3(0f, -2f, 0f);
            gate.openDuration = 2f;
            wall.switchables = new Switchable[] { gate };
            Engine.Run(1f);

            Throw(new Vector3(-1f, 0.5f, 9f));
            // At 0.3 s later this is inside the one-second wait, so the second cube counts as no
            // hit.
            Engine.Run(0.3f);
            Throw(new Vector3(1f, 0.5f, 9f));
            Engine.Run(1f);
            // After one hit, the wall is at z 0.1, the water is 1 + 0.1 = 1.1 wide, and the gate
            // is down from 1 to 0.9.
            Assert.Equal(new Vector3(0f, 0f, 0.1f), wallGo.transform.localPosition);
            Assert.Equal(1.1f, wall.water.localScale.x, 1);
            Assert.Equal(0.9f, gateGo.transform.position.y, 2);
            Assert.True(gate.IsAtStart());

            Throw(new Vector3(-1f, 0.5f, 9.1f));
            // These two are 1.2 s apart, so both count, as hits two and three.
            Engine.Run(1.2f);
            Throw(new Vector3(-1f, 0.5f, 9.1f));
            Engine.Run(0.5f);
            // The third hit pushes the wall out to z 1.2, well past the 0.3 that three steps of
            // 0.1 would give.
            Assert.Equal(1.2f, wallGo.transform.localPosition.z, 3);
            Assert.False(gate.IsAtStart());
            Engine.Run(2f);
            // The gate's finalPosition offset of -2 from y 1 ends it at -1 after its 2 s opening.
            Assert.Equal(-1f, gateGo.transform.position.y, 2);
            Assert.True(wall.water.localScale.x > 1.3f);
            Assert.Empty(Engine.exceptions);
        }

        // A cube sliding along the wall's face and into it.
        private static void Throw(Vector3 position)
        {
            GameObject cube = new GameObject("Cube");
            cube.transform.position = position;
            cube.transform.localScale = 0.5f * Vector3.one;
            cube.AddComponent<BoxCollider>();
            // The cube moves along x across the wall and in z into it.
            cube.AddComponent<Rigidbody>().velocity = new Vector3(1f, 0f, 3f);
        }

        // Switched, the drain first sets the pouring sound going, then after a second floats the
        // buoys over to their middle points and on to their targets, turning them to the target's
        // rotation, each at its own height.
        [Fact]
        public void PoolDrainMovesTheBuoysToTheirTargets()
        {
            World.Level();
            PoolDrainPuzzle drain = new GameObject("PoolDrain").AddComponent<PoolDrainPuzzle>();
            drain.buoyTransform = new Transform[2];
            drain.buoyMiddleTransform = new Transform[2];
            drain.buoyTargetTransform = new Transform[2];
            for (int i = 0; i < 2; i++)
            {
                drain.buoyTransform[i] = new GameObject("Buoy" + i).transform;
                // The buoys are at y 1 while middles and targets sit at y 0, to show that each
                // buoy keeps its own height.
                drain.buoyTransform[i].position = new Vector3(4f * i, 1f, 10f);
                drain.buoyMiddleTransform[i] = new GameObject("Middle" + i).transform;
                drain.buoyMiddleTransform[i].position = new Vector3(4f * i, 0f, 15f);
                drain.buoyTargetTransform[i] = new GameObject("Target" + i).transform;
                drain.buoyTargetTransform[i].position = new Vector3(4f * i + 5f, 0f, 15f);
                drain.buoyTargetTransform[i].rotation = Quaternion.Euler(0f, 90f, 0f);
            }
            World.Lever(new Vector3(1f, 0f, 0f), drain);
            Engine.Run(1f);
            FMOD.Studio.EventInstance pouring = FMODUnity.RuntimeManager.instances.Find(e => e.path.EndsWith("Water pouring loop"));
            // End is 1 while the drain is idle.
            Assert.Equal(1f, pouring.parameters["End"]);

            World.Tap("Interact");
            // Once switched, the pouring sound starts and End drops to 0.
            Assert.True(Engine.RunUntil(() => pouring.parameters["End"] == 0f, 3f));
            // Still inside the one-second wait, the buoys haven't moved.
            Engine.Run(0.9f);
            Assert.Equal(new Vector3(0f, 1f, 10f), drain.buoyTransform[0].position);
            Engine.Run(5.2f);
            // About 6 s in, buoy 1 has just reached its middle point at z 15 and only begun
            // towards x 9.
            Assert.Equal(15f, drain.buoyTransform[1].position.z, 1);
            Assert.InRange(drain.buoyTransform[1].position.x, 4f, 4.5f);
            Assert.Equal(1f, drain.buoyTransform[1].position.y);

            Engine.Run(8f);
            Assert.True(Vector3.Distance(new Vector3(5f, 1f, 15f), drain.buoyTransform[0].position) < 0.05f);
            Assert.True(Vector3.Distance(new Vector3(9f, 1f, 15f), drain.buoyTransform[1].position) < 0.05f);
            Assert.Equal(0f, Quaternion.Angle(drain.buoyTargetTransform[1].rotation, drain.buoyTransform[1].rotation), 1);
            // End goes back to 1 once the buoys are done.
            Assert.Equal(1f, pouring.parameters["End"]);
            Assert.Empty(Engine.exceptions);
        }

        // Every three seconds the water's edge rings each object standing in it (not the floor)
        // with waves, twice; each wave grows from nothing and fades out over two seconds.
        [Fact]
        public void WaterEdgesRingObjectsInTheWaterWithFadingWaves()
        {
            World.Level();
            GameObject wave = Engine.Prefab("Wave");
            // The wave is white at scale 2, so its fade and growth can be read off it.
            wave.AddComponent<MeshRenderer>().material.color = Color.white;
            wave.transform.localScale = new Vector3(2f, 2f, 2f);
            wave.AddComponent<WaveFadeout>();
            WaterEdges edges = new GameObject("WaterEdges").AddComponent<WaterEdges>();
            edges.transform.position = new Vector3(0f, 0.2f, 10f);
            edges.triggerDimensions = new Vector3(6f, 2f, 6f);
            edges.wave = wave;
            GameObject post = new GameObject("Post");
            post.transform.position = new Vector3(0f, 0.5f, 10f);
            post.AddComponent<BoxCollider>();
            // One step makes a full ring, and only the post gets waves.
            Engine.Step();
            // a 1x1 post: 6 waves along its x sides and 10 along its z sides, at the water's height
            WaveFadeout[] waves = Object.FindObjectsOfType<WaveFadeout>();
            Assert.Equal(16, waves.Length);
            Assert.All(waves, w => Assert.Equal(0.2f, w.transform.position.y));
            // This is a wave on the post's +x face at x 0.5, at the water's y of 0.2.
            Assert.Contains(waves, w => w.transform.position == new Vector3(0.5f, 0.2f, 10f));
            Engine.Run(0.4f);
            // The second ring, 0.4 s after the first, doubles the count.
            Assert.Equal(32, Object.FindObjectsOfType<WaveFadeout>().Length);
            Engine.Run(0.6f);
            // Halfway through its two seconds, a wave's alpha is about 0.5 and its scale about 1
            // of its 2.
            Assert.InRange(waves[0].GetComponent<MeshRenderer>().material.color.a, 0.45f, 0.55f);
            Assert.InRange(waves[0].transform.localScale.x, 0.9f, 1.1f);

            Engine.Run(1.5f);
            // By 2.5 s every wave has faded and gone.
            Assert.Empty(Object.FindObjectsOfType<WaveFadeout>());
            Engine.Run(0.6f);
            // At 3.1 s the next round starts with one new ring of 16.
            Assert.Equal(16, Object.FindObjectsOfType<WaveFadeout>().Length);
            Assert.Empty(Engine.exceptions);
        }

        // The caustics projector slides along its direction and starts over past its offset.
        [Fact]
        public void WaterProjectorSlidesAndWrapsBack()
        {
            World.Level();
            GameObject pool = new GameObject("Pool");
            pool.transform.position = new Vector3(5f, 0f, 0f);
            WaterProjector projector = World.Child(pool, "Projector").AddComponent<WaterProjector>();
            projector.transform.localPosition = new Vector3(0f, 3f, 0f);
            projector.speed = 2f;
            Engine.Run(0.4f);
            // Speed 2 for 0.4 s moves it 0.8 in local x, which is 5.8 in world x with the pool at
            // 5.
            Assert.InRange(projector.transform.localPosition.x, 0.75f, 0.85f);
            Assert.InRange(projector.transform.position.x, 5.75f, 5.85f);
            Engine.Run(0.2f);
            // At 2 x 0.6 = 1.2 it would be past its offset, so it has started over near 0.
            Assert.True(projector.transform.localPosition.x < 0.2f);
            // Only x moves.
            Assert.Equal(3f, projector.transform.localPosition.y);
            Assert.Empty(Engine.exceptions);
        }

        // The valley's middle water is a barrel: drinking there cools Sam, who then stays safe by
        // it; a one-time barrel gives one drink, until a checkpoint loads it as it was.
        [Fact]
        public void DrinkingAtAWaterBarrelCoolsSamOnce()
        {
            Samuel sam = World.Level();
            DeathValley valley = World.DeathValley();
            // This adds a middle water location at the barrel with a safe radius of 2; the first
            // and last locations stay as they were.
            valley.waterLocations = new[]
            {
                valley.waterLocations[0],
                new DeathValley.WaterLocation { waterPosition = new Vector3(5f, 0f, 8f), secondsToDeath = 6, safeZoneRadius = 2f },
                valley.waterLocations[1],
            };
            GameObject barrelGo = new GameObject("WaterBarrel");
            barrelGo.transform.position = new Vector3(5f, 0.5f, 8f);
            MeshRenderer barrelRenderer = barrelGo.AddComponent<MeshRenderer>();
            WaterBarrel barrel = barrelGo.AddComponent<WaterBarrel>();
            barrel.oneTimeUse = true;
            barrel.offMaterial = new Material(barrelRenderer.material);
            barrel.offMaterial.name = "Off";
            Engine.Run(1f);
            sam.transform.position = new Vector3(0f, 0.5f, 10f);
            Engine.Step();
            // Sam is 0.5 from the barrel, inside its safe radius of 2.
            sam.transform.position = new Vector3(5f, 0.5f, 8.5f);
            Engine.Run(0.5f);

            World.Tap("Interact");
            Assert.False(barrel.canDrink);
            // Unity names the renderer's material copy after its source plus a suffix, hence
            // StartsWith.
            Assert.StartsWith("Off", barrelRenderer.material.name);
            // 10 s is past the 6 s to death, yet Sam lives.
            Engine.Run(10f);
            Assert.True(Samuel.isAlive);
            World.Tap("Interact");
            // A second Interact on the used barrel plays no second drink.
            Assert.Single(FMODUnity.RuntimeManager.oneShots, s => s.path.EndsWith("Water drinking"));

            // Loading the checkpoint gives the drink back.
            barrel.OnCheckpointLoad(true);
            Assert.True(barrel.canDrink);
            Assert.DoesNotContain("Off", barrelRenderer.material.name);
            Assert.Empty(Engine.exceptions);
        }

        // A drawn blower by the water blows the crate floating in its lane the way it faces; the
        // crate floating beside the lane stays.
        [Fact]
        public void BlowerBlowsTheCrateFloatingInItsLane()
        {
            World.Level();
            GameObject water = new GameObject("Water");
            water.transform.position = new Vector3(0f, 1f, 10f);
            water.AddComponent<BoxCollider>();
            water.AddComponent<WaterPhysics>();
            // This crate lines up with the blower at x 0; the other one is 3 to the side.
            Rigidbody inLane = World.Body("Crate", new Vector3(0f, 1f, 8f));
            Rigidbody beside = World.Body("Crate", new Vector3(3f, 1f, 8f));
            inLane.gameObject.AddComponent<FloatingObject>();
            beside.gameObject.AddComponent<FloatingObject>();
            // Two seconds for both crates to settle afloat.
            Engine.Run(2f);
            Assert.True(inLane.GetComponent<FloatingObject>().IsInWater());
            Vector3 start = inLane.position;
            Vector3 besideStart = beside.position;

            GameObject blower = new GameObject("Blower");
            blower.tag = "GreenBlower";
            blower.transform.position = new Vector3(0f, 0.5f, 5f);
            blower.AddComponent<BoxCollider>();
            blower.AddComponent<Blower>().setBlowerRotation(2);
            Engine.Run(4f);
            // The crate is blown more than 0.5 along z, the way the blower faces, with no drift in
            // x.
            Assert.True(inLane.position.z - start.z > 0.5f);
            Assert.Equal(start.x, inLane.position.x, 2);
            Assert.True(Vector3.Distance(besideStart, beside.position) < 0.05f);
            Assert.Empty(Engine.exceptions);
        }
    }
}
