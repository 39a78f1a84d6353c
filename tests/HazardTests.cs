using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class HazardTests : GameTest
    {
        /// <summary>
        /// The collider size is in local units, centred on the position: a unit box at x 1 spans x
        /// 0.5 to 1.5. The tests below work out contacts from these extents.
        /// </summary>
        private static GameObject Solid(string name, Vector3 position, Vector3 size)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

        /// <summary>
        /// A half-unit box with a Rigidbody, gravity on, carrying the given tag.
        /// </summary>
        private static Rigidbody Body(string name, string tag, Vector3 position)
        {
            GameObject go = Solid(name, position, new Vector3(0.5f, 0.5f, 0.5f));
            go.tag = tag;
            return go.AddComponent<Rigidbody>();
        }

        // A blue object drawn by Sam (sphere, cube, ramp or plank).
        private static Rigidbody Drawn(Sketch.SketchType type, string tag, Vector3 position)
        {
            Rigidbody body = Body("Drawn" + type, tag, position);
            body.gameObject.AddComponent<MeshRenderer>();
            body.gameObject.AddComponent<DrawnObject>().drawnObjectType = type;
            body.gameObject.AddComponent<BlueObject>();
            return body;
        }

        /// <summary>
        /// Distance on the ground plane only: (0, 0.5, 0) to (3, 0, 4) is 5, whatever the heights.
        /// </summary>
        private static float Flat(Vector3 a, Vector3 b)
        {
            return Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));
        }

        /// <summary>
        /// The fade curve rises linearly from 0 to 1; sinCurve is 0 at both keys, so it stays flat.
        /// </summary>
        private static void AddCurves()
        {
            InkedCurves curves = new GameObject("Curves").AddComponent<InkedCurves>();
            curves.fadeInSmoothSmooth = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            curves.sinCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f));
        }

        // A kill area kills Sam only inside its box and only while it is enabled.
        [Fact]
        public void KillAreaKillsSamOnlyInsideWhileEnabled()
        {
            Samuel sam = World.Level();
            // The box spans x 4 to 6, so Sam placed at x 5 below is inside it.
            KillArea area = World.KillArea(new Vector3(5f, 0f, 0f), new Vector3(2f, 3f, 2f), SamuelDeathType.Spikes);

            Engine.Run(0.5f);
            Assert.True(Samuel.isAlive);

            // Disabled while Sam stands inside, he must live through half a second; enabled again,
            // a tenth of a second is enough to kill him.
            area.enabled = false;
            sam.transform.position = new Vector3(5f, 0.5f, 0f);
            Engine.Run(0.5f);
            Assert.True(Samuel.isAlive);

            area.enabled = true;
            Engine.Run(0.1f);
            Assert.False(Samuel.isAlive);
            Assert.Empty(Engine.exceptions);
        }

        // A spike hurts Sam and throws him back (an instant-death spike kills him); a drawn sphere
        // rolled onto a spike crushes it flat and its collider goes off.
        [Fact]
        public void SpikeHurtsSamAndIsCrushedByASphere()
        {
            Samuel sam = World.Level();
            Spike spike = Solid("Spike", new Vector3(1f, 0.5f, 0f), Vector3.one).AddComponent<Spike>();
            Engine.Run(1.5f);

            // The spike spans x 0.5 to 1.5 and Sam goes on its -x side, so being thrown back shows
            // as a negative x velocity.
            sam.transform.position = new Vector3(0.3f, 0.5f, 0f);
            Engine.Run(0.1f);
            Assert.True(Samuel.isAlive);
            Assert.True(sam.GetComponent<Animator>().GetBool("RepelSpike"));
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(sam.GetComponent<Rigidbody>().velocity.x < 0f);

            Engine.Run(1.5f);
            // The sphere's half-unit box (x 1.35 to 1.85) starts out overlapping the spike.
            Drawn(Sketch.SketchType.Sphere, "BlueSphere", new Vector3(1.6f, 0.5f, 0f));
            Engine.Run(1f);
            Assert.False(spike.GetComponent<BoxCollider>().enabled);
            Assert.Equal(0.1f, spike.transform.localScale.y, 3);

            // Set far from the first spike and the sphere; Sam again goes on its -x side.
            Spike deadly = Solid("DeadlySpike", new Vector3(-5f, 0.5f, 5f), Vector3.one).AddComponent<Spike>();
            deadly.instantDeath = true;
            sam.transform.position = new Vector3(-5.7f, 0.5f, 5f);
            Engine.Run(0.1f);
            Assert.False(Samuel.isAlive);
            Assert.Empty(Engine.exceptions);
        }

        // The trap spikes kick out together after the master's start delay: the one in front of Sam
        // kills him, the one kicking into a drawn cube stops against it; both go back.
        [Fact]
        public void TrapSpikeMasterKicksItsSpikes()
        {
            Samuel sam = World.Level();
            // After a 1-unit kick in +z, a spike starting at z 0 spans z 0.5 to 1.5, which takes
            // in Sam at z 1.4.
            sam.transform.position = new Vector3(0f, 0.5f, 1.4f);
            TrapSpikeMaster master = new GameObject("TrapSpikes").AddComponent<TrapSpikeMaster>();
            master.startDelay = 1f;
            master.middleDelay = 0.5f;
            master.endDelay = 5f;
            GameObject atSam = Solid("Spike0", new Vector3(0f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 1f));
            // SetParent with true keeps each spike's world position under the master.
            atSam.transform.SetParent(master.transform, true);
            atSam.AddComponent<TrapSpike>();
            GameObject atCube = Solid("Spike1", new Vector3(5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 1f));
            atCube.transform.SetParent(master.transform, true);
            atCube.AddComponent<TrapSpike>();
            // The cube spans z 0.65 to 1.15. The spike's front (centre + 0.5) stops there, so its
            // centre ends near 0.65 − 0.5 = 0.15, inside the asserted 0 to 0.3.
            Drawn(Sketch.SketchType.Cube, "BlueCube", new Vector3(5f, 0.5f, 0.9f));

            // With a start delay of 1 s nothing has moved at 0.9 s; at 1.3 s both spikes have
            // kicked.
            Engine.Run(0.9f);
            Assert.True(Samuel.isAlive);
            Assert.Equal(0f, atSam.transform.position.z, 3);

            Engine.Run(0.4f);
            Assert.False(Samuel.isAlive);
            Assert.Equal(1f, atSam.transform.position.z, 3);
            Assert.True(atCube.transform.position.z > 0f && atCube.transform.position.z < 0.3f);

            // At 2.8 s both spikes are back at z 0.
            Engine.Run(1.5f);
            Assert.Equal(0f, atSam.transform.position.z, 3);
            Assert.Equal(0f, atCube.transform.position.z, 3);
            Assert.Empty(Engine.exceptions);
        }

        // The laser kills Sam in its beam only while it is on, and not while it is switched off.
        [Fact]
        public void LaserKillsOnlyWhileOn()
        {
            Samuel sam = World.Level();
            sam.transform.position = new Vector3(5f, 0.5f, 0f);
            Laser laser = new GameObject("Laser").AddComponent<Laser>();
            laser.gameObject.AddComponent<MeshRenderer>();
            laser.transform.position = new Vector3(0f, 1f, -5f);
            LineRenderer beam = World.Child(laser.gameObject, "Emitter").AddComponent<LineRenderer>();
            laser.onDuration = 0.5f;
            laser.offDuration = 2f;
            // A copy of the renderer's material, coloured red, so the on state can be told from
            // the off state by colour.
            laser.laserOn = new Material(laser.GetComponent<Renderer>().material);
            laser.laserOn.color = new Color(1f, 0f, 0f, 1f);

            // On for 0.5 s, then off for 2 s: red at 0.2 s, not red at 0.7 s.
            Engine.Run(0.2f);
            Assert.Equal(new Color(1f, 0f, 0f, 1f), laser.GetComponent<Renderer>().material.color);
            Engine.Run(0.5f);
            Assert.NotEqual(new Color(1f, 0f, 0f, 1f), laser.GetComponent<Renderer>().material.color);

            // Sam is moved into the beam at 0.7 s, inside the off phase that lasts until 2.5 s, so
            // he is alive at 2.2 s.
            sam.transform.position = new Vector3(0f, 0.5f, 0f);
            Engine.Run(1.5f);
            Assert.True(Samuel.isAlive);
            // Kept off across 2.5 to 3 s, when the cycle would have the beam on.
            laser.ToggleIsWorking(false);
            Engine.Run(1f);
            Assert.True(Samuel.isAlive);

            // Sam must die within 0.1 s of 3.2 s, when the plain cycle would be off (3 to 5 s). So
            // switching on has to start with the beam on.
            laser.ToggleIsWorking(true);
            Engine.Run(0.1f);
            Assert.False(Samuel.isAlive);
            Assert.Empty(Engine.exceptions);
        }

        // The buzzsaw slides along its path: it cuts a drawn cube in its way (slowing down while
        // it cuts) and kills Sam when it reaches him.
        [Fact]
        public void BuzzsawCutsDrawnObjectsAndKillsSam()
        {
            Samuel sam = World.Level();
            sam.transform.position = new Vector3(0f, 0.5f, 3f);
            GameObject sawObject = Solid("Buzzsaw", new Vector3(0f, 0.75f, -3f), new Vector3(0.2f, 1.5f, 1.5f));
            // A trigger collider gets no collision response, so the saw is not stopped by what it
            // cuts.
            sawObject.GetComponent<BoxCollider>().isTrigger = true;
            Buzzsaw saw = sawObject.AddComponent<Buzzsaw>();
            saw.speed = 4f;
            saw.positionOffset = new Vector3(0f, 0f, 10f);
            saw.rotationOffset = new Vector3(360f, 0f, 0f);
            // The cube at z −1 and Sam at z 3 both lie ahead of the saw at z −3, along its +z
            // offset.
            Rigidbody cube = Drawn(Sketch.SketchType.Cube, "BlueCube", new Vector3(0f, 0.5f, -1f));

            Assert.True(Engine.RunUntil(() => saw.IsCutting(), 2f));
            float z = saw.transform.position.z;
            Engine.Run(0.5f);
            // While cutting, the saw moves less than 0.1 in half a second.
            Assert.True(saw.transform.position.z - z < 0.1f);
            Assert.True(Samuel.isAlive);
            // The cube is destroyed before the saw reaches Sam.
            Assert.True(Engine.RunUntil(() => cube == null, 1f));

            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 3f));
            Assert.True(saw.transform.position.z > 1.5f);
            Assert.Empty(Engine.exceptions);
        }

        // A piston kills Sam only while it is kicking out; standing at its retracted head is safe.
        // The giant piston kicks away what stands in front and kills Sam outright.
        [Fact]
        public void PistonsKickAndKillSam()
        {
            Samuel sam = World.Level();
            // Sam at x 0.65 is clear of the piston's box, which ends at x 0.25. He survives the
            // wait and dies only once the piston kicks at 1 s.
            sam.transform.position = new Vector3(0.65f, 0.5f, 0f);
            GameObject pistonObject = Solid("Piston", new Vector3(0f, 0.75f, 0f), new Vector3(0.5f, 0.5f, 0.5f));
            // Kinematic, so the piston is moved by its script and is not pushed by physics.
            pistonObject.AddComponent<Rigidbody>().isKinematic = true;
            Piston piston = pistonObject.AddComponent<Piston>();
            piston.startDelay = 1f;
            piston.endDelay = 0.5f;
            piston.maxKick = 1f;
            GameObject giantObject = Solid("GiantPiston", new Vector3(10f, 0.75f, 0f), new Vector3(1f, 1f, 1f));
            giantObject.AddComponent<Rigidbody>().isKinematic = true;
            GiantPiston giant = giantObject.AddComponent<GiantPiston>();
            giant.startDelay = 1f;
            giant.maxKick = 1f;
            // The sphere sits 1.2 in front of the giant piston along z. It stays at rest until the
            // kick at 1 s, then leaves at exactly 20 along z.
            Rigidbody ball = Drawn(Sketch.SketchType.Sphere, "BlueSphere", new Vector3(10f, 0.5f, 1.2f));

            Engine.Run(0.9f);
            Assert.True(Samuel.isAlive);
            Assert.Equal(Vector3.zero, ball.velocity);

            Engine.Run(0.4f);
            Assert.False(Samuel.isAlive);
            Assert.Equal(20f, ball.velocity.z, 3);
            Assert.Empty(Engine.exceptions);
        }

        // The cutter only kills Sam when it spins fast.
        [Fact]
        public void CutterKillsOnlyWhenSpinningFast()
        {
            Samuel sam = World.Level();
            new GameObject("DrawnObjects").AddComponent<DrawnObjects>();
            Rigidbody slow = Solid("SlowCutter", new Vector3(3f, 0.75f, 0f), new Vector3(2f, 0.5f, 0.2f)).AddComponent<Rigidbody>();
            slow.gameObject.AddComponent<Cutter>();
            // angularVelocity is in radians per second about y, and the kill threshold lies
            // between 1 and 6. Both values stay under Unity's default maxAngularVelocity of 7,
            // which would otherwise clamp them.
            slow.angularVelocity = new Vector3(0f, 1f, 0f);
            Rigidbody fast = Solid("FastCutter", new Vector3(-3f, 0.75f, 0f), new Vector3(2f, 0.5f, 0.2f)).AddComponent<Rigidbody>();
            fast.gameObject.AddComponent<Cutter>();
            fast.angularVelocity = new Vector3(0f, 6f, 0f);
            Engine.Run(0.2f);

            sam.transform.position = new Vector3(3f, 0.5f, 0f);
            Engine.Run(0.2f);
            Assert.True(Samuel.isAlive);
            sam.transform.position = new Vector3(-3f, 0.5f, 0f);
            Engine.Run(0.2f);
            Assert.False(Samuel.isAlive);
            Assert.Empty(Engine.exceptions);
        }

        // Switched on, the crushing cube slides down its path: it kills Sam beneath it and knocks
        // anything else out of the way; it slides back after a while.
        [Fact]
        public void SwitchableCrushingCubeCrushesWhenSwitched()
        {
            Samuel sam = World.Level();
            sam.transform.position = new Vector3(0f, 0.5f, 0f);
            GameObject cubeObject = Solid("CrushingCube", new Vector3(0f, 5f, 0f), new Vector3(1f, 1f, 1f));
            cubeObject.AddComponent<Rigidbody>().isKinematic = true;
            SwitchableCrushingCube cube = cubeObject.AddComponent<SwitchableCrushingCube>();
            // finalPosition is an offset from the start: 5 + (−4) = 1, the height asserted after
            // the 1 s duration.
            cube.finalPosition = new Vector3(0f, -4f, 0f);
            cube.duration = 1f;
            // The box spans x 0.45 to 0.95, under the crushing cube's edge at 0.5, so the cube
            // comes down on it.
            Rigidbody box = Solid("Box", new Vector3(0.7f, 0.5f, 0f), new Vector3(0.5f, 1f, 0.5f)).AddComponent<Rigidbody>();
            Engine.Run(1f);
            Assert.True(Samuel.isAlive);

            cube.OnSwitch(null);
            Engine.Run(1f);
            Assert.False(Samuel.isAlive);
            // Knocked away, the box ends up below y −90.
            Assert.True(box.transform.position.y < -90f);
            Assert.Equal(1f, cube.transform.position.y, 2);

            // While switched on it crushes again and again; switched off, it goes back up and stays.
            cube.OnSwitch(null);
            Engine.Run(3.5f);
            Assert.Equal(5f, cube.transform.position.y, 2);
            Engine.Run(3f);
            Assert.Equal(5f, cube.transform.position.y, 2);
        }

        // A crocodile on land (not floating) that watches Sam within the distance and walks.
        private static Crocodile WatchingCrocodile(Vector3 position, float watchingDistance)
        {
            Crocodile croc = new GameObject("Crocodile").AddComponent<Crocodile>();
            croc.transform.position = position;
            croc.dummy = World.Child(croc.gameObject, "dummy").transform;
            croc.isWatching = true;
            croc.watchingDistance = watchingDistance;
            croc.eatingDistance = 2f;
            croc.walkSpeed = 2f;
            croc.crocoFloat = false;
            return croc;
        }

        // On land the crocodile does not chase Sam: it turns off toward a point away from him. When
        // Sam comes within its eating distance it turns to him and eats him.
        [Fact]
        public void CrocodileKeepsAwayFromSamOnLandButEatsHimWithinReach()
        {
            Samuel sam = World.Level();
            // By 3 s the crocodile has walked further off, past z 8.5.
            Crocodile croc = WatchingCrocodile(new Vector3(0f, 0.5f, 8f), 10f);

            Engine.Run(3f);
            Assert.True(croc.transform.position.z > 8.5f);
            Assert.True(Samuel.isAlive);

            // 1.5 units in front of the crocodile, inside its 2-unit eating distance.
            sam.transform.position = croc.transform.position + new Vector3(0f, 0f, 1.5f);
            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 3f));
            Assert.Empty(Engine.exceptions);
        }

        // The gas plant puffs gas clouds; a cloud hurts Sam, and a second touch after a while kills
        // him. A killing plant's gas kills him at once.
        [Fact]
        public void GasplantGasHurtsThenKillsSam()
        {
            Samuel sam = World.Level();
            // The template the plant clones: a trigger sphere with a renderer and Gas.
            GameObject gasPrefab = Engine.Prefab("Gas");
            gasPrefab.AddComponent<MeshRenderer>();
            gasPrefab.AddComponent<SphereCollider>().isTrigger = true;
            gasPrefab.AddComponent<Gas>();
            Gasplant plant = new GameObject("Gasplant").AddComponent<Gasplant>();
            plant.transform.position = new Vector3(0f, 0.5f, 0f);
            plant.gasPrefab = gasPrefab;
            plant.gasplantType = Gasplant.GasplantType.Continous;
            // maxParticles caps the clouds: three exist as the plant's children at 0.5 s.
            plant.maxParticles = 3;
            plant.lifetime = 3f;

            Engine.Run(0.5f);
            Assert.True(Samuel.isAlive);
            Assert.Equal(3, plant.GetComponentsInChildren<Gas>().Length);
            Assert.True(sam.transform.parent == null);
            // After the first touch the hurt overlay's alpha is 1; the second touch kills Sam by 2
            // s.
            Assert.Equal(1f, GameObject.Find("SamHurtSwamp").GetComponent<UnityEngine.UI.Image>().color.a, 1);

            Engine.Run(1.5f);
            Assert.False(Samuel.isAlive);
            Assert.Empty(Engine.exceptions);
        }

        // The security camera fires at Sam in its view only when nothing stands between them.
        [Fact]
        public void SecurityCameraFiresOnlyWithAClearLineToSam()
        {
            Samuel sam = World.Level();
            AddCurves();
            GameObject cameraObject = new GameObject("SecurityCamera");
            cameraObject.transform.position = new Vector3(0f, 3f, -6f);
            BoxCollider view = cameraObject.AddComponent<BoxCollider>();
            view.isTrigger = true;
            // The view box is 16 on a side around the camera, so it covers z −14 to 2.
            view.size = new Vector3(16f, 16f, 16f);
            SecurityCamera securityCamera = cameraObject.AddComponent<SecurityCamera>();
            securityCamera.leftRotation = new GameObject("Left").transform;
            securityCamera.rightRotation = new GameObject("Right").transform;
            securityCamera.rotationSpeed = 0.5f;
            securityCamera.propellers = new Transform[0];
            securityCamera.bullet = World.Child(cameraObject, "Bullet").transform;
            // Bullet scale marks firing: zero while idle, one once the camera fires.
            securityCamera.bullet.localScale = Vector3.zero;
            // The wall spans z −3.25 to −2.75 and y −1 to 4, standing between the camera at height
            // 3 and Sam.
            GameObject wall = Solid("Wall", new Vector3(0f, 1.5f, -3f), new Vector3(4f, 5f, 0.5f));

            Engine.Run(2f);
            Assert.True(Samuel.isAlive);
            Assert.Equal(Vector3.zero, securityCamera.bullet.localScale);

            // Deactivating the wall takes its collider out of the scene, so the line is clear from
            // the next frame.
            wall.SetActive(false);
            Engine.Run(0.1f);
            Assert.Equal(Vector3.one, securityCamera.bullet.localScale);
            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 1f));
            Assert.Empty(Engine.exceptions);
        }

        private static GameObject BusPrefab()
        {
            GameObject bus = Engine.Prefab("Bus");
            Rigidbody body = bus.AddComponent<Rigidbody>();
            // No gravity, because the bus is driven by script; its trigger box is 2 long along z.
            body.useGravity = false;
            BoxCollider hit = bus.AddComponent<BoxCollider>();
            hit.isTrigger = true;
            hit.size = new Vector3(1f, 1f, 2f);
            bus.AddComponent<MeshRenderer>();
            bus.AddComponent<Bus>();
            return bus;
        }

        // When Sam comes near, the portal opens its gate and sends out a bus: it drives to its halt,
        // waits, then charges at Sam and runs him over. A bus that drives into a wall crashes and
        // is taken away.
        [Fact]
        public void BusPortalSendsABusThatRunsSamOverAndBusesCrashIntoWalls()
        {
            Samuel sam = World.Level();
            InkedPrefabs.inkedPrefabs.busPrefab = BusPrefab();
            BusPortal portal = new GameObject("BusPortal").AddComponent<BusPortal>();
            portal.transform.position = new Vector3(0f, 0f, 20f);
            // Near means within 15 of the portal: at z 6, Sam is 20 − 6 = 14 from it.
            portal.distance = 15f;
            portal.startTran = World.Child(portal.gameObject, "Start").transform;
            portal.startTran.position = new Vector3(0f, 0.6f, 20f);
            // The bus starts at z 20, turned 180° to face −z, and halts at z 12.
            portal.startTran.rotation = Quaternion.Euler(0f, 180f, 0f);
            portal.finalTran = World.Child(portal.gameObject, "Final").transform;
            portal.finalTran.position = new Vector3(0f, 0.6f, 12f);
            portal.gate = World.Child(portal.gameObject, "Gate").transform;

            // This bus does not come from the portal. It drives from z 0 toward z 20 into the wall
            // (z 9.5 to 10.5), and its 2-long box stops its centre short of the wall, past z 7.
            GameObject other = Object.Instantiate(InkedPrefabs.inkedPrefabs.busPrefab, new Vector3(30f, 0.6f, 0f), Quaternion.identity);
            Solid("Wall", new Vector3(30f, 1f, 10f), new Vector3(4f, 2f, 1f));
            other.GetComponent<Bus>().StartBus(new Vector3(30f, 0.6f, 20f), false);
            Assert.True(Engine.RunUntil(() => other.GetComponent<Bus>().IsCrashed(), 5f));
            Assert.True(other.transform.position.z > 7f);
            Assert.True(Engine.RunUntil(() => other == null, 6f));
            // A bus started by hand is never the portal's current bus, and the portal has sent
            // none yet.
            Assert.Null(portal.GetCurrentBus());

            sam.transform.position = new Vector3(0f, 0.5f, 6f);
            // One frame after Sam comes near, the portal already has a bus.
            Engine.Step();
            Bus bus = portal.GetCurrentBus().GetComponent<Bus>();
            Engine.Run(0.5f);
            Assert.True(portal.gate.localScale.y < 0.6f);
            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 10f));
            Assert.False(bus.IsCrashed());
            Assert.Empty(Engine.exceptions);
        }

        // Shadowmen walk their patrol points in turn with the third-person character.
        [Fact]
        public void ShadowmenPatrolTheirPoints()
        {
            World.Level();
            GameObject shadow = new GameObject("Shadowman");
            // Built inactive so that Awake and OnEnable run only once every field is set; Unity
            // holds them back until the object is activated.
            shadow.SetActive(false);
            shadow.transform.position = new Vector3(5f, 0f, 0f);
            shadow.AddComponent<Rigidbody>().useGravity = false;
            shadow.AddComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter>().m_MoveSpeedMultiplier = 2f;
            Shadowmen shadowmen = shadow.AddComponent<Shadowmen>();
            shadowmen.moveSpeed = 1f;
            shadowmen.target = World.Child(shadow, "Patrol").transform;
            GameObject a = World.Child(shadowmen.target.gameObject, "A");
            a.transform.position = new Vector3(0f, 0f, 5f);
            a.AddComponent<MeshRenderer>();
            World.Child(shadowmen.target.gameObject, "B").transform.position = new Vector3(5f, 0f, 5f);
            shadow.SetActive(true);

            Engine.Step();
            // After the first frame the patrol parent is detached from the shadowman, so the
            // points stay put while he walks, and the point markers are hidden.
            Assert.Null(shadowmen.target.parent);
            Assert.False(a.GetComponent<MeshRenderer>().enabled);
            // Index 1 means point A (index 0) was reached, within 1.1 on the ground; index 0 again
            // means B was reached.
            Assert.True(Engine.RunUntil(() => shadowmen.PatrolIndex() == 1, 10f));
            Assert.True(Flat(shadow.transform.position, a.transform.position) <= 1.1f);
            Assert.True(Engine.RunUntil(() => shadowmen.PatrolIndex() == 0, 10f));
            Assert.True(Flat(shadow.transform.position, new Vector3(5f, 0f, 5f)) <= 1.1f);
            Assert.Empty(Engine.exceptions);
        }

        // The press waits up, its kill area off, then comes down: it kills Sam beneath it and
        // crushes a cube (of its crush tag) that the belt has brought under it into the crushed
        // prefab; the belt stops while it works.
        [Fact]
        public void CrusherKillsAndCrushesOnlyWhileComingDown()
        {
            World.Level();
            // The belt runs along z from −3 to 1 at x 0.5 to 1.5, inside the press's footprint,
            // which spans x and z −1.5 to 1.5.
            GameObject belt = Solid("Belt", new Vector3(1f, 0.125f, -1f), new Vector3(1f, 0.25f, 4f));
            GameObject press = Solid("Crusher", new Vector3(0f, 1f, 0f), new Vector3(3f, 0.5f, 3f));
            // Inactive while its fields are set, for the same reason as the shadowman.
            press.SetActive(false);
            Rigidbody plate = press.AddComponent<Rigidbody>();
            plate.isKinematic = true;
            KillArea area = World.Child(press, "KillArea").AddComponent<KillArea>();
            // The kill area hangs 1.25 below the press, and its 3 x 2 x 3 box covers the floor
            // beneath it.
            area.transform.localPosition = new Vector3(0f, -1.25f, 0f);
            area.killAreaShape = KillAreaShape.Box;
            area.killDimensions = new Vector3(3f, 2f, 3f);
            area.killAreaType = SamuelDeathType.HardFall;
            area.enabled = false;
            Crusher crusher = press.AddComponent<Crusher>();
            crusher.belt = belt.AddComponent<ConveyorBelt>();
            crusher.belt.isWorking = true;
            crusher.waitingDelay = 2f;
            // The press waits at 1 + 4 = 5, the height asserted at 1.5 s.
            crusher.floorOffsetY = 4f;
            crusher.part1 = World.Child(press, "Part1").transform;
            crusher.part2 = World.Child(press, "Part2").transform;
            crusher.part3 = World.Child(press, "Part3").transform;
            crusher.floorRigidbody = plate;
            crusher.crushedPrefab = Engine.Prefab("CrushedCube");
            crusher.crushedLifetime = 5f;
            press.SetActive(true);
            // Set on the belt at z −2, which carries it under the press.
            Rigidbody cube = Body("Cube", "Cube", new Vector3(1f, 0.5f, -2f));

            // The press stays up for the 2 s waiting delay: at 1.5 s it is still up with its kill
            // area off; by 2.5 s it has come down.
            Engine.Run(1.5f);
            Assert.Equal(5f, press.transform.position.y, 3);
            Assert.False(area.enabled);
            Assert.True(Samuel.isAlive);
            Assert.True(crusher.belt.isWorking);

            Engine.Run(1f);
            Assert.False(Samuel.isAlive);
            Assert.True(cube == null);
            Assert.NotNull(GameObject.Find("CrushedCube(Clone)"));
            Assert.False(crusher.belt.isWorking);
            Assert.Empty(Engine.exceptions);
        }

        // Sam may cross the drone hand's area, but once he stays in it for a second the hand comes
        // down, takes him (he cannot move) and sets him down at the last checkpoint he passed.
        [Fact]
        public void SecurityDroneHandCarriesSamBackWhenHeStaysInItsArea()
        {
            Samuel sam = World.Level();
            sam.transform.position = new Vector3(0f, 0f, -5f);
            GameObject handObject = new GameObject("SecurityDroneHand");
            // The hand waits far off, at x 5000, until it is called.
            handObject.transform.position = new Vector3(5000f, 0f, 0f);
            SecurityDroneHand hand = handObject.AddComponent<SecurityDroneHand>();
            hand.propellers = new[] { World.Child(handObject, "Propeller").transform };
            hand.checkpointsParent = new GameObject("Checkpoints").transform;
            World.Child(hand.checkpointsParent.gameObject, "Far").transform.position = new Vector3(0f, 0f, -20f);
            // Sam starts on the Near checkpoint; Far is one he never passes.
            World.Child(hand.checkpointsParent.gameObject, "Near").transform.position = new Vector3(0f, 0f, -5f);
            hand.handSpeed = 20f;
            SecurityDroneHandArea area = new GameObject("DroneArea").AddComponent<SecurityDroneHandArea>();
            area.transform.position = new Vector3(0f, 0f, 5f);
            // The area spans z 3 to 7.
            area.triggerDimensions = new Vector3(4f, 4f, 4f);
            Engine.Run(0.5f);

            sam.transform.position = new Vector3(0f, 0f, 5f);
            // 0.8 s inside and then out does not call the hand; 1.1 s inside does.
            Engine.Run(0.8f);
            sam.transform.position = new Vector3(0f, 0f, 0f);
            Engine.Run(0.5f);
            Assert.False(SecurityDroneHand.IsMoving());

            sam.transform.position = new Vector3(0f, 0f, 5f);
            Engine.Run(1.1f);
            Assert.True(SecurityDroneHand.IsMoving());
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(Engine.RunUntil(() => sam.transform.position.y > 9f, 5f));
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 10f));
            // He is set down within 0.3 of Near, the last checkpoint he passed.
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, -5f), sam.transform.position) < 0.3f);
            Assert.True(Samuel.isAlive);
            Assert.Empty(Engine.exceptions);
        }

        private static GameObject Spider<T>(Vector3 position) where T : MonoBehaviour
        {
            GameObject spider = new GameObject(typeof(T).Name);
            // Inactive until the caller has set its fields.
            spider.SetActive(false);
            spider.transform.position = position;
            spider.AddComponent<Animator>();
            spider.AddComponent<T>();
            return spider;
        }

        // The small spider ignores fire outside its bounds and walks up to a fire inside them,
        // stopping two units short.
        [Fact]
        public void SmallSpiderWalksToAFireInItsBounds()
        {
            World.Level();
            GameObject spider = Spider<SpiderSmall>(Vector3.zero);
            SpiderSmall small = spider.GetComponent<SpiderSmall>();
            // The bounds span x −5 to 5 and z 0 to 10: the fire at x 8 lies outside them, the one
            // at (3, 6) inside.
            small.boundsPositionWorld = new Vector3(0f, 0f, 5f);
            small.boundsDimensionsWorld = new Vector3(10f, 4f, 10f);
            spider.SetActive(true);
            World.DrawnFire(new Vector3(8f, 0.5f, 5f));
            Engine.Run(1f);
            Assert.Equal(Vector3.zero, spider.transform.position);

            Fire fire = World.DrawnFire(new Vector3(3f, 0.5f, 6f));
            Engine.Run(0.6f);
            Assert.True(spider.GetComponent<Animator>().GetBool("isWalking"));
            Engine.Run(2.4f);
            float distance = Flat(spider.transform.position, fire.transform.position);
            // It stops about two units short, measured on the ground plane.
            Assert.InRange(distance, 1.8f, 2f);
            Assert.False(spider.GetComponent<Animator>().GetBool("isWalking"));
            Assert.Empty(Engine.exceptions);
        }

        // The path spider walks to a fire in its bounds; a fire on the platform leads it onto the
        // platform, through its entrance to its end, where it stays and Sam's fires are taken back.
        [Fact]
        public void SpiderFollowsFireOntoThePlatform()
        {
            World.Level();
            GameObject spider = Spider<Spider>(Vector3.zero);
            Spider pathSpider = spider.GetComponent<Spider>();
            pathSpider.target = new GameObject("SpiderTarget").transform;
            pathSpider.bounds = new GameObject("SpiderBounds").transform;
            // The bounds come from the transform, with position as the centre and scale as the
            // size: x −5 to 5, z 0 to 10.
            pathSpider.bounds.position = new Vector3(0f, 0f, 5f);
            pathSpider.bounds.localScale = new Vector3(10f, 4f, 10f);
            pathSpider.platform = new GameObject("Platform").transform;
            pathSpider.platform.position = new Vector3(10f, 0f, 5f);
            // The platform spans x 9 to 11, with its entrance at x 8 and its end at x 11.
            pathSpider.platform.localScale = new Vector3(2f, 4f, 2f);
            pathSpider.platformEntrance = World.Child(pathSpider.platform.gameObject, "Entrance").transform;
            pathSpider.platformEntrance.position = new Vector3(8f, 0f, 5f);
            pathSpider.platformEnd = World.Child(pathSpider.platform.gameObject, "End").transform;
            pathSpider.platformEnd.position = new Vector3(11f, 0f, 5f);
            spider.SetActive(true);

            Engine.Run(0.5f);
            Assert.Equal(Vector3.zero, spider.transform.position);
            World.DrawnFire(new Vector3(0f, 0.5f, 6f));
            Engine.Run(3f);
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, 6f), spider.transform.position) < 1f);
            Assert.False(pathSpider.IsOnPlatform());

            World.DrawnFire(new Vector3(10f, 0.5f, 5f));
            Assert.True(Engine.RunUntil(() => pathSpider.IsOnPlatform(), 10f));
            // On the platform the spider becomes a child of the platform's end.
            Assert.Same(pathSpider.platformEnd, spider.transform.parent);
            Assert.True(Vector3.Distance(pathSpider.platformEnd.position, spider.transform.position) <= 1.5f);
            // One frame later no object tagged RedFire is left.
            Engine.Step();
            Assert.Empty(GameObject.FindGameObjectsWithTag("RedFire"));
            Assert.Empty(Engine.exceptions);
        }

        // The big spider takes a step at each new fire near it, but walks only to a burning coal
        // chunk, stopping five units short of it.
        [Fact]
        public void BigSpiderStepsAtFireAndWalksToBurningCoal()
        {
            World.Level();
            GameObject spider = Spider<SpiderBig>(Vector3.zero);
            SpiderBig big = spider.GetComponent<SpiderBig>();
            GameObject coal = new GameObject("CoalChunk");
            coal.transform.position = new Vector3(0f, 0.5f, 9f);
            big.coalChunk = coal.AddComponent<CoalChunk>();
            // Once the coal burns, the spider stops near z 9 − 5 = 4, past the asserted 3.
            big.coalChunk.burnAreaDimensions = new Vector3(2f, 2f, 2f);
            big.coalChunk.fireToInstantate = Engine.Prefab("CoalFire");
            big.coalChunk.fireToInstantate.AddComponent<FireBurning>();
            spider.SetActive(true);
            Engine.Run(1.5f);
            Assert.False(spider.GetComponent<Animator>().GetBool("isOneStep"));

            // A fire five units off makes the spider step, yet it stays at the origin.
            World.DrawnFire(new Vector3(5f, 0.5f, 0f));
            Engine.Run(2f);
            Assert.True(spider.GetComponent<Animator>().GetBool("isOneStep"));
            Assert.Equal(Vector3.zero, spider.transform.position);

            World.DrawnFire(new Vector3(0f, 0.5f, 9f));
            Engine.Run(1.5f);
            Assert.True(big.coalChunk.IsBurning());
            Assert.True(Engine.RunUntil(() => !spider.GetComponent<Animator>().GetBool("isWalking") && spider.transform.position.z > 3f, 8f));
            Assert.InRange(Vector3.Distance(coal.transform.position, spider.transform.position), 4.9f, 5f);
            Assert.Empty(Engine.exceptions);
        }

        // A rocketbus hanging just above the ground (its body above its pivot; it flies, without
        // gravity), its trigger box (10 x 2 x 10) five units in front.
        private static Rocketbus Rocketbus(Vector3 position)
        {
            GameObject go = new GameObject("Rocketbus");
            // Inactive until fully built.
            go.SetActive(false);
            go.transform.position = position;
            Rigidbody flier = go.AddComponent<Rigidbody>();
            flier.isKinematic = true;
            flier.useGravity = false;
            BoxCollider hit = go.AddComponent<BoxCollider>();
            hit.isTrigger = true;
            hit.center = new Vector3(0f, 0.6f, 0f);
            hit.size = new Vector3(0.6f, 0.6f, 1.5f);
            World.Child(go, "dummy");
            GameObject body = World.Child(go, "Body");
            body.AddComponent<MeshRenderer>();
            Rocketbus bus = go.AddComponent<Rocketbus>();
            // The trigger position is relative to the bus: with the bus at z 15 the box centres on
            // z 10 and spans z 5 to 15, so Sam at z 6 is inside it.
            bus.triggerPosition = new Vector3(0f, 0f, -5f);
            bus.crashedBusPrefab = Engine.Prefab("CrashedBus");
            bus.invisibleOnCrash = new[] { body };
            go.SetActive(true);
            return bus;
        }

        // The rocketbus hangs still until Sam enters its trigger box, then turns to him and flies
        // at him, running him over.
        [Fact]
        public void RocketbusWaitsForSamThenRunsHimOver()
        {
            Samuel sam = World.Level();
            Rocketbus bus = Rocketbus(new Vector3(0f, 0.1f, 15f));
            Engine.Run(2f);
            Assert.Equal(new Vector3(0f, 0.1f, 15f), bus.transform.position);
            Assert.True(Samuel.isAlive);

            sam.transform.position = new Vector3(0f, 0f, 6f);
            Engine.Run(1.1f);
            // Once triggered the bus is no longer kinematic, and physics moves it.
            Assert.False(bus.GetComponent<Rigidbody>().isKinematic);
            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 5f));
            // Run over, Sam has his capsule made a trigger.
            Assert.True(sam.GetComponent<CapsuleCollider>().isTrigger);
            Assert.Empty(Engine.exceptions);
        }

        // On its way to Sam the rocketbus flies through drawn objects but crashes into a wall: its
        // parts give way to the crashed bus, and it dissolves away.
        [Fact]
        public void RocketbusCrashesIntoWallsButNotDrawnObjects()
        {
            World.Level();
            Rocketbus bus = Rocketbus(new Vector3(0f, 0.1f, 12f));
            // The trigger is moved to centre on z 0, so the bus sets off without Sam moving.
            bus.triggerPosition = new Vector3(0f, 0f, -12f);
            Rigidbody cube = Drawn(Sketch.SketchType.Cube, "BlueCube", new Vector3(0f, 0.75f, 8f));
            // The wall spans z 2.75 to 3.25. The bus passes the cube at z 8 and crashes with its
            // pivot between z 3 and 5.
            Solid("Wall", new Vector3(0f, 1f, 3f), new Vector3(4f, 2f, 0.5f));

            Assert.True(Engine.RunUntil(() => bus.transform.Find("CrashedBus(Clone)") != null, 8f));
            Assert.InRange(bus.transform.position.z, 3f, 5f);
            Assert.False(bus.transform.Find("Body").gameObject.activeSelf);
            Assert.True(cube != null);
            Assert.True(Samuel.isAlive);
            Assert.True(Engine.RunUntil(() => bus == null, 6f));
            Assert.Empty(Engine.exceptions);
        }

        // A heavy buffalo bus with its arrow (shown toward a fire being drawn) and its safe spots.
        private static BuffaloBus Buffalo(Vector3 position, params Vector3[] safeSpots)
        {
            GameObject go = new GameObject("BuffaloBus");
            // Inactive until the safe spots exist.
            go.SetActive(false);
            go.transform.position = position;
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.mass = 100f;
            body.drag = 2f;
            go.AddComponent<BoxCollider>();
            BuffaloBus bus = go.AddComponent<BuffaloBus>();
            bus.arrowParent = World.Child(go, "Arrow");
            bus.safeSpotsParent = new GameObject("SafeSpots").transform;
            foreach (Vector3 spot in safeSpots)
            {
                World.Child(bus.safeSpotsParent.gameObject, "SafeSpot").transform.position = spot;
            }
            go.SetActive(true);
            return bus;
        }

        // The buffalo bus leaves Sam alone outside its drive radius; within it, it charges and runs
        // him over, then drives to its nearest safe spot.
        [Fact]
        public void BuffaloBusChargesSamWithinItsRadius()
        {
            Samuel sam = World.Level();
            World.Respawn(sam);
            // At z −10 Sam is 30 from the bus at z 20 and is left alone; at z 8 he is 12 away and
            // is charged.
            sam.transform.position = new Vector3(0f, 0f, -10f);
            BuffaloBus bus = Buffalo(new Vector3(0f, 0.5f, 20f), new Vector3(10f, 0.5f, 0f), new Vector3(-30f, 0.5f, 0f));
            Engine.Run(2.5f);
            Assert.True(Vector3.Distance(new Vector3(0f, 0.5f, 20f), bus.transform.position) < 0.001f);

            sam.transform.position = new Vector3(0f, 0f, 8f);
            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 8f));
            // Sam is run over 2 to 3 units from the bus's pivot.
            Assert.InRange(Vector3.Distance(sam.transform.position, bus.transform.position), 2f, 3f);
            // Near z 8, the safe spot at x 10 is nearer than the one at x −30.
            Assert.True(Engine.RunUntil(() => Vector3.Distance(new Vector3(10f, 0.5f, 0f), bus.transform.position) < 2f, 15f));
            Assert.Empty(Engine.exceptions);
        }

        // A fire near the buffalo bus sends it off twenty units away from the fire.
        [Fact]
        public void BuffaloBusRunsAwayFromFire()
        {
            Samuel sam = World.Level();
            // Sam is 40 off, beyond the 30 at which the charging test leaves him alone, so only
            // the fire moves the bus.
            sam.transform.position = new Vector3(0f, 0f, -40f);
            BuffaloBus bus = Buffalo(new Vector3(0f, 0.5f, 0f), new Vector3(-30f, 0.5f, 10f));
            Engine.Run(1.5f);
            World.DrawnFire(new Vector3(5f, 0.5f, 0f));
            Engine.Run(1.1f);
            GameObject target = GameObject.Find("buffaloBusTarget");
            // With the fire at x 5 and the bus at x 0, the target lies 20 beyond the bus on the
            // side away from the fire: x −20.
            Assert.True(Vector3.Distance(new Vector3(-20f, 0.5f, 0f), target.transform.position) < 0.001f);
            Engine.Run(2f);
            Assert.True(bus.transform.position.x < -1f);
            Assert.Equal(0f, bus.transform.position.z, 2);
            Assert.Empty(Engine.exceptions);
        }

        // Once the coal chunk burns inside the herd puzzle's box, the herd runs to its target and,
        // six seconds on, crashes (is inkedified and gone).
        [Fact]
        public void BuffaloHerdRunsFromBurningCoalAndCrashes()
        {
            Samuel sam = World.Level();
            sam.transform.position = new Vector3(0f, 0f, -40f);
            BuffaloBus bus = Buffalo(new Vector3(0f, 0.5f, 0f));
            GameObject coal = new GameObject("CoalChunk");
            coal.transform.position = new Vector3(20f, 0.5f, 0f);
            CoalChunk chunk = coal.AddComponent<CoalChunk>();
            chunk.fireToInstantate = Engine.Prefab("CoalFire");
            chunk.fireToInstantate.AddComponent<FireBurning>();
            BuffaloHerdPuzzle herd = new GameObject("BuffaloHerdPuzzle").AddComponent<BuffaloHerdPuzzle>();
            herd.transform.position = new Vector3(20f, 0f, 0f);
            // The box is centred on the coal, 4 on a side.
            herd.triggerDimensions = new Vector3(4f, 4f, 4f);
            herd.coalChunk = chunk;
            // One assignment sets both the herd parent and the bus's parent.
            herd.buffaloHerdParent = bus.transform.parent = new GameObject("Herd").transform;
            herd.buffaloHerdTarget = new GameObject("HerdTarget").transform;
            herd.buffaloHerdTarget.position = new Vector3(0f, 0.5f, 30f);
            Engine.Run(2f);
            Assert.Equal(new Vector3(0f, 0.5f, 0f), bus.transform.position);

            World.DrawnFire(coal.transform.position);
            // 3 s after the coal starts burning, the bus has moved toward the target at z 30;
            // within 6 more seconds it is gone.
            Engine.Run(3f);
            Assert.True(bus.transform.position.z > 1f);
            Assert.True(bus != null);
            Assert.True(Engine.RunUntil(() => bus == null, 6f));
            Assert.True(herd.IsDone());
            Assert.Empty(Engine.exceptions);
        }

        // The underground monster crawls ahead at its speed, its animation at that speed. The
        // intro cutscene (Sam near its start) holds Sam and speeds the monster up while the buddy
        // fetches the glowstone, then gives the monster its old speed and Sam his control back.
        [Fact]
        public void UndergroundMonsterCrawlsFasterDuringTheIntroCutscene()
        {
            World.Level();
            GameObject buddy = World.Walker<BuddyController, Buddy>("Buddy", new Vector3(-30f, 0f, 0f));
            GameObject monsterObject = new GameObject("UndergroundMonster");
            monsterObject.transform.position = new Vector3(0f, 0f, -50f);
            Animator monsterAnimator = monsterObject.AddComponent<Animator>();
            UndergroundMonster monster = monsterObject.AddComponent<UndergroundMonster>();
            monster.speed = 0.5f;
            IntroCutscene intro = new GameObject("IntroCutscene").AddComponent<IntroCutscene>();
            intro.transform.position = new Vector3(0f, 0f, 2f);
            intro.monster = monster;
            // These points are relative to the cutscene at z 2. The last one, (20, 0, 20), is
            // where the buddy ends: (20, 0, 22). The third, (1, 0, 3), gives (1, 0, 5), where the
            // glowstone ends at its own height of 0.5.
            intro.buddyPositions = new[] { new Vector3(5f, 0f, 0f), new Vector3(3f, 0f, 3f), new Vector3(1f, 0f, 3f), new Vector3(3f, 0f, 6f), new Vector3(20f, 0f, 20f) };
            intro.glowstoneTransform = new GameObject("Glowstone").transform;
            intro.glowstoneTransform.position = new Vector3(3f, 0.5f, 5f);

            Engine.Run(1f);
            Assert.False(Samuel.samuelController.CanControl());
            float z = monsterObject.transform.position.z;
            Engine.Run(1f);
            // During the cutscene the monster covers 1.5 in a second and its animator runs at 1.5,
            // against a speed of 0.5 before and after.
            Assert.Equal(1.5f, monsterObject.transform.position.z - z, 2);
            Assert.Equal(1.5f, monsterAnimator.speed);

            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 30f));
            Assert.Equal(0.5f, monster.speed);
            Assert.Equal(0.5f, monsterAnimator.speed);
            Assert.True(Vector3.Distance(new Vector3(1f, 0.5f, 5f), intro.glowstoneTransform.position) < 0.3f);
            Assert.Null(intro.glowstoneTransform.parent);
            Assert.Equal(new Vector3(20f, 0f, 22f), buddy.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        private static Rigidbody Boulder(Vector3 position, Vector3 velocity)
        {
            GameObject go = new GameObject("Boulder");
            go.transform.position = position;
            go.AddComponent<SphereCollider>();
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.velocity = velocity;
            go.AddComponent<Boulder>();
            return body;
        }

        // A boulder that hits Sam rolling kills him; one that only nudges him does not; one that
        // hits a wall thuds. When the checkpoint reloads, the uphill puzzle moves every boulder away.
        [Fact]
        public void BouldersKillSamOnlyRollingAndAreClearedOnReload()
        {
            World.RespawnLevel();
            UphillPuzzle uphill = new GameObject("UphillPuzzle").AddComponent<UphillPuzzle>();
            uphill.transform.position = new Vector3(0f, 0f, 100f);
            uphill.id = 300;
            World.Checkpoint(Vector3.zero, Vector3.zero);
            Engine.Run(1f);

            // Rolling at 0.5 toward Sam: a nudge that does not kill.
            Rigidbody slow = Boulder(new Vector3(0f, 0.5f, 2f), new Vector3(0f, 0f, -0.5f));
            Engine.Run(3f);
            Assert.True(Samuel.isAlive);
            // The wall spans x 9.5 to 10.5; the boulder starting at x 7 and moving at 4 reaches it
            // within the second.
            Solid("Wall", new Vector3(10f, 0.5f, 0f), new Vector3(1f, 2f, 4f));
            Boulder(new Vector3(7f, 0.5f, 0f), new Vector3(4f, 0f, 0f));
            Engine.Run(1f);
            Assert.Contains(FMODUnity.RuntimeManager.oneShots, s => s.path.EndsWith("Boulder hit"));
            Assert.True(Samuel.isAlive);

            // Moving at 4 from x −4, this boulder reaches Sam while still rolling.
            Rigidbody fast = Boulder(new Vector3(-4f, 0.5f, 0f), new Vector3(4f, 0f, 0f));
            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 2f));
            Assert.True(Engine.RunUntil(() => Samuel.isAlive, 5f));
            // After the reload every boulder, the slow one included, sits at x 9999.
            Assert.Equal(9999f, slow.position.x);
            Assert.Equal(9999f, fast.position.x);
            Assert.Empty(Engine.exceptions);
        }

        // The boulder spawner drops spheres at its spawn points in turn, one, three, two and four,
        // then all four, once a second; only some of them keep their rolling sound, and each is
        // gone after ten seconds.
        [Fact]
        public void BouldersSpawnSpheresInPhases()
        {
            World.Level();
            GameObject sphere = Engine.Prefab("RollingSphere");
            // One second of mono audio at 44100 Hz, so each sphere has a clip to keep or drop.
            sphere.AddComponent<AudioSource>().clip = AudioClip.Create("Rolling", 44100, 1, 44100, false);
            Boulders boulders = new GameObject("Boulders").AddComponent<Boulders>();
            boulders.sphere = sphere;
            boulders.spawnPoint = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                boulders.spawnPoint[i] = World.Child(boulders.gameObject, "SpawnPoint" + i).transform;
                // The spawn points are at x 0, 3, 6 and 9.
                boulders.spawnPoint[i].position = new Vector3(3f * i, 5f, 20f);
            }

            System.Func<AudioSource[]> spheres = () => System.Array.FindAll(Object.FindObjectsOfType<AudioSource>(), s => s.gameObject.name == "RollingSphere(Clone)");
            Engine.Run(0.5f);
            // Point one spawns at 0 s, point three (x 6) at 1 s, points two and four at 2 s, and
            // all four at 3 s: 1, 2, 4 and then 8 spheres in all.
            Assert.Equal(new Vector3(0f, 5f, 20f), Assert.Single(spheres()).transform.position);
            Engine.Run(1f);
            Assert.Contains(spheres(), s => s.transform.position == new Vector3(6f, 5f, 20f));
            Engine.Run(1f);
            Assert.Equal(4, spheres().Length);
            Engine.Run(1f);
            Assert.Equal(8, spheres().Length);
            // Only two of the first eight keep their clip.
            Assert.Equal(2, System.Array.FindAll(spheres(), s => s.clip != null).Length);
            // twenty spawned by ten seconds; the first is gone
            Engine.Run(7f);
            // The 1 + 1 + 2 + 4 cycle repeats, so spawns from 0 to 10 s make 8 + 8 + 1 + 1 + 2 =
            // 20. The sphere from 0 s is gone at 10 s, leaving 19.
            Assert.Equal(19, spheres().Length);
            Assert.Empty(Engine.exceptions);
        }

        // The AI character walks its third-person character along the agent's path to its target
        // and stops within the stopping distance; a new target sends it on.
        [Fact]
        public void AICharacterControlWalksToItsTarget()
        {
            World.Level();
            GameObject go = new GameObject("AICharacter");
            go.SetActive(false);
            go.AddComponent<Rigidbody>();
            UnityStandardAssets.Characters.ThirdPerson.AICharacterControl ai = go.AddComponent<UnityStandardAssets.Characters.ThirdPerson.AICharacterControl>();
            // The NavMeshAgent and CapsuleCollider are already there, added through the
            // RequireComponent attributes of AICharacterControl and ThirdPersonCharacter.
            go.GetComponent<NavMeshAgent>().stoppingDistance = 1f;
            go.GetComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
            ai.target = new GameObject("Target").transform;
            ai.target.position = new Vector3(0f, 0f, 5f);
            go.SetActive(true);

            Engine.Run(6f);
            // It stops about stoppingDistance short of the target, 5 − 1 = 4 on z, and at rest.
            Assert.InRange(go.transform.position.z, 3.9f, 4.05f);
            Assert.Equal(Vector3.zero, go.GetComponent<Rigidbody>().velocity);

            Transform other = new GameObject("OtherTarget").transform;
            other.position = new Vector3(-5f, 0f, 4f);
            ai.SetTarget(other);
            Engine.Run(6f);
            // The new target at (−5, 0, 4) gives x about −5 + 1 = −4, with z at 4.
            Assert.InRange(go.transform.position.x, -4.05f, -3.9f);
            Assert.Equal(4f, go.transform.position.z, 1);
            Assert.Empty(Engine.exceptions);
        }

        // A gas cloud hanging over its vent.
        private static GameObject GasCloud(Vector3 position)
        {
            GameObject vent = new GameObject("GasVent");
            vent.transform.position = position;
            GameObject cloud = World.Child(vent, "Gas");
            cloud.AddComponent<MeshRenderer>();
            cloud.AddComponent<SphereCollider>().isTrigger = true;
            cloud.AddComponent<Gas>();
            return cloud;
        }

        // A drawn blower blows a gas cloud away: the blown cloud drifts over Sam without hurting
        // him and is gone. (A cloud not blown then hurts him only once at first: a second hurt
        // within five seconds of the first would kill him.)
        [Fact]
        public void BlownGasDriftsOverSamHarmlessly()
        {
            Samuel sam = World.Level();
            sam.transform.position = new Vector3(0f, 0f, 10f);
            // The cloud at z 8 lies between the blower at z 5 and Sam at z 10.
            GameObject cloud = GasCloud(new Vector3(0f, 0.5f, 8f));
            GameObject blower = new GameObject("Blower");
            blower.tag = "GreenBlower";
            blower.transform.position = new Vector3(0f, 0.5f, 5f);
            blower.AddComponent<BoxCollider>();
            blower.AddComponent<AudioSource>();
            // Rotation 2 blows along +z, pushing the cloud past z 9.6, over Sam.
            blower.AddComponent<Blower>().setBlowerRotation(2);

            Assert.True(Engine.RunUntil(() => cloud.transform.position.z > 9.6f, 2f));
            Engine.Run(1f);
            // Gone: moved below y −900.
            Assert.True(cloud.transform.position.y < -900f);

            // An unblown cloud placed right on Sam.
            GasCloud(new Vector3(0f, 0.5f, 10f));
            Engine.Run(0.5f);
            Assert.True(Samuel.isAlive);
            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 1f));
            Assert.Empty(Engine.exceptions);
        }

        // While Sam stands on the shore the watching crocodile keeps off; once he is in a boat it
        // comes for him and eats him.
        [Fact]
        public void CrocodileChasesSamOnlyWhileHeIsInABoat()
        {
            Samuel sam = World.Swamp();
            SwampBoatRowboat boat = World.Boat<SwampBoatRowboat>(new Vector3(0f, 0.5f, 2f));
            // From z 9, a watching distance of 12 reaches the boat at z 2, 7 away.
            Crocodile croc = WatchingCrocodile(new Vector3(0f, 0.5f, 9f), 12f);
            Engine.Run(1f);
            Assert.True(croc.transform.position.z > 9f);

            // Interact puts Sam in the boat at once.
            World.Tap("Interact");
            Assert.True(boat.IsIn());
            float z = croc.transform.position.z;
            Engine.Run(2f);
            Assert.True(croc.transform.position.z < z);
            Assert.True(Engine.RunUntil(() => !Samuel.isAlive, 8f));
            Assert.True(Vector3.Distance(croc.transform.position, sam.transform.position) < 2f);
            Assert.Empty(Engine.exceptions);
        }

        // The wall gives way only to a body still moving faster than three units a second as it
        // meets it (here one glancing along it; one driving straight in is stopped by it first):
        // its collider goes off and its bricks are blown loose. A slower body leaves it standing.
        [Fact]
        public void BusDestroyWallBreaksOnlyUnderAFastBody()
        {
            World.Level();
            GameObject wall = Solid("BusDestroyWall", new Vector3(0f, 1f, 3f), new Vector3(8f, 2f, 0.5f));
            Rigidbody[] bricks = new Rigidbody[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject brick = Solid("Brick" + i, new Vector3(2f * i - 1f, 1f, 3f), new Vector3(2f, 2f, 0.5f));
                brick.transform.SetParent(wall.transform, true);
                bricks[i] = brick.AddComponent<Rigidbody>();
                // The bricks stay kinematic until the wall gives way.
                bricks[i].isKinematic = true;
            }
            wall.AddComponent<BusDestroyWall>();

            // The body's half-unit box has its front at z 2.7, 0.05 short of the wall's face at
            // 2.75.
            Rigidbody slow = Body("Slow", "Untagged", new Vector3(-3f, 1f, 2.45f));
            // Speed √(2² + 2²) ≈ 2.83, under 3.
            slow.velocity = new Vector3(2f, 0f, 2f);
            Engine.Run(0.5f);
            Assert.True(wall.GetComponent<BoxCollider>().enabled);
            Assert.True(bricks[0].isKinematic);

            Rigidbody fast = Body("Fast", "Untagged", new Vector3(-3f, 1f, 2.45f));
            // Speed √(5² + 2²) ≈ 5.39, over 3.
            fast.velocity = new Vector3(5f, 0f, 2f);
            Engine.Run(0.1f);
            Assert.False(wall.GetComponent<BoxCollider>().enabled);
            Assert.False(bricks[0].isKinematic);
            // One more step for the loosened brick to be thrown in +z.
            Engine.Step();
            Assert.True(bricks[1].velocity.z > 0f);
            Assert.Empty(Engine.exceptions);
        }
    }
}
