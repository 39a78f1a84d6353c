using FMODUnity;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    // The game types that were missing and written from their callers: the drawn Blower and the Creator's Bus.
    public class MissingTypesTests : GameTest
    {
        // A crate as the levels hold it: a BlowableObject with its Rigidbody and a box collider.
        private static GameObject Crate(string name, Vector3 position)
        {
            // No Rigidbody is added here, yet the assertions read one from the crate, so it has to
            // come along with BlowableObject.
            GameObject crate = new GameObject(name);
            crate.transform.position = position;
            crate.AddComponent<BoxCollider>();
            crate.AddComponent<BlowableObject>();
            return crate;
        }

        // The level's ObjectsScript (the drawing wheel), read by Blower and BlowableObject for the
        // turbine state; its wheel and charge UI are not built, so it is left inactive after Awake.
        private static void PlainBlowerLevel()
        {
            GameObject objects = new GameObject("ObjectsScript");
            objects.AddComponent<ObjectsScript>();
            // Deactivated only after AddComponent, so its Awake has already run while its Update
            // never does.
            objects.SetActive(false);
        }

        // A blower drawn as Sketch leaves it (quarter turn 2, blowing forward) blows, once it has
        // appeared, the crate in front of it forward and leaves the crate behind it where it was.
        [Fact]
        public void ABlowerBlowsTheBlowableInFrontOfItAndNotTheOneBehind()
        {
            PlainBlowerLevel();
            // Floor centred at y -0.5 with thickness 1, so its top is at y 0, where the crates
            // stand.
            World.Floor(new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
            GameObject front = Crate("Crate in front", new Vector3(0f, 0f, 2f));
            GameObject behind = Crate("Crate behind", new Vector3(0f, 0f, -2f));
            GameObject blowerObject = new GameObject("GreenBlower");
            blowerObject.tag = "GreenBlower";
            // A yaw of 180° is two quarter turns, matching setBlowerRotation(2). The transform's
            // forward is then -z, yet the crate expected to move is the one at +z.
            blowerObject.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            blowerObject.AddComponent<BoxCollider>();
            AudioSource blowSound = blowerObject.AddComponent<AudioSource>();
            Blower blower = blowerObject.AddComponent<Blower>();
            blower.setBlowerRotation(2);

            // 0.7 s is still before the blower appears: the front crate must not have moved and no
            // blow sound may play yet. The 2 s total below is past that point.
            Engine.Run(0.7f);
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, 2f), front.transform.position) < 0.001f);
            Assert.False(blowSound.isPlaying);

            Engine.Run(1.3f);
            // Starting at z 2, the crate must have been pushed more than 2 units along +z, and
            // still be moving that way.
            Assert.True(front.transform.position.z > 4f);
            Assert.True(front.GetComponent<Rigidbody>().velocity.z > 0f);
            // Three decimals of x stay 0, so the push is straight along z with no sideways part.
            Assert.Equal(0f, front.transform.position.x, 3);
            // The crate at -z must keep both its place and a zero velocity, so nothing reaches
            // behind the blower.
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, -2f), behind.transform.position) < 0.001f);
            Assert.Equal(Vector3.zero, behind.GetComponent<Rigidbody>().velocity);
            Assert.Empty(Engine.exceptions);
        }

        // A bus started toward a target off to its side turns, drives there and halts near it;
        // BusCrash then reports it crashed, stops it with its engine sound, and the wreck dissolves away.
        [Fact]
        public void ABusStartedTowardATargetMovesToItAndReportsACrashAfterBusCrash()
        {
            World.Floor(new Vector3(0f, -1f, 0f), new Vector3(60f, 1f, 60f));
            GameObject busObject = new GameObject("Bus");
            busObject.AddComponent<Rigidbody>();
            busObject.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 5f);
            World.Child(busObject, "Body").AddComponent<MeshRenderer>();
            Bus bus = busObject.AddComponent<Bus>();
            Rigidbody body = busObject.GetComponent<Rigidbody>();
            Vector3 target = new Vector3(8f, 0f, 20f);
            // Before StartBus the bus must stay at the origin; it does not drive off by itself.
            Engine.Run(0.5f);
            Assert.True(busObject.transform.position.magnitude < 0.001f);

            // Target (8, 0, 20) is about 21.5 units away and off to the side, so the bus has to
            // turn. It must halt within 1.5 units of it inside 6 s.
            bus.StartBus(target, false);
            Engine.Run(6f);
            Assert.True(Vector3.Distance(busObject.transform.position, target) < 1.5f, "bus at " + busObject.transform.position);
            Assert.True(body.velocity.magnitude < 0.01f);
            Assert.False(bus.IsCrashed());

            // BusCrash is checked with no step in between, so its state, crash one-shot and
            // stopped engine instance must all be in place on return.
            bus.BusCrash();
            Assert.True(bus.IsCrashed());
            Assert.Contains(RuntimeManager.oneShots, shot => shot.path == bus.busCrashClip);
            Assert.False(RuntimeManager.instances.Find(i => i.path == bus.busClip).playing);
            Vector3 crashPosition = busObject.transform.position;
            // After a crash, StartBus must have no effect: the wreck keeps its place to within
            // 0.001 over the next 2 s.
            bus.StartBus(Vector3.zero, false);
            Engine.Run(2f);
            Assert.True(Vector3.Distance(crashPosition, busObject.transform.position) < 0.001f);
            // The wreck destroys its own object within a further 4 s.
            Assert.True(Engine.RunUntil(() => busObject == null, 4f));
            Assert.Empty(Engine.exceptions);
        }
    }
}
