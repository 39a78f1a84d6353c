/*
 * Each test builds a level with World.Level, places a walking buddy or Love with World.Walker,
 * sets up one buddy or Love scene component with checkpoint markers and trigger boxes, then drives
 * the game with Engine.Run, Step and RunUntil. It checks where the walkers end up, whether Sam can
 * be controlled, and that Engine.exceptions stayed empty. Checkpoints builds the ordered marker
 * children that the components walk through, and AssertNear and Flat compare positions, Flat in
 * the ground plane only. Some tests set or call static buddy state directly (Buddy.isBusy,
 * Buddy.CancelBuddyAction, Buddy.Teleport) instead of going through a component.
 */
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class BuddyTests : GameTest
    {
        // A parent of hidden waypoint markers.
        private static Transform Checkpoints(GameObject parent, params Vector3[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                GameObject point = World.Child(parent, "Checkpoint" + i);
                point.transform.position = points[i];
                // The renderer lets a test check that the scene component hides its markers, as
                // the first test does after one second.
                point.AddComponent<MeshRenderer>();
            }
            return parent.transform;
        }

        /// <summary>
        /// A tolerance of a thousandth of a unit suits positions the code sets outright rather than
        /// reaches by walking; the message prints both vectors on failure.
        /// </summary>
        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.001f, "expected " + expected + ", was " + actual);
        }

        /// <summary>
        /// Distance in the x-z plane only, so height does not count; for (5, 0, 3) and (0, 0.5, 0)
        /// it gives the square root of 34, about 5.83.
        /// </summary>
        private static float Flat(Vector3 a, Vector3 b)
        {
            return Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));
        }

        // Sam walks into the template's trigger: the buddy appears at the first checkpoint and walks
        // to the second.
        [Fact]
        public void BuddyCutsceneTemplateWalksTheBuddyWhenSamEnters()
        {
            Samuel sam = World.Level();
            GameObject buddy = World.Walker<BuddyController, Buddy>("Buddy", new Vector3(-30f, 0f, 0f));
            BuddyCutsceneTemplate cutscene = new GameObject("BuddyCutscene").AddComponent<BuddyCutsceneTemplate>();
            cutscene.transform.position = new Vector3(10f, 0f, 0f);
            // Checkpoints sit under a child object here, unlike the area trigger test, which puts
            // them straight on the component's own object.
            cutscene.buddyCheckpoints = Checkpoints(World.Child(cutscene.gameObject, "Checkpoints"),
                new Vector3(12f, 0f, 0f), new Vector3(12f, 0f, 4f));
            cutscene.triggerDimensions = new Vector3(2f, 2f, 2f);

            Engine.Run(1f);
            Assert.Equal(-30f, buddy.transform.position.x, 3);
            // After a second with Sam away from the trigger, the buddy has not moved and the first
            // marker's renderer is already off.
            Assert.False(cutscene.buddyCheckpoints.GetChild(0).GetComponent<MeshRenderer>().enabled);

            // Sam is put at the cutscene's position (10, 0.5, 0), inside the 2-unit trigger box.
            sam.transform.position = new Vector3(10f, 0.5f, 0f);
            // One step is enough: the buddy is put on the first checkpoint at once rather than
            // walked there, hence the tight AssertNear.
            Engine.Step();
            AssertNear(new Vector3(12f, 0f, 0f), buddy.transform.position);

            // Arrival by walking is only near, so Flat within 0.1 and up to 20 s of game time; the
            // height check then shows the buddy stayed on the ground.
            Assert.True(Engine.RunUntil(() => Flat(buddy.transform.position, new Vector3(12f, 0f, 4f)) < 0.1f, 20f));
            Assert.Equal(0f, buddy.transform.position.y, 1);
            Assert.Empty(Engine.exceptions);
        }

        // Buddy.CancelBuddyAction (a checkpoint restart) stops the walk and sends the buddy away;
        // the cutscene is no longer listening afterwards.
        [Fact]
        public void CancelBuddyActionStopsTheTemplateWalk()
        {
            Samuel sam = World.Level();
            GameObject buddy = World.Walker<BuddyController, Buddy>("Buddy", new Vector3(-30f, 0f, 0f));
            BuddyCutsceneTemplate cutscene = new GameObject("BuddyCutscene").AddComponent<BuddyCutsceneTemplate>();
            cutscene.buddyCheckpoints = Checkpoints(World.Child(cutscene.gameObject, "Checkpoints"),
                new Vector3(2f, 0f, 0f), new Vector3(2f, 0f, 20f));
            cutscene.triggerDimensions = new Vector3(2f, 2f, 2f);

            // Sam is not moved, yet after 2 s the buddy's z lies strictly between the checkpoints'
            // 0 and 20, so the walk is already under way.
            Engine.Run(2f);
            Assert.True(buddy.transform.position.z > 0.2f && buddy.transform.position.z < 19f);

            Buddy.CancelBuddyAction();
            // The cancel moves the buddy to (4500, 0, 0) within the same call, before any step.
            AssertNear(new Vector3(4500f, 0f, 0f), buddy.transform.position);
            Engine.Run(1f);
            // A further second leaves x at 4500 and z at 0: the walk toward z 20 does not resume.
            Assert.Equal(4500f, buddy.transform.position.x, 3);
            Assert.Equal(0f, buddy.transform.position.z, 3);

            Buddy.Teleport(new Vector3(-5f, 0f, 0f));
            // After Teleport to x -5 a second cancel leaves the buddy there, so the move to 4500
            // happened only on the first cancel.
            Buddy.CancelBuddyAction();
            Assert.Equal(-5f, buddy.transform.position.x, 3);
            Assert.Empty(Engine.exceptions);
        }

        // The area trigger: the buddy spawns when Sam enters the spawn box, and when he enters the
        // action box Sam is stopped, the buddy waves and walks its waypoints, waiting at each for Sam
        // to come near, then walks away out of the level and Sam gets control back.
        [Fact]
        public void BuddyAreaTriggerSpawnWalksItsWaypointsAndWaitsForSam()
        {
            Samuel sam = World.Level();
            GameObject buddy = World.Walker<BuddyController, Buddy>("Buddy", new Vector3(-30f, 0f, 0f));
            BuddyAreaTriggerSpawn area = new GameObject("BuddyArea").AddComponent<BuddyAreaTriggerSpawn>();
            // Here the markers are direct children of the area object.
            Checkpoints(area.gameObject, new Vector3(5f, 0f, 0f), new Vector3(5f, 0f, 3f), new Vector3(5f, 0f, 6f));
            // The spawn box is 10 units behind the origin, apart from the action box, whose
            // position is left unset.
            area.spawnTriggerPosition = new Vector3(0f, 0f, -10f);
            area.spawnTriggerDimensions = new Vector3(2f, 2f, 2f);
            area.actionTriggerDimensions = new Vector3(2f, 2f, 2f);
            area.buddyAction = BuddyAreaTriggerSpawn.BuddyAction.Wave;
            area.buddyMovement = BuddyAreaTriggerSpawn.BuddyMovement.WalkAway;
            area.samuelMovement = BuddyAreaTriggerSpawn.SamuelMovement.ForceStop;
            // Sam must be within 2 units of the waypoint the buddy stands on before it walks on.
            area.waypointWaitRadius = 2f;

            // Sam starts inside the action box, but nothing happens before the buddy has spawned.
            Engine.Run(0.5f);
            Assert.False(area.ActionDone());
            Assert.Equal(-30f, buddy.transform.position.x, 3);

            // Moving Sam into the spawn box: one step puts the buddy on the first waypoint (5, 0,
            // 0).
            sam.transform.position = new Vector3(0f, 0.5f, -10f);
            Engine.Step();
            AssertNear(new Vector3(5f, 0f, 0f), buddy.transform.position);

            // Back at the origin Sam enters the action box; the same step marks the action done
            // and takes Sam's control.
            sam.transform.position = new Vector3(0f, 0.5f, 0f);
            Engine.Step();
            Assert.True(area.ActionDone());
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(Engine.RunUntil(() => Flat(buddy.transform.position, new Vector3(5f, 0f, 3f)) < 0.1f, 10f));

            // Sam is farther than the wait radius from the waypoint: the buddy does not go on.
            Engine.Run(5f);
            // Sam is still at (0, 0.5, 0), about 5.83 units in the ground plane from (5, 0, 3), so
            // after 5 s the buddy has not gone on and Sam is still held.
            Assert.True(buddy.transform.position.x < 10f);
            Assert.False(Samuel.samuelController.CanControl());

            // At (4, 0.5, 3) Sam is 1 unit from the waypoint, inside the radius of 2, so the buddy
            // walks the last waypoint and off.
            sam.transform.position = new Vector3(4f, 0.5f, 3f);
            Assert.True(Engine.RunUntil(() => buddy.transform.position.x > 3000f, 10f));
            // WalkAway ends with the buddy set at (4000, 0, 0), and only then does Sam get control
            // back.
            AssertNear(new Vector3(4000f, 0f, 0f), buddy.transform.position);
            Assert.True(Samuel.samuelController.CanControl());
            Assert.Empty(Engine.exceptions);
        }

        // The switch-hole cutscene: the buddy waits at its spawn until Sam steps in, then pushes
        // the sphere to the second checkpoint, walks off to the third and leaves; Sam is held meanwhile.
        [Fact]
        public void BuddySwitchholeCutscenePushesTheSphereWhileSamWaits()
        {
            Samuel sam = World.Level();
            GameObject buddy = World.Walker<BuddyController, Buddy>("Buddy", new Vector3(-30f, 0f, 0f));
            BuddySwitchholeCutscene cutscene = new GameObject("Switchhole").AddComponent<BuddySwitchholeCutscene>();
            cutscene.buddyCheckpoints = Checkpoints(World.Child(cutscene.gameObject, "Checkpoints"),
                new Vector3(6f, 0f, 0f), new Vector3(6f, 0f, 2f), new Vector3(6f, 0f, 5f));
            cutscene.spawnTriggerDimensions = new Vector3(2f, 2f, 2f);
            cutscene.triggerPosition = new Vector3(0f, 0f, 4f);
            cutscene.triggerDimensions = new Vector3(2f, 2f, 2f);
            // The sphere starts kinematic so the test can see the cutscene hand it to physics.
            cutscene.sphereRigid = new GameObject("Sphere").AddComponent<Rigidbody>();
            cutscene.sphereRigid.isKinematic = true;
            Animator animator = buddy.GetComponent<Animator>();

            // The spawn box has no position set; after one second with Sam unmoved, the buddy
            // already stands on the first checkpoint and Sam still has control.
            Engine.Run(1f);
            AssertNear(new Vector3(6f, 0f, 0f), buddy.transform.position);
            Assert.True(Samuel.samuelController.CanControl());

            // Entering the action box at z 4: within 2.1 s Sam is held, the sphere is no longer
            // kinematic and the SpherePush animator flag is set.
            sam.transform.position = new Vector3(0f, 0.5f, 4f);
            Engine.Run(2.1f);
            Assert.False(Samuel.samuelController.CanControl());
            Assert.False(cutscene.sphereRigid.isKinematic);
            Assert.True(animator.GetBool("SpherePush"));
            // The push ends when the flag clears, with the buddy within 0.2 of the second
            // checkpoint (6, 0, 2).
            Assert.True(Engine.RunUntil(() => !animator.GetBool("SpherePush"), 20f));
            Assert.True(Flat(buddy.transform.position, new Vector3(6f, 0f, 2f)) < 0.2f);

            // The buddy then walks off past x 4000, and Sam's control is restored.
            Assert.True(Engine.RunUntil(() => buddy.transform.position.x > 4000f, 20f));
            Assert.True(Samuel.samuelController.CanControl());
            Assert.Empty(Engine.exceptions);
        }

        // The temple intro waits while the buddy is busy elsewhere, then walks its checkpoints.
        [Fact]
        public void BuddyIntroCutsceneWaitsUntilTheBuddyIsFree()
        {
            Samuel sam = World.Level();
            // The buddy starts at (3, 0, 0), two units before the first checkpoint, so an
            // unchanged position shows it was not sent anywhere.
            GameObject buddy = World.Walker<BuddyController, Buddy>("Buddy", new Vector3(3f, 0f, 0f));
            BuddyIntroCutscene cutscene = new GameObject("BuddyIntro").AddComponent<BuddyIntroCutscene>();
            cutscene.buddyCheckpoints = Checkpoints(World.Child(cutscene.gameObject, "Checkpoints"),
                new Vector3(3f, 0f, 2f), new Vector3(3f, 0f, 4f), new Vector3(3f, 0f, 6f), new Vector3(3f, 0f, 30f));
            cutscene.triggerDimensions = new Vector3(2f, 2f, 2f);
            // isBusy is a static flag; the intro holds back while it is true.
            Buddy.isBusy = true;

            Engine.Run(2f);
            AssertNear(new Vector3(3f, 0f, 0f), buddy.transform.position);

            // Clearing the flag lets the intro walk all four checkpoints to z 30 within 30 s, and
            // the walk leaves the flag false.
            Buddy.isBusy = false;
            Assert.True(Engine.RunUntil(() => buddy.transform.position.z > 29f, 30f));
            Assert.False(Buddy.isBusy);
            Assert.Empty(Engine.exceptions);
        }

        // A drawn object (tagged) that runs into the buddy or Love is blasted away and dissolved; an
        // untagged one (already being taken back) is left alone.
        [Fact]
        public void ADrawnObjectHittingTheBuddyOrLoveIsBlastedAway()
        {
            World.Level();
            World.Walker<BuddyController, Buddy>("Buddy", new Vector3(-5f, 0f, 0f));
            World.Walker<LoveController, Love>("Love", new Vector3(5f, 0f, 0f));

            // Each cube starts 0.6 units from a walker's centre along z: the two tagged ones on
            // the +z side, the untagged one on the buddy's -z side.
            Rigidbody hitsBuddy = DrawnCube(new Vector3(-5f, 0.5f, 0.6f), "BlueObject");
            Rigidbody hitsLove = DrawnCube(new Vector3(5f, 0.5f, 0.6f), "BlueObject");
            Rigidbody untagged = DrawnCube(new Vector3(-5f, 0.5f, -0.6f), "Untagged");
            Engine.Run(0.2f);

            // After 0.2 s the tagged cubes move in +z, away from the walkers, and the blasted
            // cube's tag is now Untagged, the tag that has the third cube ignored.
            Assert.True(hitsBuddy.velocity.z > 0f);
            Assert.True(hitsLove.velocity.z > 0f);
            Assert.Equal("Untagged", hitsBuddy.gameObject.tag);
            Assert.Equal(Vector3.zero, untagged.velocity);
            Engine.Run(1f);
            // Unity's overloaded == reports destroyed objects as null, so this checks that both
            // blasted cubes were destroyed within the further second while the untagged one
            // remains.
            Assert.True(hitsBuddy == null && hitsLove == null);
            Assert.True(untagged != null);
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// Builds a drawn cube with a tag, collider, renderer, a DrawnObject of type Cube, a
        /// BlueObject and a Rigidbody, which is returned for velocity checks.
        /// </summary>
        private static Rigidbody DrawnCube(Vector3 position, string tag)
        {
            GameObject cube = new GameObject("DrawnCube");
            cube.tag = tag;
            cube.transform.position = position;
            cube.AddComponent<BoxCollider>();
            cube.AddComponent<MeshRenderer>();
            cube.AddComponent<DrawnObject>().drawnObjectType = Sketch.SketchType.Cube;
            cube.AddComponent<BlueObject>();
            return cube.AddComponent<Rigidbody>();
        }

        // The mirage puzzle's run: when Sam comes near, Love appears at her spawn marker; when he
        // walks on, she runs to the mud and is set at its marker.
        [Fact]
        public void LoveRunsToTheMudWhenSamWalksOn()
        {
            Samuel sam = World.Level();
            GameObject love = World.Walker<LoveController, Love>("Love", new Vector3(-30f, 0f, 0f));
            FataMorganaPuzzle puzzle = new GameObject("FataMorgana").AddComponent<FataMorganaPuzzle>();
            puzzle.hiddenObjects = new GameObject("Hidden");
            // The checkpoint at z -40 and the 1-unit mirage trigger at z 40 lie far from where Sam
            // goes, so only the Love triggers are entered.
            puzzle.checkpoint = new GameObject("Checkpoint").AddComponent<CheckPoint>();
            puzzle.checkpoint.transform.position = new Vector3(0f, 0f, -40f);
            puzzle.triggerPosition = new Vector3(0f, 0f, 40f);
            puzzle.triggerDimensions = Vector3.one;
            puzzle.loveSpawnTriggerPosition = new Vector3(0f, 0f, -10f);
            puzzle.loveSpawnTriggerDimensions = new Vector3(2f, 2f, 2f);
            puzzle.loveRunTriggerDimensions = new Vector3(2f, 2f, 2f);
            puzzle.loveSpawnTransform = new GameObject("LoveSpawn").transform;
            puzzle.loveSpawnTransform.position = new Vector3(2f, 0f, 0f);
            // The mud marker is turned 90 degrees about y; the test later waits for Love to match
            // that turn.
            puzzle.loveMudTransform = new GameObject("LoveMud").transform;
            puzzle.loveMudTransform.position = new Vector3(2f, 0f, 6f);
            puzzle.loveMudTransform.rotation = Quaternion.Euler(0f, 90f, 0f);

            // Sam in the spawn box at z -10: within a second Love is placed on her spawn marker
            // (2, 0, 0).
            sam.transform.position = new Vector3(0f, 0.5f, -10f);
            Engine.Run(1f);
            AssertNear(new Vector3(2f, 0f, 0f), love.transform.position);

            // Moving Sam to the origin enters the run box, whose position is unset. Unity's
            // Quaternion == counts near-equal rotations as equal, so the wait ends once Love faces
            // as the mud marker does, and she then stands on it.
            sam.transform.position = new Vector3(0f, 0.5f, 0f);
            Assert.True(Engine.RunUntil(() => love.transform.rotation == puzzle.loveMudTransform.rotation, 20f));
            AssertNear(new Vector3(2f, 0f, 6f), love.transform.position);
            Assert.Empty(Engine.exceptions);
        }
    }
}
