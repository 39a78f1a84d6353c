/*
 * Exercises the wind puzzle pieces inside a level built by World.Level. Each test places blowers
 * and blowable pieces with World's builders, runs the engine for set times, and then checks
 * positions, rotations, switch states and sounds. World.Blower's rotation argument picks the blow
 * direction: these tests use 2 to blow toward +z and 1 toward -x. Every test ends by asserting
 * that Engine.exceptions is empty, so an exception thrown in any component's update fails the test
 * even when the positions are right.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class WindTests : GameTest
    {
        /// <summary>
        /// A loose body from World.Body with BlowableObject added, so blowers act on it.
        /// </summary>
        private static Rigidbody Box(Vector3 position)
        {
            Rigidbody body = World.Body("Box", position);
            body.gameObject.AddComponent<BlowableObject>();
            return body;
        }

        /// <summary>
        /// The blower at z 5 faces +z, so only front, two units ahead on its axis, should move.
        /// Behind sits on the blower's back side, and aside is two units off that axis. The blower
        /// at x 10 faces -x toward left, two units in front of it.
        /// </summary>
        [Fact]
        public void BlowerPushesTheBlowableInFrontTheWayItFaces()
        {
            World.Level();
            Rigidbody front = Box(new Vector3(0f, 0.5f, 7f));
            Rigidbody behind = Box(new Vector3(0f, 0.5f, 3f));
            Rigidbody aside = Box(new Vector3(2f, 0.5f, 7f));
            Rigidbody left = Box(new Vector3(8f, 0.5f, 5f));
            World.Blower(new Vector3(0f, 0.5f, 5f), 2);
            World.Blower(new Vector3(10f, 0.5f, 5f), 1);
            // After half a second front has not moved at all, so the push must not begin at once;
            // exact equality also fails on any physics drift.
            Engine.Run(0.5f);
            Assert.Equal(new Vector3(0f, 0.5f, 7f), front.position);

            Engine.Run(1.5f);
            // By two seconds front is past z 8 with x exactly 0, and left is below x 7 with z
            // exactly 5, so each push runs only along its blower's axis.
            Assert.True(front.position.z > 8f);
            Assert.Equal(0f, front.position.x);
            Assert.True(left.position.x < 7f);
            Assert.Equal(5f, left.position.z);
            Assert.Equal(new Vector3(0f, 0.5f, 3f), behind.position);
            Assert.Equal(new Vector3(2f, 0.5f, 7f), aside.position);
            Assert.Empty(Engine.exceptions);
        }

        // The windmill turns half a turn and opens the door it drives; a blow while it turns does
        // nothing; with automatic close it turns back and closes the door.
        [Fact]
        public void BlownWindmillTurnsAndSwitchesTheDoor()
        {
            World.Level();
            SwitchableDoor door = World.Door(new Vector3(10f, 1f, 0f), new Vector3(0f, 3f, 0f));
            GameObject mill = new GameObject("Windmill");
            mill.transform.position = new Vector3(0f, 0.5f, 7f);
            mill.AddComponent<BoxCollider>();
            SwitchWindmill windmill = mill.AddComponent<SwitchWindmill>();
            windmill.switchables = new Switchable[] { door };
            windmill.automaticClose = true;
            windmill.automaticCloseDelay = 5f;

            // Placed two units before the mill at z 7, facing it.
            World.Blower(new Vector3(0f, 0.5f, 5f), 2);
            Engine.Run(2f);
            Assert.True(door.IsOpen());
            // The second blower appears 2 s after the first; a rotation of exactly 180 degrees,
            // not 360, is how the test sees this blow ignored.
            World.Blower(new Vector3(0f, 0.5f, 5f), 2);
            Engine.Run(2.5f);
            // Precision 0 compares the angles rounded to whole degrees.
            Assert.Equal(180f, Quaternion.Angle(Quaternion.identity, mill.transform.rotation), 0);
            Assert.True(door.IsOpen());

            // The close can start only after automaticCloseDelay of 5 s, so the 6 s window leaves
            // about a second for the door's 1 s close set by World.Door.
            Assert.True(Engine.RunUntil(() => door.IsAtStart(), 6f));
            // The extra 3.5 s lets the mill finish turning back to the identity rotation.
            Engine.Run(3.5f);
            Assert.True(door.IsAtStart());
            Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, mill.transform.rotation), 0);
            Assert.Empty(Engine.exceptions);
        }

        // The windalator lifts its platform; it stays up only when Sam has come up with it.
        [Fact]
        public void WindalatorLiftsItsPlatformAndKeepsItUpOnlyWithSam()
        {
            World.Level();
            Windalator low = Windalator(new Vector3(0f, 0.5f, 7f));
            Windalator high = Windalator(new Vector3(10f, 5f, 7f));
            World.Blower(new Vector3(0f, 0.5f, 5f), 2);
            World.Blower(new Vector3(10f, 5f, 5f), 2);
            // After one second both platforms have started rising above their machines' heights.
            Engine.Run(1f);
            Assert.True(low.platformTransform.position.y > 0.5f);
            Assert.True(high.platformTransform.position.y > 5f);

            Assert.True(Engine.RunUntil(() => low.IsDone(), 4f));
            // Low's machine is at y 0.5 and platformTopOffset is 3 up, so the top is at 3.5; the
            // range allows 0.1 short of it.
            Assert.InRange(low.platformTransform.position.y, 3.4f, 3.5f);
            // Eight seconds later low is still up, while high is not done and has sunk back to
            // within 0.1 above its start at 5.
            Engine.Run(8f);
            Assert.False(high.IsDone());
            Assert.InRange(low.platformTransform.position.y, 3.4f, 3.5f);
            Assert.InRange(high.platformTransform.position.y, 5f, 5.1f);
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// The fan stays inactive while its Windalator is added and wired. Unity therefore defers
        /// the component's Awake and OnEnable to SetActive(true), and by then platformTransform and
        /// platformTopOffset are already set, as they would be in a loaded prefab.
        /// </summary>
        private static Windalator Windalator(Vector3 position)
        {
            GameObject machine = new GameObject("WindalatorMachine");
            machine.transform.position = position;
            GameObject platform = World.Child(machine, "Platform");
            platform.AddComponent<Rigidbody>().isKinematic = true;
            GameObject fan = World.Child(machine, "Fan");
            fan.SetActive(false);
            fan.AddComponent<BoxCollider>();
            Windalator windalator = fan.AddComponent<Windalator>();
            windalator.platformTransform = platform.transform;
            windalator.platformTopOffset = new Vector3(0f, 3f, 0f);
            fan.SetActive(true);
            return windalator;
        }

        // The first domino tips over, frees the whole row and arms its kill areas for a while.
        [Fact]
        public void BlownDominoFallsAndFreesTheRow()
        {
            World.Level();
            GameObject row = new GameObject("Dominoes");
            Rigidbody[] bodies = new Rigidbody[3];
            // Three dominoes one unit apart along +z from z 7, each turned 180 degrees about y,
            // with rotation frozen; the test expects Domino to clear these constraints on all
            // three.
            for (int i = 0; i < 3; i++)
            {
                GameObject piece = World.Child(row, "Domino" + i);
                piece.transform.position = new Vector3(0f, 1f, 7f + i);
                piece.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                piece.AddComponent<BoxCollider>();
                bodies[i] = piece.AddComponent<Rigidbody>();
                bodies[i].constraints = RigidbodyConstraints.FreezeRotation;
            }
            GameObject killArea = new GameObject("KillArea");
            Domino domino = bodies[0].gameObject.AddComponent<Domino>();
            domino.killAreas = new[] { killArea };
            // A new GameObject starts active, so one step is enough to see Domino switch its kill
            // area off before any blow.
            Engine.Step();
            Assert.False(killArea.activeSelf);

            // Two units before the first domino, facing it.
            World.Blower(new Vector3(0f, 1f, 5f), 2);
            Assert.True(Engine.RunUntil(() => domino.IsDone(), 1f));
            Assert.All(bodies, body => Assert.Equal(RigidbodyConstraints.None, body.constraints));
            // After 1.2 s the kill area is armed and the first domino's x angle reads 330, a 30
            // degree tilt as Unity reports it in the 0 to 360 range.
            Engine.Run(1.2f);
            Assert.True(killArea.activeSelf);
            Assert.Equal(330f, bodies[0].transform.localEulerAngles.x, 0);
            // Four seconds later the kill area is off again.
            Engine.Run(4f);
            Assert.False(killArea.activeSelf);
            Assert.Empty(Engine.exceptions);
        }

        // The desert's blowables: the cactus is knocked loose and pushed, the totem and the water
        // pipe are turned, and the totem only by a blower at its own height.
        [Fact]
        public void BlowerTurnsTotemAndPipeAndPushesCactus()
        {
            World.Level();
            Rigidbody cactus = World.Body("Cactus", new Vector3(0f, 0.5f, 7f));
            // The cactus starts kinematic, and the test expects the blow to clear that before the
            // cactus is pushed toward larger z.
            cactus.isKinematic = true;
            cactus.gameObject.AddComponent<Cactus>();
            Rigidbody totem = World.Body("Totem", new Vector3(10f, 0.5f, 7f));
            totem.gameObject.AddComponent<BlowableTotem>();
            // Floor places its centre half a height lower, so this one-unit block spans y 0 to 1.
            // LowTotem at y 1.5 stands on it, above its blower at y 0.5, and its angular velocity
            // must stay exactly zero.
            World.Floor(new Vector3(20f, 1f, 7f), Vector3.one);
            Rigidbody lowTotem = World.Body("LowTotem", new Vector3(20f, 1.5f, 7f));
            lowTotem.gameObject.AddComponent<BlowableTotem>();
            Rigidbody pipe = World.Body("Pipe", new Vector3(30f, 0.5f, 7f));
            pipe.gameObject.AddComponent<BlowableWaterPipe>();
            World.Blower(new Vector3(0f, 0.5f, 5f), 2);
            // The blowers for the totems and the pipe sit 0.3 to +x of their targets' centres,
            // while the cactus blower is centred on it.
            World.Blower(new Vector3(10.3f, 0.5f, 5f), 2);
            World.Blower(new Vector3(20.3f, 0.5f, 5f), 2);
            World.Blower(new Vector3(30.3f, 0.5f, 5f), 2);
            Engine.Run(1f);

            Assert.False(cactus.isKinematic);
            Assert.True(cactus.position.z > 7f);
            Assert.True(totem.angularVelocity.magnitude > 0.3f);
            Assert.Equal(Vector3.zero, lowTotem.angularVelocity);
            Assert.True(pipe.angularVelocity.magnitude > 0f);
            // A turning totem must also have an FMOD instance whose path ends with "Totem turning
            // wind" and whose RPM parameter is above zero.
            Assert.Contains(FMODUnity.RuntimeManager.instances, i => i.path.EndsWith("Totem turning wind") && i.parameters["RPM"] > 0f);
            Assert.Empty(Engine.exceptions);
        }

        // Blown gas drifts off the way the blower faces and is gone; a blown leaf is pushed away.
        [Fact]
        public void BlowerBlowsGasAndLeavesAway()
        {
            World.Level();
            GameObject vent = new GameObject("GasVent");
            vent.transform.position = new Vector3(0f, 0.5f, 7f);
            GameObject cloud = World.Child(vent, "Gas");
            cloud.AddComponent<MeshRenderer>();
            cloud.AddComponent<BoxCollider>().isTrigger = true;
            cloud.AddComponent<Gas>();
            Rigidbody leaf = World.Body("Leaf", new Vector3(10f, 0.5f, 7f));
            leaf.gameObject.AddComponent<Leaf>();
            World.Blower(new Vector3(0f, 0.5f, 5f), 2);
            World.Blower(new Vector3(10f, 0.5f, 5f), 2);
            Engine.Run(1.2f);
            // The gas is past z 8 after 1.2 s. A second later, a y below -900 is how the test sees
            // it as gone.
            Assert.True(cloud.transform.position.z > 8f);
            Assert.True(leaf.position.z > 7f);

            Engine.Run(1f);
            Assert.True(cloud.transform.position.y < -900f);
            Assert.Empty(Engine.exceptions);
        }

        // Walking into a wind area sets the wind; cloth, snow and fog follow it. A one-time gust
        // comes after two seconds and gives the old wind back when it is over.
        [Fact]
        public void WindAreasSetTheWindThatClothSnowAndFogFollow()
        {
            Samuel sam = World.Level();
            new GameObject("WindManager").AddComponent<WindManager>();
            GameObject flag = new GameObject("Flag");
            flag.AddComponent<Cloth>();
            WindCloth cloth = flag.AddComponent<WindCloth>();
            cloth.windSpeedFactor = 2f;
            cloth.windRandomFactor = 1f;
            GameObject snowGo = new GameObject("Snow");
            ParticleSystem snow = snowGo.AddComponent<ParticleSystem>();
            snowGo.AddComponent<WindSnow>();
            GameObject fogGo = new GameObject("Fog");
            fogGo.transform.position = new Vector3(0f, 2f, 0f);
            ParticleSystem fog = fogGo.AddComponent<ParticleSystem>();
            fogGo.AddComponent<WindVolumetricFog>();
            WindTriggerArea storm = WindArea(new Vector3(0f, 0f, 10f), WindTriggerArea.WindType.Continous, 5f, Vector3.right);
            WindTriggerArea gust = WindArea(new Vector3(0f, 0f, 20f), WindTriggerArea.WindType.OneTime, 8f, Vector3.forward);
            // With no area entered, the expected value is speed factor 2 times a unit vector
            // between +x and +z, so the wind then has speed 1 along that diagonal, about (1.414,
            // 0, 1.414).
            Engine.Run(1f);
            Assert.Equal(2f * new Vector3(1f, 0f, 1f).normalized, flag.GetComponent<Cloth>().externalAcceleration);

            // Inside the storm (speed 5 toward +x), external acceleration is 5 × factor 2 = 10 and
            // random acceleration is 5 × random factor 1 = 5, both along x. The snow rate and the
            // snow and fog velocities are the values expected at speed 5, and the fog itself
            // drifts to +x.
            sam.transform.position = new Vector3(0f, 0.5f, 10f);
            Engine.Run(2f);
            Assert.Equal(5f, WindManager.GetWindSpeed());
            Assert.Equal(new Vector3(10f, 0f, 0f), flag.GetComponent<Cloth>().externalAcceleration);
            Assert.Equal(new Vector3(5f, 0f, 0f), flag.GetComponent<Cloth>().randomAcceleration);
            Assert.Equal(50f, snow.emission.rate.constant);
            Assert.Equal(0.5f, snow.velocityOverLifetime.x.constantMax, 3);
            Assert.Equal(1f, fog.velocityOverLifetime.x.constantMax, 3);
            Assert.True(fogGo.transform.position.x > 0f);

            // Sam moves into the gust area at z 20. One second in, the speed is still 5. By 2.5 s
            // the gust gives 8 along +z, so the cloth gets 8 × 2 = 16. Three seconds later the
            // gust's 2 s duration is over, and the storm's 5 toward +x is back even though Sam has
            // left that area.
            sam.transform.position = new Vector3(0f, 0.5f, 20f);
            Engine.Run(1f);
            Assert.Equal(5f, WindManager.GetWindSpeed());
            Engine.Run(1.5f);
            Assert.Equal(8f, WindManager.GetWindSpeed());
            Assert.Equal(new Vector3(0f, 0f, 16f), flag.GetComponent<Cloth>().externalAcceleration);
            Engine.Run(3f);
            Assert.Equal(5f, WindManager.GetWindSpeed());
            Assert.Equal(Vector3.right, WindManager.GetWindDirection());
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// A 4-unit trigger box around position; oneTimeWindDuration of 2 makes a OneTime gust last
        /// two seconds. The tests place the two areas 10 apart so that Sam is only ever in one of
        /// them.
        /// </summary>
        private static WindTriggerArea WindArea(Vector3 position, WindTriggerArea.WindType type, float speed, Vector3 direction)
        {
            GameObject go = new GameObject("WindArea");
            go.transform.position = position;
            WindTriggerArea area = go.AddComponent<WindTriggerArea>();
            area.triggerDimensions = new Vector3(4f, 4f, 4f);
            area.windType = type;
            area.windSpeed = speed;
            area.windDirection = direction;
            area.oneTimeWindDuration = 2f;
            return area;
        }

        // A frost cloud drifting to the right turns, a second after a blower blows it, the way the
        // blower faces (it keeps its height).
        [Fact]
        public void BlowerTurnsAFrostlandCloud()
        {
            World.Level();
            CloudGenerator generator = new GameObject("CloudGenerator").AddComponent<CloudGenerator>();
            GameObject cloudGo = new GameObject("Cloud");
            cloudGo.transform.position = new Vector3(0f, 0.5f, 7f);
            cloudGo.AddComponent<BoxCollider>();
            cloudGo.AddComponent<Rigidbody>().isKinematic = true;
            FrostlandCloud cloud = cloudGo.AddComponent<FrostlandCloud>();
            cloud.fireCheckDimensions = Vector3.one;
            // The cloud gets its generator and a drift of 0.2 toward +x before the blower appears.
            cloud.SetGenerator(generator);
            cloud.SetDirection(new Vector3(0.2f, 0f, 0f));
            World.Blower(new Vector3(0f, 0.5f, 5f), 2);
            // Over 1.5 s the cloud has only drifted: z is still exactly 7 and x is past 0.25.
            Engine.Run(1.5f);
            Assert.Equal(7f, cloudGo.transform.position.z);
            Assert.True(cloudGo.transform.position.x > 0.25f);

            // A second later the turn is done. Over the next second x stays exactly the same while
            // z grows by 1 (to two decimals) and y stays 0.5, so the new drift runs along +z at
            // one unit a second.
            Engine.Run(1f);
            float x = cloudGo.transform.position.x;
            Vector3 at = cloudGo.transform.position;
            Engine.Run(1f);
            Assert.Equal(x, cloudGo.transform.position.x);
            Assert.Equal(at.z + 1f, cloudGo.transform.position.z, 2);
            Assert.Equal(0.5f, cloudGo.transform.position.y);
            Assert.Empty(Engine.exceptions);
        }

        // The generator sends a tumbleweed rolling when fewer than its minimum are in its area,
        // checking every five seconds; a tumbleweed hitting something makes its impact sound.
        [Fact]
        public void TumbleweedGeneratorKeepsATumbleweedInItsArea()
        {
            World.Level();
            GameObject prefab = Engine.Prefab("Tumbleweed");
            prefab.AddComponent<SphereCollider>();
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<BlowableObject>();
            prefab.AddComponent<BurnableObject>().objectHeightOffset = 0f;
            // Gives the prefab's BurnableObject a FirePositions child holding one FirePosition,
            // and Tumbleweed an inactive PickedCollider.
            World.Child(World.Child(prefab, "FirePositions"), "FirePosition");
            Tumbleweed tumbleweed = prefab.AddComponent<Tumbleweed>();
            tumbleweed.pickedCollider = World.Child(prefab, "PickedCollider").AddComponent<BoxCollider>();
            tumbleweed.pickedCollider.gameObject.SetActive(false);
            // The generator sits at z 20 with a 10 × 2 × 10 area, spawns at local x -2 or 2, and
            // gives each spawn a velocity of 2 toward +z.
            GameObject generatorGo = new GameObject("TumbleweedGenerator");
            generatorGo.transform.position = new Vector3(0f, 0.5f, 20f);
            TumbleweedGenerator generator = generatorGo.AddComponent<TumbleweedGenerator>();
            generator.triggerDimensions = new Vector3(10f, 2f, 10f);
            generator.tumbleweedSpawnPosition = new Vector3(-2f, 0f, 0f);
            generator.tumbleweedSpawnPosition2 = new Vector3(2f, 0f, 0f);
            generator.tumbleweedPrefab = prefab;
            generator.spawnVelocity = new Vector3(0f, 0f, 2f);
            // After one step the empty area already has one tumbleweed, placed at one of the two
            // spots with the set velocity.
            Engine.Step();
            Tumbleweed[] first = Object.FindObjectsOfType<Tumbleweed>();
            Assert.Single(first);
            Assert.Equal(new Vector3(0f, 0f, 2f), first[0].GetComponent<Rigidbody>().velocity);
            Assert.Contains(first[0].transform.position.x, new[] { -2f, 2f });
            Engine.Run(5f);
            Assert.Single(Object.FindObjectsOfType<Tumbleweed>());

            // After ten seconds the first tumbleweed has rolled past z 25 and a second one exists.
            Engine.Run(5f);
            Assert.Equal(2, Object.FindObjectsOfType<Tumbleweed>().Length);
            Assert.True(first[0].transform.position.z > 25f);

            // The rock goes one unit ahead of the first tumbleweed on its path. The impact count
            // is compared with the count taken before, so earlier impacts do not count toward the
            // increase.
            int impacts = FMODUnity.RuntimeManager.oneShots.Count(s => s.path.EndsWith("Tumbleweed impact"));
            GameObject rock = new GameObject("Rock");
            rock.transform.position = first[0].transform.position + new Vector3(0f, 0f, 1f);
            rock.AddComponent<BoxCollider>();
            Engine.Run(0.5f);
            Assert.True(FMODUnity.RuntimeManager.oneShots.Count(s => s.path.EndsWith("Tumbleweed impact")) > impacts);
            Assert.Empty(Engine.exceptions);
        }
    }
}
