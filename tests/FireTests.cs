/*
 * Exercises the fire mechanics end to end. Each xUnit fact builds a small scene through World
 * helpers or bare GameObjects, advances simulated time with Engine.Run, Engine.Step and
 * Engine.RunUntil, and then checks component state, transforms and whether objects were destroyed.
 * RunUntil's boolean result is wrapped in Assert.True, so a condition that is not met within the
 * given seconds fails the test. The private builders Rope, Bush and Ball assemble the minimal
 * hierarchies the rope, bush and plank facts hand to their components. Every fact ends by
 * asserting that Engine.exceptions is empty, so anything collected there during the simulated
 * frames fails the test even when the state checks pass.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class FireTests : GameTest
    {
        /// <summary>
        /// One drawn fire beside the burnable is enough to light it. The check runs in stages:
        /// burn-down starts within 10 seconds with every spawned fire allowed to burn, the scale
        /// settles within 5 more, the collider is switched off, and 3 seconds later the fires are
        /// gone.
        /// </summary>
        [Fact]
        public void DrawnFireSetsABurnableBurningAndItBurnsDown()
        {
            World.Level();
            World.DesertFirePrefab();
            BurnableObject burnable = World.Burnable(new Vector3(0f, 0.5f, 5f), 3);
            Engine.Run(1f);
            // One second with no fire nearby shows that the burnable does not light on its own.
            Assert.False(burnable.startedBurning);

            World.DrawnFire(new Vector3(-1f, 0.5f, 5f));
            Assert.True(Engine.RunUntil(() => burnable.BurnDownStarted(), 10f));

            Assert.True(burnable.IsAllBurning());
            Assert.All(burnable.fireGameObject, fire => Assert.True(fire.GetComponent<FireBurning>().canBurn));
            // Unity's Vector3 == compares within a tiny tolerance, so the scale has to actually
            // reach burnFinalScale, not just approach it.
            Assert.True(Engine.RunUntil(() => burnable.transform.localScale == burnable.burnFinalScale, 5f));
            Assert.True(burnable.doneBurning);
            Assert.False(burnable.GetComponent<Collider>().enabled);
            Engine.Run(3f);
            // Unity's overloaded == reports destroyed objects as null, so this passes only if each
            // fire object has been destroyed, not merely disabled.
            Assert.All(burnable.fireGameObject, fire => Assert.True(fire == null));
            Assert.Empty(Engine.exceptions);
        }

        // A burnable that needs two fires is not lit by one; the fires it grows are the ones that spread.
        [Fact]
        public void BurnableNeedsAsManyFiresAsAsked()
        {
            World.Level();
            World.DesertFirePrefab();
            BurnableObject burnable = World.Burnable(new Vector3(0f, 0.5f, 5f), 2);
            // The threshold is set after World.Burnable returns. The campfire at x = -0.5 alone
            // stays below it, and the second one at x = 0.5 brings the count to two.
            burnable.firesNeededToBurn = 2;
            World.Campfire(new Vector3(-0.5f, 0.5f, 5f));
            Engine.Run(2f);
            Assert.False(burnable.StartedBurning());

            World.Campfire(new Vector3(0.5f, 0.5f, 5f));
            Assert.True(Engine.RunUntil(() => burnable.IsAllBurning(), 5f));
            Assert.True(Engine.RunUntil(() => burnable.doneBurning, 10f));
            Assert.Empty(Engine.exceptions);
        }

        [Fact]
        public void CoalChunkLightsFromADrawnFire()
        {
            World.Level();
            CoalChunk chunk = World.CoalChunk(new Vector3(0f, 0.5f, 5f));
            // The offset is applied relative to the chunk: (0, 0.5, 5) + (0, 0.3, 0) gives the (0,
            // 0.8, 5) expected for the fire below.
            chunk.burningFirePosition = new Vector3(0f, 0.3f, 0f);
            GameObject coal = chunk.gameObject;
            Engine.Run(1f);
            Assert.False(chunk.IsBurning());

            World.DrawnFire(new Vector3(0.3f, 0.5f, 5f));
            Assert.True(Engine.RunUntil(() => chunk.IsBurning(), 2f));
            // The child fire is looked up one frame after IsBurning turns true, not in the same
            // frame.
            Engine.Step();
            FireBurning fire = coal.GetComponentInChildren<FireBurning>();
            Assert.True(fire.canBurn);
            Assert.False(fire.fallDown);
            Assert.Equal(new Vector3(0f, 0.8f, 5f), fire.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        // A bridge held by two ropes: burning one rope sags it, burning both drops it.
        [Fact]
        public void BurningRopesDropTheBridge()
        {
            World.Level();
            GameObject curves = new GameObject("InkedCurves");
            curves.AddComponent<InkedCurves>().fadeInSmoothSharp = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            GameObject bridge = new GameObject("Bridge");
            // The bridge stays inactive while it is configured. AddComponent on an active object
            // runs Awake and OnEnable at once, and at that point ropes and offsets would not yet
            // be assigned.
            bridge.SetActive(false);
            bridge.transform.position = new Vector3(0f, 2f, 10f);
            bridge.AddComponent<Rigidbody>().isKinematic = true;
            RopeHeld held = bridge.AddComponent<RopeHeld>();
            held.ropes = new[] { Rope(new Vector3(-2f, 0.5f, 10f)), Rope(new Vector3(2f, 0.5f, 10f)) };
            held.middlePosition = new Vector3(0f, -0.5f, 0f);
            held.finalPosition = new Vector3(0f, -2f, 0f);
            held.finalRotation = new Vector3(90f, 0f, 0f);
            bridge.SetActive(true);

            World.DrawnFire(new Vector3(-2f, 0.5f, 10f));
            // Each rope has a single RopeSegment child, so a childCount of zero means the first
            // rope's segment has burned away.
            Assert.True(Engine.RunUntil(() => held.ropes[0].childCount == 0, 5f));
            Engine.Run(1.5f);
            Assert.False(held.IsBurnedDown());
            // With one rope gone the bridge sits at 2 + (-0.5) = 1.5, its middlePosition offset.
            // The untouched rope still has its one segment.
            Assert.Equal(new Vector3(0f, 1.5f, 10f), bridge.transform.position);
            Assert.Equal(1, held.ropes[1].childCount);

            World.DrawnFire(new Vector3(2f, 0.5f, 10f));
            Assert.True(Engine.RunUntil(() => held.IsBurnedDown(), 5f));
            Engine.Run(2.5f);
            // The final height is -0.5 = 2 + (-0.5) + (-2). The finalPosition offset lands on top
            // of the sagged position, not on the starting one.
            Assert.Equal(new Vector3(0f, -0.5f, 10f), bridge.transform.position);
            Assert.Equal(Quaternion.Euler(90f, 0f, 0f), bridge.transform.rotation);
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// Builds a rope root at the given world position with one collidable RopeSegment child.
        /// The bridge fact tracks the burn through the root's childCount.
        /// </summary>
        private static Transform Rope(Vector3 position)
        {
            GameObject rope = new GameObject("Rope");
            rope.transform.position = position;
            GameObject segment = World.Child(rope, "RopeSegment");
            segment.AddComponent<BoxCollider>();
            segment.AddComponent<RopeSegment>();
            return rope.transform;
        }

        // The TNT blows up when a fire reaches it: nearby bodies are pushed away and the crate is gone.
        [Fact]
        public void TntExplodesAndPushesBodiesAway()
        {
            World.Level();
            GameObject crate = new GameObject("Tnt");
            crate.transform.position = new Vector3(0f, 0.5f, 5f);
            crate.AddComponent<BoxCollider>();
            Tnt tnt = crate.AddComponent<Tnt>();
            Rigidbody body = World.Body("Box", new Vector3(2f, 0.5f, 5f));
            GameObject box = body.gameObject;
            // Even at mass 1000 the box must end up moving in +x, away from the crate at x = 0.
            body.mass = 1000f;
            Engine.Run(1f);
            Assert.False(tnt.IsExploded());

            // The fire is drawn 0.3 units in z from the crate.
            World.DrawnFire(new Vector3(0f, 0.5f, 5.3f));
            Assert.True(Engine.RunUntil(() => tnt.IsExploded(), 2f));
            Engine.Run(1.5f);
            // activeSelf is read through the crate reference, which would throw if the crate had
            // been destroyed. So the explosion is expected to deactivate the crate.
            Assert.False(crate.activeSelf);
            Assert.True(body.velocity.x > 0f);
            Assert.True(box.transform.position.x > 2f);
            Assert.Empty(Engine.exceptions);
        }

        // Bushes burn down when the drawn fire touches them, and take the drawn fire back.
        [Fact]
        public void BushesBurnDownUnderADrawnFire()
        {
            World.Level();
            // One prefab serves as the flames for both bushes.
            GameObject flames = Engine.Prefab("BushFire");
            GameObject bush = Bush("Bush", new Vector3(0f, 0.5f, 5f), flames);
            GameObject seed = new GameObject("Seed");
            seed.transform.position = new Vector3(0f, 1.5f, 5f);
            BushBurn burn = bush.AddComponent<BushBurn>();
            burn.fireBurning = flames;
            burn.seed = seed;
            // The red bush is 10 units away, so each bush is reached only by the fire drawn next
            // to it.
            GameObject redBush = Bush("RedBush", new Vector3(10f, 0.5f, 5f), flames);
            RedBushBurn redBurn = redBush.AddComponent<RedBushBurn>();
            redBurn.fireBurning = flames;
            Engine.Run(1f);
            Assert.Equal(Vector3.one, bush.transform.localScale);

            Fire fire = World.DrawnFire(new Vector3(0.5f, 0.5f, 5f));
            World.DrawnFire(new Vector3(10.5f, 0.5f, 5f));
            Assert.True(Engine.RunUntil(() => burn.IsDone() && redBurn.IsDone(), 10f));
            Assert.True(fire == null);
            // The bush must shrink to about (0.8, 0.2, 0.8), within a distance of 0.01.
            Assert.True(Vector3.Distance(new Vector3(0.8f, 0.2f, 0.8f), bush.transform.localScale) < 0.01f);
            // The seed drops from y = 1.5 to 0.7, compared to two decimals.
            Assert.Equal(0.7f, seed.transform.position.y, 2);
            Assert.False(redBush.GetComponent<BoxCollider>().enabled);
            Engine.Run(2f);
            // Unity names instantiated copies "BushFire(Clone)". Two seconds after both bushes
            // finish, no such flame copy may remain.
            Assert.DoesNotContain(GameObject.FindObjectsOfType<Transform>(), t => t.name == "BushFire(Clone)");
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// Gives the bush a box collider and three FirePosition children at local x = -1, 0 and 1,
        /// each 0.5 up.
        /// </summary>
        private static GameObject Bush(string name, Vector3 position, GameObject flames)
        {
            GameObject bush = new GameObject(name);
            bush.transform.position = position;
            bush.AddComponent<BoxCollider>();
            for (int i = 0; i < 3; i++)
            {
                World.Child(bush, "FirePosition" + i).transform.localPosition = new Vector3(i - 1f, 0.5f, 0f);
            }
            return bush;
        }

        // A fire drawn away from the plank leaves it as it is; one drawn on it turns it red, and then
        // a ball that rolls onto it burns away; once the fire has gone the plank cools back.
        [Fact]
        public void AFireOnThePlankTurnsItRedAndItBurnsTheBallOnIt()
        {
            World.Level();
            GameObject plank = new GameObject("Plank");
            plank.transform.position = new Vector3(0f, 0.5f, 5f);
            plank.transform.localScale = new Vector3(4f, 0.2f, 1f);
            plank.AddComponent<BoxCollider>();
            // Renderer.material returns the renderer's own material instance, and this test
            // watches its colour.
            Material material = World.Child(plank, "Mesh").AddComponent<MeshRenderer>().material;
            plank.AddComponent<PlankFire>();
            Color start = material.color;
            // Only the green channel of this tint is compared, to two decimals: 85/255 ≈ 0.33.
            Color red = new Color(203f / 255f, 85f / 255f, 65f / 255f, 1f);
            // This fire is 3 units behind the plank in z and must leave its colour unchanged.
            World.DrawnFire(new Vector3(0f, 0.5f, 8f));
            GameObject ball = Ball(new Vector3(-1f, 0.7f, 5f));
            Engine.Run(4f);
            Assert.Equal(start, material.color);
            // The first ball rests on the cold plank and keeps its 0.6 scale.
            Assert.Equal(0.6f * Vector3.one, ball.transform.localScale);

            Fire fire = World.DrawnFire(new Vector3(1f, 1f, 5f));
            Engine.Run(3.5f);
            Assert.Equal(red.g, material.color.g, 2);
            // After the plank turns red, the ball already lying on it still exists. The newly
            // dropped second ball at x = 1 must be destroyed within 3 seconds.
            Assert.True(ball != null);
            GameObject second = Ball(new Vector3(1f, 0.7f, 5f));
            Assert.True(Engine.RunUntil(() => second == null, 3f));

            // Seven seconds after the fire is destroyed, the green channel must be back at its
            // starting value.
            Object.Destroy(fire.gameObject);
            Engine.Run(7f);
            Assert.Equal(start.g, material.color.g, 2);
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// Builds a rigidbody sphere tagged "Sphere" at scale 0.6, matching the scale checked
        /// above.
        /// </summary>
        private static GameObject Ball(Vector3 position)
        {
            GameObject ball = new GameObject("Sphere");
            ball.tag = "Sphere";
            ball.transform.position = position;
            ball.transform.localScale = 0.6f * Vector3.one;
            ball.AddComponent<SphereCollider>();
            ball.AddComponent<Rigidbody>();
            return ball;
        }

        // Burning burners' flames reach Sam who walks into them after they started: the harmless
        // one leaves him alive, the one set to kill kills him.
        [Fact]
        public void BurnerFlamesKillSamOnlyWhenSetTo()
        {
            Samuel sam = World.Level();
            // The last argument is false for the burner expected to spare Sam and true for the one
            // that kills him.
            Burner harmless = World.Burner(new Vector3(-5f, 0.5f, 0f), false);
            World.Burner(new Vector3(5f, 0.5f, 0f), true);
            Engine.Run(2f);
            // Exactly two FMOD instances whose path equals the harmless burner's sound clip must
            // be playing after two seconds.
            Assert.Equal(2, FMODUnity.RuntimeManager.instances.Count(i => i.path == harmless.soundClip && i.playing));

            // Sam is placed at z = 3 in front of each burner in turn, only after the flames have
            // been running for two seconds.
            sam.transform.position = new Vector3(-5f, 0f, 3f);
            Engine.Run(1f);
            Assert.True(Samuel.isAlive);
            sam.transform.position = new Vector3(5f, 0f, 3f);
            // The 0.1 second window requires the deadly flames to kill almost at once.
            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 0.1f));
            Assert.Empty(Engine.exceptions);
        }

        // Black fire takes the collider off untagged things that enter it, and only those.
        [Fact]
        public void BlackFireBurnsAwayUntaggedColliders()
        {
            World.Level();
            GameObject blackFire = new GameObject("BlackFire");
            blackFire.transform.position = new Vector3(0f, 0.5f, 5f);
            blackFire.AddComponent<BoxCollider>().isTrigger = true;
            blackFire.AddComponent<BlackFireBurn>();
            GameObject crate = new GameObject("Crate");
            crate.transform.position = new Vector3(0f, 0.5f, 5.5f);
            crate.AddComponent<BoxCollider>();
            crate.AddComponent<Rigidbody>().isKinematic = true;
            GameObject cube = new GameObject("Cube");
            cube.tag = "Cube";
            cube.transform.position = new Vector3(0f, 0.5f, 4.5f);
            cube.AddComponent<BoxCollider>();
            cube.AddComponent<Rigidbody>().isKinematic = true;

            // Both kinematic boxes overlap the trigger, half a unit to either side. The tag alone
            // decides which one loses its collider within 0.1 seconds.
            Engine.Run(0.1f);
            Assert.False(crate.GetComponent<Collider>().enabled);
            Assert.True(cube.GetComponent<Collider>().enabled);
            Assert.Empty(Engine.exceptions);
        }

        // The desert valley: walking in heats Sam up until he dies of the heat, unless he stays by the water.
        [Fact]
        public void DeathValleyHeatKillsSamAwayFromWater()
        {
            Samuel sam = World.Level();
            DeathValley valley = World.DeathValley();
            Engine.Run(1f);
            Assert.True(Samuel.isAlive);

            // Moving Sam to z = 10 puts him inside the valley.
            sam.transform.position = new Vector3(0f, 0.5f, 10f);
            Engine.Run(0.3f);
            Assert.True(Samuel.isAlive);
            // The camera's chromatic aberration rises above zero while he heats up.
            Assert.True(CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().chromaticAberration > 0f);
            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 5f));
            Engine.Step();
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// Two phases that must both leave Sam alive for ten seconds. First he enters the valley
        /// for one frame, then stands by the water at z = 0.5. Then he walks in for half a second
        /// and leaves past z = 30.
        /// </summary>
        [Fact]
        public void DeathValleyDoesNotHeatSamByTheWaterOrAfterTheExit()
        {
            Samuel sam = World.Level();
            DeathValley valley = World.DeathValley();
            sam.transform.position = new Vector3(0f, 0.5f, 10f);
            // A single frame at z = 10 registers Sam as inside before he moves to the water.
            Engine.Step();
            sam.transform.position = new Vector3(0f, 0.5f, 0.5f);
            Engine.Run(10f);
            Assert.True(Samuel.isAlive);

            sam.transform.position = new Vector3(0f, 0.5f, 10f);
            Engine.Run(0.5f);
            sam.transform.position = new Vector3(0f, 0.5f, 30f);
            Engine.Step();
            // After passing z = 30, sideways movement must not restart the heat. The aberration
            // has to be back to exactly zero.
            sam.transform.position = new Vector3(5f, 0.5f, 30f);
            Engine.Run(10f);
            Assert.True(Samuel.isAlive);
            Assert.Equal(0f, CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().chromaticAberration);
            Assert.Empty(Engine.exceptions);
        }
    }
}
