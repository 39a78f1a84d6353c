/*
 * Exercises the switch system end to end: each test builds a small level through the shared World
 * helpers, wires switches (levers, plates, buttons, a hole, a windmill, area triggers) to
 * switchables through their switchables arrays, then advances simulated time with Engine.Run and
 * checks positions and flags. Levers react only to World.Tap("Interact"), so where Sam stands
 * decides which lever, if any, is in reach. A few seconds of Run after setup let the components
 * start before the first input. Most tests end by asserting Engine.exceptions is empty, so an
 * error thrown during the simulation fails them even when every position matches.
 */
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    /// <summary>
    /// Each test calls World.Level() before creating any object of its own.
    /// </summary>
    public class SwitchTests : GameTest
    {
        /// <summary>
        /// Builds a pressure plate by hand, setting only the fields the tests rely on, and wires it
        /// to the given switchables. The plate gets no collider of its own; what presses it is
        /// judged from its trigger box.
        /// </summary>
        private static SwitchPlate Plate(Vector3 position, params Switchable[] switchables)
        {
            GameObject plate = new GameObject("Plate");
            plate.transform.position = position;
            SwitchPlate switchPlate = plate.AddComponent<SwitchPlate>();
            // The trigger box sits half a unit above the plate's origin, which is why the tests
            // drop their cubes at y 0.5 over a plate.
            switchPlate.triggerCenter = new Vector3(0f, 0.5f, 0f);
            switchPlate.triggerDimensions = new Vector3(1f, 0.5f, 1f);
            switchPlate.plateMeshRenderer = World.Child(plate, "PlateMesh").AddComponent<MeshRenderer>();
            // pressedMat is built from startMat, so the two are separate Material objects and
            // changing one leaves the other as it was.
            switchPlate.startMat = switchPlate.plateMeshRenderer.material;
            switchPlate.pressedMat = new Material(switchPlate.startMat);
            // An empty array is given rather than leaving steps unset.
            switchPlate.steps = new Transform[0];
            switchPlate.switchables = switchables;
            return switchPlate;
        }

        // Sam pulls a lever with Interact: the door opens to its final position; the next pull
        // (a two-sided lever) closes it again.
        [Fact]
        public void LeverOpensDoorAndClosesItOnTheNextPull()
        {
            World.Level();
            // The second vector is an offset from the start: (10, 1, 0) plus (0, 3, 0) gives the
            // open position (10, 4, 0) asserted below.
            SwitchableDoor door = World.Door(new Vector3(10f, 1f, 0f), new Vector3(0f, 3f, 0f));
            // The first Interact opens the door, so a lever at (1, 0, 0) is within Sam's reach
            // from where World.Level leaves him.
            SwitchLever lever = World.Lever(new Vector3(1f, 0f, 0f), door);
            // Without useBothSides the second pull does nothing, as the next test shows; with it,
            // the second pull switches the door back.
            lever.useBothSides = true;
            Engine.Run(3f);

            World.Tap("Interact");
            // Six seconds leaves room for the full travel before positions are compared exactly.
            Engine.Run(6f);
            Assert.True(door.IsOpen());
            Assert.Equal(new Vector3(10f, 4f, 0f), door.transform.position);

            World.Tap("Interact");
            Engine.Run(6f);
            // IsAtStart together with the exact position shows the door returned all the way, not
            // only partway.
            Assert.True(door.IsAtStart());
            Assert.Equal(new Vector3(10f, 1f, 0f), door.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        // A lever out of reach or a one-sided lever already pulled does nothing on Interact.
        [Fact]
        public void LeverOutOfReachOrAlreadyPulledDoesNothing()
        {
            World.Level();
            SwitchableDoor door = World.Door(new Vector3(10f, 1f, 0f), new Vector3(0f, 3f, 0f));
            // At (5, 0, 0) this lever is out of reach, so the first Interact must leave the door
            // closed.
            World.Lever(new Vector3(5f, 0f, 0f), door);
            Engine.Run(3f);
            World.Tap("Interact");
            Engine.Run(6f);
            Assert.True(door.IsAtStart());

            // From (4, 0, 0) the lever is one unit away, as in the first test, so the next
            // Interact reaches it.
            Samuel.samuelTran.position = new Vector3(4f, 0f, 0f);
            // A second passes before the tap so the move is in effect when Interact is read.
            Engine.Run(1f);
            World.Tap("Interact");
            Engine.Run(6f);
            // The lever is one-sided, so this second pull must leave the door open rather than
            // close it.
            World.Tap("Interact");
            Engine.Run(6f);
            Assert.True(door.IsOpen());
            Assert.Empty(Engine.exceptions);
        }

        // A plate holds a door open while something lies on it; a blue drawing under the closing
        // door stops it until the drawing is gone.
        [Fact]
        public void PlateHoldsDoorOpenAndBlueObjectBlocksItsClosing()
        {
            World.Level();
            SwitchableDoor door = World.Door(new Vector3(10f, 1f, 0f), new Vector3(0f, 3f, 0f));
            // Without canBeBlocked the blue cube below would not stop the closing door.
            door.canBeBlocked = true;
            Plate(new Vector3(5f, 0f, 5f), door);
            Engine.Run(3f);

            // The cube lands inside the plate's trigger box; keeping a reference lets the test
            // take it away later.
            GameObject box = World.Block("Cube", new Vector3(5f, 0.5f, 5f));
            Engine.Run(3f);
            Assert.True(door.IsOpen());
            Assert.Equal(new Vector3(10f, 4f, 0f), door.transform.position);

            // The blue cube is placed in the door's path before the plate is released, so it is
            // already there when the door starts to close from y 4 toward y 1.
            GameObject blue = World.Block("BlueCube", new Vector3(10f, 0.5f, 0f));
            // Removing the only object on the plate releases it, and the door begins closing.
            Object.Destroy(box);
            Engine.Run(3f);
            // The door stops about half a unit above its start of y 1 and stays there while the
            // cube remains.
            Assert.InRange(door.transform.position.y, 1.45f, 1.55f);

            Object.Destroy(blue);
            // With the cube gone the door finishes its close to the exact start position.
            Engine.Run(3f);
            Assert.Equal(new Vector3(10f, 1f, 0f), door.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        // SwitchableDoorCloseontrigger: the lever opens it, Sam walking through its trigger closes
        // it and resets the lever.
        [Fact]
        public void CloseontriggerDoorClosesBehindSamAndResetsItsLever()
        {
            World.Level();
            // This door is built by hand with a kinematic Rigidbody and a solid BoxCollider, like
            // the other doors but with the close-on-trigger component.
            GameObject go = new GameObject("Door");
            go.transform.position = new Vector3(10f, 1f, 0f);
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<BoxCollider>();
            SwitchableDoorCloseontrigger door = go.AddComponent<SwitchableDoorCloseontrigger>();
            door.finalPosition = new Vector3(0f, 3f, 0f);
            door.openDuration = 1f;
            door.closeDuration = 1f;
            // Added to the open position (10, 4, 0), this offset gives (0, 0, 5), the spot Sam is
            // moved to once the door is open.
            door.triggerCenter = new Vector3(-10f, -4f, 5f);
            door.triggerDimensions = new Vector3(2f, 2f, 2f);
            door.canBeBlocked = true;
            SwitchLever lever = World.Lever(new Vector3(1f, 0f, 0f), door);
            Engine.Run(3f);
            // Remembered so Sam can be put back within reach of the lever for each later pull.
            Vector3 atLever = Samuel.samuelTran.position;

            World.Tap("Interact");
            Engine.Run(6f);
            Assert.Equal(new Vector3(10f, 4f, 0f), door.transform.position);

            Samuel.samuelTran.position = new Vector3(0f, 0f, 5f);
            Engine.Run(3f);
            Assert.Equal(new Vector3(10f, 1f, 0f), door.transform.position);
            // The lever is one-sided, so unless walking through the trigger cleared isSwitched,
            // the later pulls could not open the door again.
            Assert.False(lever.isSwitched);

            // Blocked once while closing, it still closes behind Sam the next time.
            Samuel.samuelTran.position = atLever;
            Engine.Run(1f);
            World.Tap("Interact");
            Engine.Run(6f);
            // The blue cube goes under the open door just before Sam walks through, so the close
            // that Sam triggers is the one that gets blocked.
            GameObject blue = World.Block("BlueCube", new Vector3(10f, 0.5f, 0f));
            Samuel.samuelTran.position = new Vector3(0f, 0f, 5f);
            Engine.Run(3f);
            // As with the plate test, the door halts near y 1.5 while the cube is there.
            Assert.InRange(door.transform.position.y, 1.45f, 1.55f);
            Object.Destroy(blue);
            Engine.Run(3f);
            Assert.Equal(new Vector3(10f, 1f, 0f), door.transform.position);

            // A third cycle checks that the blocked close left nothing stuck: the lever opens the
            // door again and Sam closes it again.
            Samuel.samuelTran.position = atLever;
            Engine.Run(1f);
            World.Tap("Interact");
            Engine.Run(6f);
            Assert.Equal(new Vector3(10f, 4f, 0f), door.transform.position);
            Samuel.samuelTran.position = new Vector3(0f, 0f, 5f);
            Engine.Run(3f);
            Assert.Equal(new Vector3(10f, 1f, 0f), door.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        // An area trigger switches when Sam walks in; a door that closes by itself resets it, and
        // Sam walking in again opens the door again.
        [Fact]
        public void AreaTriggerIsArmedAgainWhenItsDoorClosesByItself()
        {
            World.Level();
            SwitchableDoor door = World.Door(new Vector3(10f, 1f, 0f), new Vector3(0f, 3f, 0f));
            // closeAfterOpened makes the door return to its start on its own, one second after
            // opening, with no switch involved.
            door.closeAfterOpened = true;
            door.closeAfterOpenedDelay = 1f;
            // The trigger at (0, 0, 5) is where Sam is placed below; his position at the start
            // keeps the door closed, as the first assert checks.
            World.AreaTrigger(new Vector3(0f, 0f, 5f), door);
            Engine.Run(3f);
            Assert.True(door.IsAtStart());

            Samuel.samuelTran.position = new Vector3(0f, 0f, 5f);
            // Two seconds are enough for the door to open but still within its one-second stay
            // plus travel, so it is caught at the open position.
            Engine.Run(2f);
            Assert.Equal(new Vector3(10f, 4f, 0f), door.transform.position);
            // Moving Sam out of the trigger makes his return below a fresh entry rather than a
            // continued stay.
            Samuel.samuelTran.position = Vector3.zero;
            Engine.Run(3f);
            Assert.Equal(new Vector3(10f, 1f, 0f), door.transform.position);

            // This second entry opens the door only if the self-close re-armed the trigger.
            Samuel.samuelTran.position = new Vector3(0f, 0f, 5f);
            Engine.Run(2f);
            Assert.Equal(new Vector3(10f, 4f, 0f), door.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        // A multiswitch opens its door only while all its plates are pressed.
        [Fact]
        public void MultiswitchFiresOnlyWhenAllItsSwitchesAreOn()
        {
            World.Level();
            SwitchableDoor door = World.Door(new Vector3(10f, 1f, 0f), new Vector3(0f, 3f, 0f));
            // The multiswitch sits between the plates and the door: it is itself the plates'
            // switchable and in turn drives the door.
            SwitchableMultiswitch multi = new GameObject("Multi").AddComponent<SwitchableMultiswitch>();
            multi.switchables = new Switchable[] { door };
            // Both plates point at the multiswitch, and the multiswitch lists both as its
            // switches, so it can check their states.
            multi.switches = new Switch[] { Plate(new Vector3(5f, 0f, 5f), multi), Plate(new Vector3(-5f, 0f, 5f), multi) };
            Engine.Run(3f);

            GameObject box = World.Block("Cube", new Vector3(5f, 0.5f, 5f));
            Engine.Run(3f);
            // One pressed plate out of two must leave the door closed.
            Assert.True(door.IsAtStart());

            // The second cube is not stored because it stays on its plate to the end.
            World.Block("Cube", new Vector3(-5f, 0.5f, 5f));
            Engine.Run(3f);
            Assert.Equal(new Vector3(10f, 4f, 0f), door.transform.position);

            // Taking one cube off turns the multiswitch off again, so the door closes while the
            // other plate is still pressed.
            Object.Destroy(box);
            Engine.Run(3f);
            Assert.Equal(new Vector3(10f, 1f, 0f), door.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// Builds a button with a trigger BoxCollider and a top transform, wired to the given
        /// switchables.
        /// </summary>
        private static SwitchButton Button(Vector3 position, params Switchable[] switchables)
        {
            GameObject button = new GameObject("Button");
            button.transform.position = position;
            button.AddComponent<BoxCollider>().isTrigger = true;
            SwitchButton switchButton = button.AddComponent<SwitchButton>();
            switchButton.buttonTran = World.Child(button, "ButtonTop").transform;
            switchButton.switchables = switchables;
            return switchButton;
        }

        // A ball rolled onto a button.
        private static void Roll(SwitchButton button)
        {
            // The sphere starts two units to the button's −x side moving at 2 units per second
            // along +x, so both buttons of a pair take the same time to be hit and only the gaps
            // between Roll calls differ.
            World.Block("Sphere", button.transform.position + new Vector3(-2f, 0f, 0f)).GetComponent<Rigidbody>().velocity = new Vector3(2f, 0f, 0f);
        }

        // A delay multiswitch fires only when its buttons are hit within its delay.
        [Fact]
        public void MultiswitchDelayFiresOnlyWithinItsDelay()
        {
            World.Level();
            SwitchableDoor late = World.Door(new Vector3(10f, 1f, 0f), new Vector3(0f, 3f, 0f));
            SwitchableMultiswitchDelay lateMulti = new GameObject("LateMulti").AddComponent<SwitchableMultiswitchDelay>();
            lateMulti.switchables = new Switchable[] { late };
            lateMulti.switches = new Switch[] { Button(new Vector3(5f, 0.5f, 10f), lateMulti), Button(new Vector3(5f, 0.5f, 20f), lateMulti) };
            SwitchableDoor soon = World.Door(new Vector3(-10f, 1f, 0f), new Vector3(0f, 3f, 0f));
            SwitchableMultiswitchDelay soonMulti = new GameObject("SoonMulti").AddComponent<SwitchableMultiswitchDelay>();
            soonMulti.switchables = new Switchable[] { soon };
            soonMulti.switches = new Switch[] { Button(new Vector3(-5f, 0.5f, 10f), soonMulti), Button(new Vector3(-5f, 0.5f, 20f), soonMulti) };
            Engine.Run(3f);

            // Both first buttons are hit at the same moment; the soon pair's second button follows
            // half a second later and the late pair's about three seconds later (0.5 + 2.5).
            Roll((SwitchButton)lateMulti.switches[0]);
            Roll((SwitchButton)soonMulti.switches[0]);
            Engine.Run(0.5f);
            Roll((SwitchButton)soonMulti.switches[1]);
            Engine.Run(2.5f);
            Roll((SwitchButton)lateMulti.switches[1]);
            Engine.Run(4f);

            // The test passes only if the multiswitch's delay, left at its default, admits the
            // half-second gap and rejects the three-second one.
            Assert.True(late.IsAtStart());
            Assert.True(soon.IsOpen());
            Assert.Empty(Engine.exceptions);
        }

        // A pattern multiswitch fires only when its levers are pulled in order; a wrong order
        // resets the levers so they can be pulled again.
        [Fact]
        public void MultiswitchPatternFiresOnlyInTheRightOrder()
        {
            World.Level();
            SwitchableDoor door = World.Door(new Vector3(10f, 1f, 0f), new Vector3(0f, 3f, 0f));
            SwitchableMultiswitchPattern pattern = new GameObject("Pattern").AddComponent<SwitchableMultiswitchPattern>();
            pattern.switchables = new Switchable[] { door };
            SwitchLever first = World.Lever(new Vector3(1f, 0f, 5f), pattern);
            SwitchLever second = World.Lever(new Vector3(1f, 0f, -5f), pattern);
            // The order in switches is the required order: first, then second.
            pattern.switches = new Switch[] { first, second };
            Engine.Run(3f);

            // Second is pulled out of order, which must reset it; first is then pulled twice, and
            // the door must stay closed after each pull of first; the last pull of second
            // completes the order and opens the door.
            foreach (SwitchLever lever in new[] { second, first, first, second })
            {
                // Vector3.left puts Sam one unit on the −x side of each lever, the same spacing
                // that made the lever reachable in the first test.
                Samuel.samuelTran.position = lever.transform.position + Vector3.left;
                Engine.Run(0.5f);
                World.Tap("Interact");
                Engine.Run(6f);
                if (lever == first)
                {
                    Assert.True(door.IsAtStart());
                }
            }
            Assert.True(door.IsOpen());
            Assert.Empty(Engine.exceptions);
        }

        // One lever pull switches every kind of switchable it holds: a gate swings open, a
        // platform starts moving, a portal is activated, a scale changes, a dissolved object
        // appears, an aqueduct turns and lets its water run, and a rail switch changes its track.
        [Fact]
        public void LeverSwitchesEachKindOfSwitchable()
        {
            World.Level();
            GameObject gate = new GameObject("Gate");
            SwitchableGate switchableGate = gate.AddComponent<SwitchableGate>();
            switchableGate.gateLeft = World.Child(gate, "Left").AddComponent<Rigidbody>();
            switchableGate.gateRight = World.Child(gate, "Right").AddComponent<Rigidbody>();
            switchableGate.gateLeft.isKinematic = true;
            switchableGate.gateRight.isKinematic = true;
            // The left wing turns −90 degrees about y; eulerAngles reads it back in the 0 to 360
            // range, hence the 270 asserted after the pull.
            switchableGate.finalEulerLeft = new Vector3(0f, -90f, 0f);
            switchableGate.finalEulerRight = new Vector3(0f, 90f, 0f);
            switchableGate.duration = 1f;

            SwitchablePlatform platform = new GameObject("Platform").AddComponent<SwitchablePlatform>();
            platform.transform.position = new Vector3(20f, 0f, 0f);
            // The platform's target is an offset of 10 along z; after the pull the test only
            // checks that z has grown, not that the two-second move ended.
            platform.finalPosition = new Vector3(0f, 0f, 10f);
            platform.duration = 2f;

            GameObject portalGo = new GameObject("Portal");
            Portal portal = portalGo.AddComponent<Portal>();
            // The portal starts inactive with its shader level at 0; the assert after setup shows
            // its renderer is hidden until the switch.
            portal.isActive = false;
            portal.portalMR = World.Child(portalGo, "PortalMesh").AddComponent<MeshRenderer>();
            portal.portalMR.material.SetFloat("_Level", 0f);
            SwitchablePortal switchablePortal = portalGo.AddComponent<SwitchablePortal>();

            SwitchableChangeScale scale = new GameObject("Scale").AddComponent<SwitchableChangeScale>();
            scale.finalScale = new Vector3(2f, 2f, 2f);
            scale.duration = 1f;

            GameObject dissolveGo = new GameObject("Dissolve");
            dissolveGo.AddComponent<MeshRenderer>().material.SetFloat("_Level", 0f);
            SwitchableDissolveObject dissolve = dissolveGo.AddComponent<SwitchableDissolveObject>();
            // Before the pull the object is inactive, as the assert after setup shows; the pull
            // must activate it.
            dissolve.finalLevel = 0f;

            GameObject aqueductGo = new GameObject("Aqueduct");
            aqueductGo.transform.position = new Vector3(-20f, 0f, 0f);
            SwitchableAqueduct aqueduct = aqueductGo.AddComponent<SwitchableAqueduct>();
            aqueduct.finalRotationEuler = new Vector3(0f, 90f, 0f);
            aqueduct.duration = 1f;
            aqueduct.waterTransform = World.Child(aqueductGo, "Water").transform;
            aqueduct.waterProjector = aqueduct.waterTransform.gameObject.AddComponent<WaterProjector>();
            // The blue plank below lies at the aqueduct's own position, inside this 4 by 4 by 4
            // force area, so once the water runs it is pushed and gains +z velocity.
            aqueduct.forceAreaDimensions = new Vector3(4f, 4f, 4f);
            GameObject plank = World.Block("BluePlank", new Vector3(-20f, 0.5f, 0f));

            Rail rail = new GameObject("Rail").AddComponent<Rail>();
            // Segment 0 starts pointing to segment 1; the switch sets it to newNext, 2, as
            // asserted at the end.
            rail.railSegments = new Rail.RailSegment[] { new Rail.RailSegment { next = 1 }, new Rail.RailSegment(), new Rail.RailSegment() };
            GameObject railSwitch = new GameObject("RailSwitch");
            SwitchableRailSegment segment = railSwitch.AddComponent<SwitchableRailSegment>();
            segment.rail = rail;
            segment.newNext = 2;
            segment.switchRenderer1 = World.Child(railSwitch, "Switch1").AddComponent<MeshRenderer>();
            segment.switchRenderer2 = World.Child(railSwitch, "Switch2").AddComponent<MeshRenderer>();

            // One lever holds all seven switchables, so a single pull switches them all.
            World.Lever(new Vector3(1f, 0f, 0f), switchableGate, platform, switchablePortal, scale, dissolve, aqueduct, segment);
            Engine.Run(3f);
            Assert.False(dissolveGo.activeSelf);
            Assert.False(portal.portalMR.enabled);

            World.Tap("Interact");
            // 4.5 seconds outlast the longest duration set above, the platform's 2.
            Engine.Run(4.5f);
            Assert.True(switchableGate.IsOpen());
            // Compared to one decimal place, since a rotation reached by interpolation may not
            // land exactly on 270.
            Assert.Equal(270f, switchableGate.gateLeft.transform.eulerAngles.y, 1);
            Assert.Equal(90f, switchableGate.gateRight.transform.eulerAngles.y, 1);
            Assert.True(platform.transform.position.z > 0f);
            Assert.True(portal.isActive);
            Assert.True(portal.portalMR.enabled);
            Assert.True(scale.transform.localScale.x > 1.9f);
            Assert.True(dissolveGo.activeSelf);
            Assert.Equal(90f, aqueductGo.transform.eulerAngles.y, 1);
            Assert.True(plank.GetComponent<Rigidbody>().velocity.z > 0f);
            Assert.Equal(2, rail.railSegments[0].next);
            Assert.Empty(Engine.exceptions);
        }

        // A ball rolled into a hole sinks and switches a door open; a drawn blower turns a windmill
        // that opens another door; Sam walking into a close-door trigger shuts both.
        [Fact]
        public void HoleAndWindmillOpenDoorsThatACloseDoorTriggerShuts()
        {
            World.Level();
            SwitchableDoor holeDoor = World.Door(new Vector3(10f, 1f, 0f), new Vector3(0f, 3f, 0f));
            GameObject hole = new GameObject("Hole");
            hole.transform.position = new Vector3(5f, 0f, 5f);
            // The hole is a trigger, so the rolling ball can enter it.
            hole.AddComponent<BoxCollider>().isTrigger = true;
            hole.AddComponent<SwitchHole>().switchables = new Switchable[] { holeDoor };

            SwitchableDoor windDoor = World.Door(new Vector3(-10f, 1f, 0f), new Vector3(0f, 3f, 0f));
            GameObject windmill = new GameObject("Windmill");
            windmill.transform.position = new Vector3(-5f, 0.5f, 5f);
            // The windmill has a solid collider, unlike the hole.
            windmill.AddComponent<BoxCollider>();
            windmill.AddComponent<SwitchWindmill>().switchables = new Switchable[] { windDoor };

            CloseDoorTrigger closer = new GameObject("CloseDoorTrigger").AddComponent<CloseDoorTrigger>();
            closer.transform.position = new Vector3(0f, 0f, -5f);
            closer.triggerDimensions = new Vector3(2f, 2f, 2f);
            // One close trigger holds both doors, so one entry must shut both.
            closer.switchableDoor = new SwitchableDoor[] { holeDoor, windDoor };
            Engine.Run(3f);

            // The ball starts two units −x of the hole at 2 units per second toward it.
            World.Block("Sphere", new Vector3(3f, 0.5f, 5f)).GetComponent<Rigidbody>().velocity = new Vector3(2f, 0f, 0f);
            GameObject blower = new GameObject("Blower");
            // The blower stands two units along +z from the windmill at (−5, 0.5, 5).
            blower.transform.position = new Vector3(-5f, 0.5f, 7f);
            blower.AddComponent<Blower>();
            Engine.Run(5f);
            Assert.Equal(new Vector3(10f, 4f, 0f), holeDoor.transform.position);
            Assert.Equal(new Vector3(-10f, 4f, 0f), windDoor.transform.position);

            // Sam is placed at the close trigger's position, inside its 2 by 2 by 2 box.
            Samuel.samuelTran.position = new Vector3(0f, 0f, -5f);
            Engine.Run(3f);
            Assert.Equal(new Vector3(10f, 1f, 0f), holeDoor.transform.position);
            Assert.Equal(new Vector3(-10f, 1f, 0f), windDoor.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        // A sliding gate opens part by part and closes on the next pull, but not while a blue
        // drawing stands in its block trigger.
        [Fact]
        public void SlidingGateDoesNotCloseWhileItsBlockTriggerIsBlocked()
        {
            World.Level();
            GameObject gate = new GameObject("SlidingGate");
            gate.transform.position = new Vector3(10f, 0f, 0f);
            gate.AddComponent<Rigidbody>().isKinematic = true;
            SwitchableSlidingGate sliding = gate.AddComponent<SwitchableSlidingGate>();
            sliding.part1 = World.Child(gate, "Part1").transform;
            // Part1 starts at x −1.75, part2 and part3 at x 2.5; after opening, part1 is at −4.25
            // and part3 at 0, each 2.5 further along −x.
            sliding.part1.localPosition = new Vector3(-1.75f, 0f, 0f);
            sliding.part2 = World.Child(gate, "Part2").transform;
            sliding.part2.localPosition = new Vector3(2.5f, 0f, 0f);
            sliding.part3 = World.Child(gate, "Part3").transform;
            sliding.part3.localPosition = new Vector3(2.5f, 0f, 0f);
            sliding.duration = 1f;
            GameObject block = new GameObject("BlockTrigger");
            // The block trigger stands three units along +z from the gate, where the blue cube is
            // placed later.
            block.transform.position = new Vector3(10f, 0.5f, 3f);
            block.AddComponent<BoxCollider>().isTrigger = true;
            sliding.blockTriggers = new BlockTrigger[] { block.AddComponent<BlockTrigger>() };
            // Two-sided, so the second pull asks the gate to close.
            World.Lever(new Vector3(1f, 0f, 0f), sliding).useBothSides = true;
            Engine.Run(3f);

            World.Tap("Interact");
            Engine.Run(6f);
            Assert.Equal(new Vector3(-4.25f, 0f, 0f), sliding.part1.localPosition);
            Assert.Equal(Vector3.zero, sliding.part3.localPosition);

            GameObject blue = World.Block("BlueCube", new Vector3(10f, 0.5f, 3f));
            // With the blue cube inside the block trigger, this pull must leave both parts at
            // their open positions.
            World.Tap("Interact");
            Engine.Run(6f);
            Assert.Equal(Vector3.zero, sliding.part3.localPosition);
            Assert.Equal(new Vector3(-4.25f, 0f, 0f), sliding.part1.localPosition);

            Object.Destroy(blue);
            // No further pull follows: once the cube is gone the gate closes by itself, so the
            // refused close is carried out later rather than dropped.
            Engine.Run(4f);
            Assert.Equal(new Vector3(-1.75f, 0f, 0f), sliding.part1.localPosition);
            Assert.Equal(new Vector3(2.5f, 0f, 0f), sliding.part3.localPosition);
            Assert.Empty(Engine.exceptions);
        }

        // A ball generator spawns a ball and lets go of it, then resets its lever; a crushing
        // cube comes down on Sam and kills him.
        [Fact]
        public void BallGeneratorResetsItsLeverAndCrushingCubeKillsSam()
        {
            World.Level();
            GameObject generatorGo = new GameObject("Generator");
            generatorGo.transform.position = new Vector3(10f, 0f, 0f);
            SwitchableBallgenerator generator = generatorGo.AddComponent<SwitchableBallgenerator>();
            // Spawn, middle and final positions step the ball up by one and then out by two along
            // z.
            generator.spawnPosition = new Vector3(0f, 1f, 0f);
            generator.middlePosition = new Vector3(0f, 2f, 0f);
            generator.finalPosition = new Vector3(0f, 2f, 2f);
            generator.lid = World.Child(generatorGo, "Lid").transform;
            generator.spawnObject = Engine.Prefab("Sphere");
            // The tag lets the spawned ball be found with FindWithTag after the pull.
            generator.spawnObject.tag = "BlueSphere";
            generator.spawnObject.AddComponent<SphereCollider>();
            generator.spawnObject.AddComponent<MeshRenderer>();
            generator.spawnObject.AddComponent<Rigidbody>();
            SwitchLever lever = World.Lever(new Vector3(1f, 0f, 0f), generator);
            Engine.Run(3f);

            World.Tap("Interact");
            Engine.Run(6f);
            GameObject ball = GameObject.FindWithTag("BlueSphere");
            Assert.NotNull(ball);
            // A non-kinematic Rigidbody shows the generator let go of the ball.
            Assert.False(ball.GetComponent<Rigidbody>().isKinematic);
            // The lever is one-sided, so the cleared isSwitched shows the generator reset it.
            Assert.False(lever.isSwitched);

            GameObject cube = new GameObject("CrushingCube");
            cube.transform.position = new Vector3(0f, 5f, 5f);
            cube.AddComponent<BoxCollider>();
            SwitchableCrushingCube crushing = cube.AddComponent<SwitchableCrushingCube>();
            // From y 5 the offset brings the cube down to y 0.5, at the height of the area
            // trigger's spot below it.
            crushing.finalPosition = new Vector3(0f, -4.5f, 0f);
            crushing.duration = 1f;
            // The area trigger at (0, 0, 5) lies under the cube's start, so Sam is under the cube
            // when he walks in.
            World.AreaTrigger(new Vector3(0f, 0f, 5f), crushing);
            // A second passes before Sam moves so the trigger is set up first.
            Engine.Run(1f);
            Samuel.samuelTran.position = new Vector3(0f, 0f, 5f);
            Engine.Run(2f);
            Assert.False(Samuel.isAlive);
        }
    }
}
