using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class HazardTests : GameTest
    {
        private static GameObject Solid(string name, Vector3 position, Vector3 size)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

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

        private static float Flat(Vector3 a, Vector3 b)
        {
            return Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));
        }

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
            KillArea area = new GameObject("KillArea").AddComponent<KillArea>();
            area.transform.position = new Vector3(5f, 0f, 0f);
            area.killAreaShape = KillAreaShape.Box;
            area.killDimensions = new Vector3(2f, 3f, 2f);
            area.killAreaType = SamuelDeathType.Spikes;

            Engine.Run(0.5f);
            Assert.True(Samuel.isAlive);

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

            sam.transform.position = new Vector3(0.3f, 0.5f, 0f);
            Engine.Run(0.1f);
            Assert.True(Samuel.isAlive);
            Assert.True(sam.GetComponent<Animator>().GetBool("RepelSpike"));
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(sam.GetComponent<Rigidbody>().velocity.x < 0f);

            Engine.Run(1.5f);
            Drawn(Sketch.SketchType.Sphere, "BlueSphere", new Vector3(1.6f, 0.5f, 0f));
            Engine.Run(1f);
            Assert.False(spike.GetComponent<BoxCollider>().enabled);
            Assert.Equal(0.1f, spike.transform.localScale.y, 3);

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
            sam.transform.position = new Vector3(0f, 0.5f, 1.4f);
            TrapSpikeMaster master = new GameObject("TrapSpikes").AddComponent<TrapSpikeMaster>();
            master.startDelay = 1f;
            master.middleDelay = 0.5f;
            master.endDelay = 5f;
            GameObject atSam = Solid("Spike0", new Vector3(0f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 1f));
            atSam.transform.SetParent(master.transform, true);
            atSam.AddComponent<TrapSpike>();
            GameObject atCube = Solid("Spike1", new Vector3(5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 1f));
            atCube.transform.SetParent(master.transform, true);
            atCube.AddComponent<TrapSpike>();
            Drawn(Sketch.SketchType.Cube, "BlueCube", new Vector3(5f, 0.5f, 0.9f));

            Engine.Run(0.9f);
            Assert.True(Samuel.isAlive);
            Assert.Equal(0f, atSam.transform.position.z, 3);

            Engine.Run(0.4f);
            Assert.False(Samuel.isAlive);
            Assert.Equal(1f, atSam.transform.position.z, 3);
            Assert.True(atCube.transform.position.z > 0f && atCube.transform.position.z < 0.3f);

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
            laser.laserOn = new Material(laser.GetComponent<Renderer>().material);
            laser.laserOn.color = new Color(1f, 0f, 0f, 1f);

            Engine.Run(0.2f);
            Assert.Equal(new Color(1f, 0f, 0f, 1f), laser.GetComponent<Renderer>().material.color);
            Engine.Run(0.5f);
            Assert.NotEqual(new Color(1f, 0f, 0f, 1f), laser.GetComponent<Renderer>().material.color);

            sam.transform.position = new Vector3(0f, 0.5f, 0f);
            Engine.Run(1.5f);
            Assert.True(Samuel.isAlive);
            laser.ToggleIsWorking(false);
            Engine.Run(1f);
            Assert.True(Samuel.isAlive);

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
            sawObject.GetComponent<BoxCollider>().isTrigger = true;
            Buzzsaw saw = sawObject.AddComponent<Buzzsaw>();
            saw.speed = 4f;
            saw.positionOffset = new Vector3(0f, 0f, 10f);
            saw.rotationOffset = new Vector3(360f, 0f, 0f);
            Rigidbody cube = Drawn(Sketch.SketchType.Cube, "BlueCube", new Vector3(0f, 0.5f, -1f));

            Assert.True(Engine.RunUntil(() => saw.IsCutting(), 2f));
            float z = saw.transform.position.z;
            Engine.Run(0.5f);
            Assert.True(saw.transform.position.z - z < 0.1f);
            Assert.True(Samuel.isAlive);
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
            sam.transform.position = new Vector3(0.65f, 0.5f, 0f);
            GameObject pistonObject = Solid("Piston", new Vector3(0f, 0.75f, 0f), new Vector3(0.5f, 0.5f, 0.5f));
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
            cube.finalPosition = new Vector3(0f, -4f, 0f);
            cube.duration = 1f;
            Rigidbody box = Body("Box", "Untagged", new Vector3(0.7f, 0.5f, 0f));
            Engine.Run(1f);
            Assert.True(Samuel.isAlive);

            cube.OnSwitch(null);
            Engine.Run(1f);
            Assert.False(Samuel.isAlive);
            Assert.True(box.transform.position.y < -90f);
            Assert.Equal(1f, cube.transform.position.y, 2);

            // While switched on it crushes again and again; switched off, it goes back up and stays.
            cube.OnSwitch(null);
            Engine.Run(3.5f);
            Assert.Equal(5f, cube.transform.position.y, 2);
            Engine.Run(3f);
            Assert.Equal(5f, cube.transform.position.y, 2);
        }

        // On land the crocodile does not chase Sam: it turns off toward a point away from him. When
        // Sam comes within its eating distance it turns to him and eats him.
        [Fact]
        public void CrocodileKeepsAwayFromSamOnLandButEatsHimWithinReach()
        {
            Samuel sam = World.Level();
            Crocodile croc = new GameObject("Crocodile").AddComponent<Crocodile>();
            croc.transform.position = new Vector3(0f, 0.5f, 8f);
            croc.dummy = World.Child(croc.gameObject, "dummy").transform;
            croc.isWatching = true;
            croc.watchingDistance = 10f;
            croc.eatingDistance = 2f;
            croc.walkSpeed = 2f;
            croc.crocoFloat = false;

            Engine.Run(3f);
            Assert.True(croc.transform.position.z > 8.5f);
            Assert.True(Samuel.isAlive);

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
            GameObject gasPrefab = Engine.Prefab("Gas");
            gasPrefab.AddComponent<MeshRenderer>();
            gasPrefab.AddComponent<SphereCollider>().isTrigger = true;
            gasPrefab.AddComponent<Gas>();
            Gasplant plant = new GameObject("Gasplant").AddComponent<Gasplant>();
            plant.transform.position = new Vector3(0f, 0.5f, 0f);
            plant.gasPrefab = gasPrefab;
            plant.gasplantType = Gasplant.GasplantType.Continous;
            plant.maxParticles = 3;
            plant.lifetime = 3f;

            Engine.Run(0.5f);
            Assert.True(Samuel.isAlive);
            Assert.Equal(3, plant.GetComponentsInChildren<Gas>().Length);
            Assert.True(sam.transform.parent == null);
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
            view.size = new Vector3(16f, 16f, 16f);
            SecurityCamera securityCamera = cameraObject.AddComponent<SecurityCamera>();
            securityCamera.leftRotation = new GameObject("Left").transform;
            securityCamera.rightRotation = new GameObject("Right").transform;
            securityCamera.rotationSpeed = 0.5f;
            securityCamera.propellers = new Transform[0];
            securityCamera.bullet = World.Child(cameraObject, "Bullet").transform;
            securityCamera.bullet.localScale = Vector3.zero;
            GameObject wall = Solid("Wall", new Vector3(0f, 1.5f, -3f), new Vector3(4f, 5f, 0.5f));

            Engine.Run(2f);
            Assert.True(Samuel.isAlive);
            Assert.Equal(Vector3.zero, securityCamera.bullet.localScale);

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
            portal.distance = 15f;
            portal.startTran = World.Child(portal.gameObject, "Start").transform;
            portal.startTran.position = new Vector3(0f, 0.6f, 20f);
            portal.startTran.rotation = Quaternion.Euler(0f, 180f, 0f);
            portal.finalTran = World.Child(portal.gameObject, "Final").transform;
            portal.finalTran.position = new Vector3(0f, 0.6f, 12f);
            portal.gate = World.Child(portal.gameObject, "Gate").transform;

            GameObject other = Object.Instantiate(InkedPrefabs.inkedPrefabs.busPrefab, new Vector3(30f, 0.6f, 0f), Quaternion.identity);
            Solid("Wall", new Vector3(30f, 1f, 10f), new Vector3(4f, 2f, 1f));
            other.GetComponent<Bus>().StartBus(new Vector3(30f, 0.6f, 20f), false);
            Assert.True(Engine.RunUntil(() => other.GetComponent<Bus>().IsCrashed(), 5f));
            Assert.True(other.transform.position.z > 7f);
            Assert.True(Engine.RunUntil(() => other == null, 6f));
            Assert.Null(portal.GetCurrentBus());

            sam.transform.position = new Vector3(0f, 0.5f, 6f);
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
            Assert.Null(shadowmen.target.parent);
            Assert.False(a.GetComponent<MeshRenderer>().enabled);
            Assert.True(Engine.RunUntil(() => shadowmen.PatrolIndex() == 1, 10f));
            Assert.True(Flat(shadow.transform.position, a.transform.position) <= 1.1f);
            Assert.True(Engine.RunUntil(() => shadowmen.PatrolIndex() == 0, 10f));
            Assert.True(Flat(shadow.transform.position, new Vector3(5f, 0f, 5f)) <= 1.1f);
            Assert.Empty(Engine.exceptions);
        }
    }
}
