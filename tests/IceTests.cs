/*
 * Exercises the frostland mechanics in a simulated level: freeze rays, freezable objects and
 * fountains, the ice generator and its cubes, fire melting cubes, ice areas, cracking patches and
 * cloud generators. Machines are built by hand, often inactive until their fields are set, and
 * most are switched on by moving Sam onto a World.AreaTrigger wired to them. The FreezeRay,
 * IceCubePrefab and IceCube helpers build shared pieces. IceCubePrefab must run before IceCube,
 * which instantiates whatever InkedPrefabs.inkedPrefabs.iceCubePrefab holds. Every test requires
 * Engine.exceptions to be empty at the end.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class IceTests : GameTest
    {
        /// <summary>
        /// The machine stays inactive while its Ray particle child, a single source at its own
        /// position and its direction are set. Because it is activated last, FreezeRay's Awake and
        /// OnEnable run only once those fields are in place.
        /// </summary>
        private static FreezeRay FreezeRay(Vector3 position, Vector3 direction)
        {
            GameObject machine = new GameObject("FreezeRay");
            machine.SetActive(false);
            machine.transform.position = position;
            World.Child(machine, "Ray").AddComponent<ParticleSystem>();
            FreezeRay ray = machine.AddComponent<FreezeRay>();
            ray.raySourceOffsets = new[] { Vector3.zero };
            ray.raySourcesDirection = direction;
            machine.SetActive(true);
            return ray;
        }

        // The freeze ray, switched on, freezes the object it hits; the fountain's ice grows while
        // the ray hits it and melts back once something stands in the way.
        [Fact]
        public void FreezeRayFreezesWhatItHits()
        {
            Samuel sam = World.Level();
            // Both rays fire along +z from z 5. The crate at z 7 stands 2 in front of the first
            // ray, and the fountain, 10 to the side, stands 2 in front of the second.
            FreezeRay ray = FreezeRay(new Vector3(0f, 0.5f, 5f), Vector3.forward);
            FreezeRay fountainRay = FreezeRay(new Vector3(10f, 0.5f, 5f), Vector3.forward);
            GameObject crate = new GameObject("Crate");
            crate.transform.position = new Vector3(0f, 0.5f, 7f);
            BoxCollider crateCollider = crate.AddComponent<BoxCollider>();
            FreezableObject freezable = crate.AddComponent<FreezableObject>();
            freezable.mrToChange = crate.AddComponent<MeshRenderer>();
            freezable.colliderToChange = new Collider[] { crateCollider };
            freezable.icePhysicsMaterial = new PhysicMaterial();
            GameObject fountainGo = new GameObject("Fountain");
            // The fountain is built inactive for the same reason as the rays. Its ice block starts
            // 0.2 high with a maxY of 2.
            fountainGo.SetActive(false);
            fountainGo.transform.position = new Vector3(10f, 0.5f, 7f);
            fountainGo.AddComponent<BoxCollider>();
            FreezableFountain fountain = fountainGo.AddComponent<FreezableFountain>();
            fountain.iceBlock = World.Child(fountainGo, "IceBlock").transform;
            fountain.iceBlock.localScale = new Vector3(1f, 0.2f, 1f);
            fountain.maxY = 2f;
            fountainGo.SetActive(true);
            // One area trigger at x 5 switches both rays. While Sam is away nothing freezes, and
            // the crate's color still differs from iceColor.
            World.AreaTrigger(new Vector3(5f, 0.5f, 0f), ray, fountainRay);
            Engine.Run(1f);
            Assert.NotEqual(freezable.iceColor, freezable.mrToChange.material.color);

            sam.transform.position = new Vector3(5f, 0.5f, 0f);
            // After 4 s on the switch the ray is on, the crate shows iceColor, its collider
            // carries icePhysicsMaterial, and the ice block has grown from 0.2 to maxY.
            Engine.Run(4f);
            Assert.True(ray.IsOn());
            Assert.Equal(freezable.iceColor, freezable.mrToChange.material.color);
            Assert.Same(freezable.icePhysicsMaterial, crateCollider.material);
            Assert.Equal(2f, fountain.iceBlock.localScale.y, 2);

            // The blocker, 0.2 deep at z 6, stands between the second ray and the fountain. Five
            // seconds later the ice has come down from 2 to 1.8.
            GameObject blocker = new GameObject("Blocker");
            blocker.transform.position = new Vector3(10f, 0.5f, 6f);
            blocker.transform.localScale = new Vector3(1f, 1f, 0.2f);
            blocker.AddComponent<BoxCollider>();
            Engine.Run(5f);
            Assert.Equal(1.8f, fountain.iceBlock.localScale.y, 2);
            Assert.Empty(Engine.exceptions);
        }

        // Sam walking into a freeze ray that is on freezes to death.
        [Fact]
        public void FreezeRayKillsSamInItsWay()
        {
            Samuel sam = World.Level();
            FreezeRay ray = FreezeRay(new Vector3(0f, 1f, 5f), Vector3.left);
            World.AreaTrigger(new Vector3(5f, 0.5f, 0f), ray);
            sam.transform.position = new Vector3(5f, 0.5f, 0f);
            Engine.Run(1f);
            Assert.True(ray.IsOn());
            Assert.True(Samuel.isAlive);

            sam.transform.position = new Vector3(-2f, 0.5f, 5f);
            Engine.Run(0.1f);
            Assert.False(Samuel.isAlive);
            Assert.Empty(Engine.exceptions);
        }

        // The ice cube as its prefab is instantiated.
        private static GameObject IceCubePrefab()
        {
            // The prefab is tagged and given its physics and IceCube components, then stored on
            // InkedPrefabs.inkedPrefabs, where the IceCube helper below reads it.
            GameObject cube = Engine.Prefab("IceCube");
            cube.tag = "IceCube";
            cube.AddComponent<BoxCollider>();
            cube.AddComponent<MeshRenderer>();
            cube.AddComponent<Rigidbody>();
            cube.AddComponent<SnapOnCube>().extraColliders = new Collider[0];
            cube.AddComponent<IceCube>();
            InkedPrefabs.inkedPrefabs.iceCubePrefab = cube;
            return cube;
        }

        /// <summary>
        /// Instantiates InkedPrefabs.inkedPrefabs.iceCubePrefab at the given position with no
        /// rotation, so IceCubePrefab must already have run in the same test.
        /// </summary>
        private static IceCube IceCube(Vector3 position)
        {
            GameObject cube = Object.Instantiate(InkedPrefabs.inkedPrefabs.iceCubePrefab, position, Quaternion.identity);
            return cube.GetComponent<IceCube>();
        }

        // Each switch makes an ice cube that rises out of the machine and is let go; the machine
        // keeps five: the sixth cube dissolves the oldest.
        [Fact]
        public void IceGeneratorMakesACubeOnASwitchAndKeepsFive()
        {
            Samuel sam = World.Level();
            IceCubePrefab();
            GameObject machine = new GameObject("IceGenerator");
            machine.transform.position = new Vector3(0f, 0f, 8f);
            IceGenerator generator = machine.AddComponent<IceGenerator>();
            generator.lid = World.Child(machine, "Lid").transform;
            // Worked position: the machine stands at (0, 0, 8) and finalPosition is (0, 0.5, -2),
            // so the cube ends near (0, 0.5, 6), which the check below expects.
            generator.spawnPosition = new Vector3(0f, -1f, 0f);
            generator.finalPosition = new Vector3(0f, 0.5f, -2f);
            SwitchAreatrigger area = World.AreaTrigger(new Vector3(5f, 0.5f, 0f), generator);
            Engine.Run(1f);
            Assert.Empty(Object.FindObjectsOfType<IceCube>());

            sam.transform.position = new Vector3(5f, 0.5f, 0f);
            // After 1.5 s on the switch there is one cube, still kinematic while it rises. By 1.5
            // s later it has been let go, is no longer kinematic and rests at (0, 0.5, 6).
            Engine.Run(1.5f);
            IceCube first = Object.FindObjectsOfType<IceCube>().Single();
            Assert.True(first.GetComponent<Rigidbody>().isKinematic);
            Engine.Run(1.5f);
            Assert.False(first.GetComponent<Rigidbody>().isKinematic);
            Assert.True(Vector3.Distance(new Vector3(0f, 0.5f, 6f), first.transform.position) < 0.05f);

            // Sam stays on the area, which the machine re-arms after each cube.
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<IceCube>().Length == 6, 20f));
            // Two seconds after the sixth cube appears, the oldest has its collider off. After Sam
            // leaves and 12 s pass, it is destroyed; Unity's == null is true for a destroyed
            // object, and five cubes remain.
            Engine.Run(2f);
            Assert.False(first.GetComponent<Collider>().enabled);
            sam.transform.position = Vector3.zero;
            Engine.Run(12f);
            Assert.True(first == null);
            Assert.Equal(5, Object.FindObjectsOfType<IceCube>().Length);
            Assert.Empty(Engine.exceptions);
        }

        // Fire melts an ice cube: a drawn fire beside it, or a burning burner's flames it is pushed into.
        [Fact]
        public void FireMeltsAnIceCube()
        {
            World.Level();
            IceCubePrefab();
            // Three cubes are placed: one beside a drawn fire, one later moved into the burner's
            // flames, and one at x 20, far from both, as a control.
            IceCube byFire = IceCube(new Vector3(0f, 0.5f, 5f));
            IceCube byBurner = IceCube(new Vector3(12f, 0.5f, 5f));
            IceCube far = IceCube(new Vector3(20f, 0.5f, 5f));
            World.Burner(new Vector3(10f, 0.5f, 2f), false);
            Engine.Run(1f);
            Assert.Equal(Vector3.one, byFire.transform.localScale);
            Assert.Equal(Vector3.one, byBurner.transform.localScale);

            World.DrawnFire(new Vector3(1.5f, 0.5f, 5f));
            byBurner.transform.position = new Vector3(10f, 0.5f, 5f); // pushed into the burning flames
            Engine.Run(6f);
            // After 6 s both heated cubes are about (0.7, 0.05, 0.7), flattened far more than
            // narrowed, and the fire-melted one can no longer be snapped on. The far one keeps
            // scale one and canSnapOn.
            Assert.True(Vector3.Distance(new Vector3(0.7f, 0.05f, 0.7f), byFire.transform.localScale) < 0.02f);
            Assert.True(Vector3.Distance(new Vector3(0.7f, 0.05f, 0.7f), byBurner.transform.localScale) < 0.02f);
            Assert.False(byFire.GetComponent<SnapOnCube>().canSnapOn);
            Assert.Equal(Vector3.one, far.transform.localScale);
            Assert.True(far.GetComponent<SnapOnCube>().canSnapOn);
            Assert.Empty(Engine.exceptions);
        }

        // On ice Sam skates: let go of the stick and he keeps sliding; off the ice he stops.
        [Fact]
        public void IceAreaMakesSamSkate()
        {
            Samuel sam = World.Level();
            GameObject ice = new GameObject("IceArea");
            ice.transform.position = new Vector3(0f, 0f, 5f);
            // The ice area at (0, 0, 5), 10 by 2 by 20, covers Sam after 0.5 s, and his turbine
            // blow force then reads 20. Off the ice at x 30 it reads 10.
            ice.AddComponent<IceArea>().dimensions = new Vector3(10f, 2f, 20f);
            Engine.Run(0.5f);
            Assert.True(IceArea.IsSamOnIce());
            Assert.Equal(20f, sam.GetComponent<BlowableObject>().blowForceTurbine);

            // The position recorded 0.1 s later is the let-go point. In the next 0.5 s Sam must
            // slide more than 0.5 further along z.
            World.HoldAxis("Move Vertical", 1f, 1f);
            Engine.Run(0.1f);
            Vector3 letGo = Samuel.samuelTran.position;
            Engine.Run(0.5f);
            Assert.True(Samuel.samuelTran.position.z - letGo.z > 0.5f);

            sam.transform.position = new Vector3(30f, 0.5f, 0f);
            // Zeroing the velocity after the move stops the slide from carrying on, so the checks
            // read the state off the ice.
            Samuel.samuelRigid.velocity = Vector3.zero;
            Engine.Run(0.2f);
            Assert.False(IceArea.IsSamOnIce());
            Assert.Equal(10f, sam.GetComponent<BlowableObject>().blowForceTurbine);
            Assert.Empty(Engine.exceptions);
        }

        // An ice patch cracks under a weight, breaks a second later and grows back five seconds after.
        [Fact]
        public void IcePatchCracksUnderWeightAndGrowsBack()
        {
            World.Level();
            GameObject patchGo = new GameObject("IcePatch");
            patchGo.transform.position = new Vector3(0f, 0.1f, 5f);
            patchGo.transform.localScale = new Vector3(3f, 0.2f, 3f);
            patchGo.AddComponent<BoxCollider>();
            patchGo.AddComponent<MeshRenderer>();
            IcePatch patch = patchGo.AddComponent<IcePatch>();
            patch.isCracking = true;
            patch.crackMR = World.Child(patchGo, "Cracks").AddComponent<MeshRenderer>();
            patch.crackMR.enabled = false;
            Engine.Run(1f);
            Assert.False(patch.crackMR.enabled);

            // A crate dropped onto the patch shows the cracks within 0.5 s while the collider is
            // still on. One second later the collider and the renderer are both off.
            GameObject weight = World.Body("Crate", new Vector3(0f, 0.6f, 5f)).gameObject;
            Engine.Run(0.5f);
            Assert.True(patch.crackMR.enabled);
            Assert.True(patchGo.GetComponent<Collider>().enabled);
            Engine.Run(1f);
            Assert.False(patchGo.GetComponent<Collider>().enabled);
            Assert.False(patchGo.GetComponent<MeshRenderer>().enabled);

            // Timed from the weight's removal, the patch is still broken at 4 s, back with its
            // cracks at 5.5 s, and free of cracks by 11 s.
            Object.Destroy(weight);
            Engine.Run(4f);
            Assert.False(patchGo.GetComponent<Collider>().enabled);
            Engine.Run(1.5f);
            Assert.True(patchGo.GetComponent<Collider>().enabled);
            Assert.True(patch.crackMR.enabled);
            Engine.Run(5.5f);
            Assert.False(patch.crackMR.enabled);
            Assert.Empty(Engine.exceptions);
        }

        // The generator, switched on, sends out a cloud every few seconds; the freeze ray hitting
        // one freezes them all in place and stops new ones.
        [Fact]
        public void CloudGeneratorSendsCloudsThatTheFreezeRayFreezes()
        {
            Samuel sam = World.Level();
            // The cloud prefab is kinematic with fireCheckDimensions of one, and the generator
            // sends clouds along +x from (0, 0.5, 10).
            GameObject cloudPrefab = Engine.Prefab("Cloud");
            cloudPrefab.AddComponent<BoxCollider>();
            cloudPrefab.AddComponent<Rigidbody>().isKinematic = true;
            cloudPrefab.AddComponent<MeshRenderer>();
            cloudPrefab.AddComponent<FrostlandCloud>().fireCheckDimensions = Vector3.one;
            GameObject generatorGo = new GameObject("CloudGenerator");
            generatorGo.transform.position = new Vector3(0f, 0.5f, 10f);
            CloudGenerator generator = generatorGo.AddComponent<CloudGenerator>();
            generator.cloudPrefab = cloudPrefab;
            generator.cloudDirection = Vector3.right;
            // The ray from (6, 0.5, 6) fires along +z for at most 6, so it reaches z 12 and
            // crosses the clouds' path at x 6, z 10.
            FreezeRay ray = FreezeRay(new Vector3(6f, 0.5f, 6f), Vector3.forward);
            ray.maxDistance = 6f;
            World.AreaTrigger(new Vector3(-5f, 0.5f, 0f), generator, ray);
            Engine.Run(2f);
            Assert.Empty(Object.FindObjectsOfType<FrostlandCloud>());

            sam.transform.position = new Vector3(-5f, 0.5f, 0f);
            // After 4.5 s on the switch there are two clouds and neither is frozen.
            Engine.Run(4.5f);
            FrostlandCloud[] clouds = Object.FindObjectsOfType<FrostlandCloud>();
            Assert.Equal(2, clouds.Length);
            Assert.All(clouds, cloud => Assert.False(cloud.IsFrozen()));

            // Once the first cloud freezes, all of them are frozen and its collider is no longer a
            // trigger. It then holds still for 4 s, and no third cloud appears.
            Assert.True(Engine.RunUntil(() => clouds[0].IsFrozen(), 4f));
            Assert.All(clouds, cloud => Assert.True(cloud.IsFrozen()));
            Assert.False(clouds[0].GetComponent<Collider>().isTrigger);
            Vector3 frozenAt = clouds[0].transform.position;
            Engine.Run(4f);
            Assert.Equal(frozenAt, clouds[0].transform.position);
            Assert.Equal(2, Object.FindObjectsOfType<FrostlandCloud>().Length);
            Assert.Empty(Engine.exceptions);
        }
    }
}
