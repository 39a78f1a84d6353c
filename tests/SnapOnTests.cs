/*
 * Drives each snap-on object through the player's inputs in a freshly built level. Each test
 * builds the object, and any door, gate, rail or puzzle it feeds, from bare GameObjects, linking
 * them through references set in code. It runs the engine for a second, taps Interact to snap Sam
 * on, moves him with the Move axes, then taps Interact again to let go. Along the way it asserts
 * positions, progress values and who has control. The private builders make the winch, turnstile,
 * glowstone, wheel, drawn cube and bound arrays that several tests share. Every test ends by
 * checking that the engine recorded no exceptions.
 */
using Rewired;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class SnapOnTests : GameTest
    {
        // Sam snaps onto a crate with Interact, pushes it with the move input while he holds it,
        // and lets go with Interact again; then the move input moves him, not the crate.
        [Fact]
        public void SamSnapsOnACrateAndPushesItUntilHeLetsGo()
        {
            World.Level();
            // The crate starts just ahead of Sam along +z, where the Interact tap below picks it
            // up.
            GameObject crate = World.Body("Crate", new Vector3(0f, 0.5f, 1.2f)).gameObject;
            SnapOnCube cube = crate.AddComponent<SnapOnCube>();
            cube.extraColliders = new Collider[0];
            Engine.Run(1f);

            World.Tap("Interact");
            Engine.Run(0.5f);
            // While snapped on, the global AnyObjectSnapped check is true and Sam's own controller
            // reports that it cannot be controlled.
            Assert.True(cube.IsSnappedOn());
            Assert.True(SnapOnBase.AnyObjectSnapped());
            Assert.False(Samuel.samuelController.CanControl());

            World.HoldAxis("Move Vertical", 1f, 1f);
            Engine.Run(0.5f);
            // Half a second of full forward input must carry the crate from z 1.2 to beyond z 2.
            float pushedTo = crate.transform.position.z;
            Assert.True(pushedTo > 2f);

            World.Tap("Interact");
            Engine.Run(0.5f);
            // Letting go reverses all three checks made after snapping on.
            Assert.False(cube.IsSnappedOn());
            Assert.False(SnapOnBase.AnyObjectSnapped());
            Assert.True(Samuel.samuelController.CanControl());
            Assert.Empty(Engine.exceptions);
        }

        // A door (a bird cage's) opens along its offset as Sam pushes it and lets him go when done.
        [Fact]
        public void SnapOnDoorOpensWithTheMoveInputAndSnapsOffWhenDone()
        {
            World.Level();
            GameObject door = new GameObject("CageDoor");
            door.transform.position = new Vector3(0f, 0.5f, 1.5f);
            door.AddComponent<Rigidbody>().isKinematic = true;
            SnapOnDoor snapOnDoor = door.AddComponent<SnapOnDoor>();
            snapOnDoor.useHandTransform = World.Child(door, "Hand").transform;
            // finalPosOffset is (0, 2, 0) and the door starts at y 0.5, so a progress above 0.9
            // matches the later check that y is above 2.3 (0.5 + 0.9 × 2).
            snapOnDoor.targetPosition = new Vector3(0f, 0f, -1f);
            snapOnDoor.finalPosOffset = new Vector3(0f, 2f, 0f);
            snapOnDoor.snapOffWhenDone = true;
            Engine.Run(1f);

            // Backward input is held while Sam snaps on, and progress still reads 0 a second
            // later: pulling back does not move the door below its start.
            Player.SetAxis("Move Vertical", -1f);
            World.Tap("Interact");
            Engine.Run(1f);
            Assert.True(snapOnDoor.IsSnappedOn());
            Assert.Equal(0f, snapOnDoor.GetProgress());

            // Four seconds of forward input take progress past 0.9, and canSnapOn then reads
            // false.
            World.HoldAxis("Move Vertical", 1f, 4f);
            Assert.True(snapOnDoor.GetProgress() > 0.9f);
            Assert.False(snapOnDoor.canSnapOn);
            Assert.True(door.transform.position.y > 2.3f);

            // The test only checks that Sam is off the door after this tap, even though
            // snapOffWhenDone is set.
            World.Tap("Interact");
            Engine.Run(0.5f);
            Assert.False(snapOnDoor.IsSnappedOn());
            Assert.Empty(Engine.exceptions);
        }

        // Sam carries a glowstone along its move bounds (it stops at their end) to a lock, which
        // snaps it into place and reports itself locked.
        [Fact]
        public void GlowstoneIsPushedWithinItsBoundsToALock()
        {
            World.Level();
            // A single active bound, 1 unit wide in x and 6 deep in z, is what the stone is pushed
            // within.
            SnapOnGlowstone glowstone = Glowstone("Glowstone", new Vector3(0f, 0.5f, 1.2f), new[]
            {
                new SnapOnGlowstone.MoveBounds { boundsPosition = new Vector3(0f, 0f, 2.5f), boundsDimensions = new Vector3(1f, 2f, 6f), isActive = true }
            });
            GameObject stone = glowstone.gameObject;
            GlowstoneLock glowstoneLock = new GameObject("Lock").AddComponent<GlowstoneLock>();
            // The lock stands at z 6, with a trigger 1 × 2 × 1 in size.
            glowstoneLock.transform.position = new Vector3(0f, 0f, 6f);
            glowstoneLock.triggerDimensions = new Vector3(1f, 2f, 1f);
            Engine.Run(1f);

            World.Tap("Interact");
            Engine.Step();
            Assert.True(glowstone.IsSnappedOn());
            World.HoldAxis("Move Horizontal", 1f, 1f);
            // A second of sideways input leaves the stone's x at 0, to two decimals.
            Assert.Equal(0f, stone.transform.position.x, 2);
            World.HoldAxis("Move Vertical", 1f, 3f);
            World.Tap("Interact");
            Engine.Run(1.5f);

            Assert.False(glowstone.IsSnappedOn());
            Assert.True(glowstoneLock.IsLocked());
            // The lock places the stone at exactly its own x and z, at the stone's height of 0.5.
            // Assert.Equal here compares the vectors exactly.
            Assert.Equal(new Vector3(0f, 0.5f, 6f), stone.transform.position);
            // The bounds index is still 0, the only bound there is.
            Assert.Equal(0, glowstone.CurrentGlowstoneBoundsIndex());
            Assert.Empty(Engine.exceptions);
        }

        // Sam pushes a mine cart along its rails; at the junction it takes the track that the
        // rail switch (pulled by a lever) set, and it stops at the end of the rails.
        [Fact]
        public void CartFollowsItsRailsOntoTheTrackTheSwitchSet()
        {
            World.Level();
            Rail rail = new GameObject("Rail").AddComponent<Rail>();
            // Segment 0 runs from z 1 to z 5 and leads on to segment 1, the straight track.
            // Segment 2 branches from the same point to (5, 0, 10), but nothing reaches it until
            // the switch changes segment 0's next.
            rail.railSegments = new Rail.RailSegment[]
            {
                new Rail.RailSegment { start = new Vector3(0f, 0f, 1f), end = new Vector3(0f, 0f, 5f), previous = -1, next = 1 },
                new Rail.RailSegment { start = new Vector3(0f, 0f, 5f), end = new Vector3(0f, 0f, 10f), previous = 0, next = -1 },
                new Rail.RailSegment { start = new Vector3(0f, 0f, 5f), end = new Vector3(5f, 0f, 10f), previous = 0, next = -1 },
            };
            GameObject railSwitch = new GameObject("RailSwitch");
            SwitchableRailSegment segment = railSwitch.AddComponent<SwitchableRailSegment>();
            segment.rail = rail;
            segment.newNext = 2;
            segment.switchRenderer1 = World.Child(railSwitch, "Switch1").AddComponent<MeshRenderer>();
            segment.switchRenderer2 = World.Child(railSwitch, "Switch2").AddComponent<MeshRenderer>();
            // The lever is built at x -4 and wired to the switch. Sam is moved beside it, and the
            // Interact tap there changes segment 0's next from 1 to 2.
            World.Lever(new Vector3(-4f, 0f, 0f), segment);

            GameObject cartGo = new GameObject("Cart");
            cartGo.transform.position = new Vector3(0f, 0f, 1f);
            cartGo.AddComponent<Rigidbody>().isKinematic = true;
            SnapOnCart cart = cartGo.AddComponent<SnapOnCart>();
            cart.rail = rail;
            cart.cartSpeedParam = 2f;
            GameObject handle = World.Child(cartGo, "Handle");
            handle.transform.localPosition = new Vector3(0f, 0f, -1f);
            // The handle sits 1 unit behind the cart. At the end of the test Sam must be within
            // 0.5 of it, so he stays at the handle the whole way.
            cart.snappedOnTargetTransforms = new Transform[] { handle.transform };

            Samuel.samuelTran.position = new Vector3(-3f, 0f, 0f);
            Engine.Run(1f);
            World.Tap("Interact");
            Engine.Run(6f);
            Assert.Equal(2, rail.railSegments[0].next);

            // The cart is at z 1 and the handle is at local z -1, so the handle's world position
            // is the origin, which is where Sam is moved.
            Samuel.samuelTran.position = Vector3.zero;
            Engine.Run(0.5f);
            World.Tap("Interact");
            Engine.Step();
            Assert.True(cart.IsSnappedOn());
            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(1f);
            // After a second the cart is still on segment 0, with x exactly 0, so it has not
            // drifted sideways on the straight part.
            Assert.Equal(0, cart.CurrentRailSegmentIndex());
            Assert.Equal(0f, cartGo.transform.position.x);
            // Seven more seconds of forward input take the cart through the junction onto segment
            // 2. It stops at that segment's end, (5, 0, 10), and the input is then released.
            Engine.Run(7f);
            Player.SetAxis("Move Vertical", 0f);

            Assert.Equal(2, cart.CurrentRailSegmentIndex());
            Assert.True(Vector3.Distance(new Vector3(5f, 0f, 10f), cartGo.transform.position) < 0.1f);
            Assert.True(Vector3.Distance(handle.transform.position, Samuel.samuelTran.position) < 0.5f);
            World.Tap("Interact");
            Engine.Step();
            Assert.False(cart.IsSnappedOn());
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// Only a Free wheel gets a non-kinematic body, so only that wheel is moved by physics
        /// forces; in the other phases the body is kinematic.
        /// </summary>
        private static SnapOnWheel Wheel(Vector3 position, SnapOnWheel.WheelPhase phase)
        {
            GameObject wheel = new GameObject("Wheel");
            wheel.transform.position = position;
            wheel.AddComponent<Rigidbody>().isKinematic = phase != SnapOnWheel.WheelPhase.Free;
            wheel.AddComponent<SphereCollider>();
            SnapOnWheel snapOnWheel = wheel.AddComponent<SnapOnWheel>();
            snapOnWheel.wheelPhase = phase;
            return snapOnWheel;
        }

        // On a well, the wheel turns with the move input up to half a turn and back (the angle the
        // well puzzle reads); a free wheel is rolled along the move input.
        [Fact]
        public void WheelTurnsOnItsWellAndRollsWhenFree()
        {
            World.Level();
            SnapOnWheel well = Wheel(new Vector3(0f, 0f, 1.5f), SnapOnWheel.WheelPhase.OnWell);
            // The free wheel is 10 units to the side, out of reach until Sam is moved to x 10
            // further down.
            SnapOnWheel free = Wheel(new Vector3(10f, 0.5f, 1.5f), SnapOnWheel.WheelPhase.Free);
            Engine.Run(1f);

            World.Tap("Interact");
            Engine.Step();
            Assert.True(well.IsSnappedOn());
            Player.SetAxis("Move Vertical", 1f);
            // Forward input is still held after eight seconds, yet the well angle stops between
            // 180 and 181 degrees: half a turn and no further.
            Engine.Run(8f);
            Assert.InRange(well.WellAngle(), 180f, 181f);
            // Two seconds of backward input bring the angle back to between 110 and 130 degrees.
            World.HoldAxis("Move Vertical", -1f, 2f);
            Assert.InRange(well.WellAngle(), 110f, 130f);
            World.Tap("Interact");
            Engine.Step();
            Assert.False(well.IsSnappedOn());

            Samuel.samuelTran.position = new Vector3(10f, 0f, 0f);
            Engine.Run(0.5f);
            World.Tap("Interact");
            Engine.Step();
            Assert.True(free.IsSnappedOn());
            // On snapping on, the free wheel is turned to 90 degrees about z, checked to one
            // decimal.
            Assert.Equal(90f, free.transform.eulerAngles.z, 1);
            World.HoldAxis("Move Vertical", 1f, 2f);
            // Two seconds of forward input roll the wheel from z 1.5 to beyond z 2.
            Assert.True(free.transform.position.z > 2f);
            World.Tap("Interact");
            Engine.Step();
            Assert.False(free.IsSnappedOn());
            Assert.Empty(Engine.exceptions);
        }

        // A winch in front of Sam, a quarter turn from end to end: he stands at its handle.
        private static SnapOnWinch Winch()
        {
            GameObject winchGo = new GameObject("Winch");
            winchGo.transform.position = new Vector3(0f, 0.5f, 1.5f);
            winchGo.AddComponent<Rigidbody>().isKinematic = true;
            SnapOnWinch winch = winchGo.AddComponent<SnapOnWinch>();
            // A 90-degree travel is the whole range. WinchProgress reads 1 at its end, and the
            // doors and birds below follow that progress.
            winch.winchMaxAngle = 90f;
            GameObject handle = World.Child(winchGo, "Handle");
            handle.transform.localPosition = new Vector3(0f, 0f, -1f);
            winch.snappedOnTargetTransforms = new Transform[] { handle.transform };
            return winch;
        }

        // Turning the winch forward raises its gate up to the winch's end and no further;
        // turning it back lowers the gate by as much.
        [Fact]
        public void WinchRaisesAndLowersItsDoor()
        {
            World.Level();
            SnapOnWinch winch = Winch();
            GameObject gate = new GameObject("Gate");
            gate.transform.position = new Vector3(5f, 0f, 5f);
            gate.AddComponent<Rigidbody>().isKinematic = true;
            WinchDoor door = gate.AddComponent<WinchDoor>();
            door.winch = winch;
            // The gate starts at y 0 and its final offset is 3 up. Progress 1 therefore puts it at
            // y 3, and progress 0.5 at about 1.5, which matches the checks below.
            door.finalPosition = new Vector3(0f, 3f, 0f);
            Engine.Run(1f);

            World.Tap("Interact");
            Engine.Step();
            Assert.True(winch.IsSnappedOn());
            Player.SetAxis("Move Vertical", 1f);
            // Four seconds of held input reach progress 1, and holding longer does not go past it.
            Engine.Run(4f);
            Assert.InRange(winch.WinchProgress(), 0.99f, 1.01f);
            Assert.InRange(gate.transform.position.y, 2.95f, 3.05f);

            // A second and a half of backward input bring progress to about 0.5.
            World.HoldAxis("Move Vertical", -1f, 1.5f);
            Engine.Step();
            Assert.InRange(winch.WinchProgress(), 0.45f, 0.55f);
            Assert.InRange(gate.transform.position.y, 1.35f, 1.65f);
            World.Tap("Interact");
            Engine.Step();
            Assert.False(winch.IsSnappedOn());
            Assert.True(Samuel.samuelController.CanControl());
            Assert.Empty(Engine.exceptions);
        }

        // The desert winch lifts the caged bird to its middle position in the first half of the
        // winch's turn, then pulls it to its final position, winding up the cable.
        [Fact]
        public void DesertWinchPullsTheBirdInTwoStages()
        {
            World.Level();
            SnapOnWinch winch = Winch();
            GameObject birdGo = new GameObject("Bird");
            birdGo.transform.position = new Vector3(5f, 0f, 5f);
            DesertWinchBird bird = birdGo.AddComponent<DesertWinchBird>();
            bird.winch = winch;
            bird.middlePosition = new Vector3(0f, 2f, 0f);
            // Both positions are offsets from the bird's start at (5, 0, 5). The middle position
            // is therefore (5, 2, 5), and the final one is (5, 2, 1), since z 5 - 4 = 1.
            bird.finalPosition = new Vector3(0f, 2f, -4f);
            bird.cableTransform = World.Child(birdGo, "Cable").transform;
            // The cable starts 4 long in z and is wound down to between 0.5 and 0.7 once the bird
            // reaches the final position.
            bird.cableTransform.localScale = new Vector3(1f, 1f, 4f);
            Engine.Run(1f);

            World.Tap("Interact");
            // A second and a half of forward input, the first stage, lifts the bird 2 units,
            // straight up to the middle position.
            World.HoldAxis("Move Vertical", 1f, 1.5f);
            Engine.Step();
            Assert.True(Vector3.Distance(new Vector3(5f, 2f, 5f), birdGo.transform.position) < 0.1f);

            // Two more seconds pull the bird 4 units along -z to the final position.
            World.HoldAxis("Move Vertical", 1f, 2f);
            Engine.Step();
            Assert.True(Vector3.Distance(new Vector3(5f, 2f, 1f), birdGo.transform.position) < 0.1f);
            Assert.InRange(bird.cableTransform.localScale.z, 0.5f, 0.7f);
            Assert.Empty(Engine.exceptions);
        }

        // A turnstile in front of Sam (on its post, the parent whose height Sam must be at), with
        // a handle on each side; it turns back on its own once Sam lets go.
        private static SnapOnSpinner Spinner()
        {
            GameObject post = new GameObject("Turnstile");
            post.transform.position = new Vector3(0f, 0.25f, 1.5f);
            GameObject spinnerGo = World.Child(post, "Spinner");
            spinnerGo.AddComponent<Rigidbody>().isKinematic = true;
            SnapOnSpinner spinner = spinnerGo.AddComponent<SnapOnSpinner>();
            spinner.maxTurnAngle = 90f;
            spinner.returnBack = true;
            // The rotor is a sibling of the spinner under the post, not its child.
            spinner.spinnerRotor = World.Child(post, "Rotor").transform;
            GameObject front = World.Child(post, "Front");
            front.transform.localPosition = new Vector3(0f, 0f, -1f);
            GameObject back = World.Child(post, "Back");
            back.transform.localPosition = new Vector3(0f, 0f, 1f);
            // The back handle is turned half round so that it faces the post from the other side.
            // It is listed first among the targets.
            back.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            spinner.snappedOnTargetTransforms = new Transform[] { back.transform, front.transform };
            // The empty gear arrays leave the spinner no gears to turn.
            spinner.gearTransforms = new Transform[0];
            spinner.gearRotationDirections = new Vector3[0];
            return spinner;
        }

        // Walking the turnstile round raises the door; let go, it turns back and the door drops,
        // unless a blue object stands under the door, which holds it (and the turnstile) open.
        [Fact]
        public void SpinnerRaisesItsDoorWhichABlueObjectHoldsOpen()
        {
            World.Level();
            SnapOnSpinner spinner = Spinner();
            GameObject doorGo = new GameObject("Door");
            doorGo.transform.position = new Vector3(6f, 0.5f, 5f);
            doorGo.AddComponent<BoxCollider>();
            doorGo.AddComponent<Rigidbody>().isKinematic = true;
            SpinnerDoor door = doorGo.AddComponent<SpinnerDoor>();
            door.spinner = spinner;
            // The door starts at y 0.5, so its 3-unit offset puts it at 3.5 at full progress and
            // back at 0.5 when the turnstile returns to 0.
            door.finalPosition = new Vector3(0f, 3f, 0f);
            Engine.Run(1f);

            World.Tap("Interact");
            Engine.Step();
            Assert.True(spinner.IsSnappedOn());
            // The turnstile is driven by the horizontal axis, not the vertical one.
            Player.SetAxis("Move Horizontal", 1f);
            Engine.Run(5f);
            Assert.InRange(spinner.GetProgress(), 0.99f, 1.01f);
            Assert.InRange(doorGo.transform.position.y, 3.45f, 3.55f);
            Player.SetAxis("Move Horizontal", 0f);
            // After the input is released and Sam lets go, returnBack turns the turnstile back to
            // 0 within three seconds, and the door drops with it.
            World.Tap("Interact");
            Engine.Run(3f);
            Assert.False(spinner.IsSnappedOn());
            Assert.InRange(spinner.GetProgress(), -0.05f, 0.01f);
            Assert.InRange(doorGo.transform.position.y, 0.45f, 0.55f);

            World.Tap("Interact");
            World.HoldAxis("Move Horizontal", 1f, 5f);
            // The blue cube is placed where the door rests at the bottom, and it is placed while
            // the door is still up.
            World.Block("BlueCube", new Vector3(6f, 0.5f, 5f));
            World.Tap("Interact");
            Engine.Run(3f);
            float heldAt = doorGo.transform.position.y;
            // When let go, the door stops on the cube between y 1.3 and 1.6, and the turnstile's
            // progress stays above 0.25.
            Assert.InRange(heldAt, 1.3f, 1.6f);
            Assert.True(spinner.GetProgress() > 0.25f);
            Engine.Run(2f);
            // Two seconds later the door's height is exactly the same, so the cube holds it in
            // place.
            Assert.Equal(heldAt, doorGo.transform.position.y);
            Assert.Empty(Engine.exceptions);
        }

        // The sliding gate's three parts close one after another along the turnstile's turn; a blue
        // object in its block trigger stops the turnstile turning back, until it is taken away.
        [Fact]
        public void SpinnerSlidesTheGateWhichABlueObjectBlocks()
        {
            World.Level();
            SnapOnSpinner spinner = Spinner();
            GameObject gateGo = new GameObject("SlidingGate");
            gateGo.transform.position = new Vector3(6f, 0f, 5f);
            gateGo.AddComponent<Rigidbody>().isKinematic = true;
            SpinnerSlidingGate gate = gateGo.AddComponent<SpinnerSlidingGate>();
            gate.spinner = spinner;
            gate.part1 = World.Child(gateGo, "Part1").transform;
            gate.part2 = World.Child(gateGo, "Part2").transform;
            gate.part3 = World.Child(gateGo, "Part3").transform;
            GameObject trigger = World.Child(gateGo, "BlockTrigger");
            trigger.AddComponent<BoxCollider>().isTrigger = true;
            gate.blockTriggers = new BlockTrigger[] { trigger.AddComponent<BlockTrigger>() };
            Engine.Run(1f);

            World.Tap("Interact");
            Player.SetAxis("Move Horizontal", 1f);
            // After 2.25 seconds of turning, progress is about 0.5. At that point part1 is exactly
            // at x -1.75, part2 is somewhere between x 0.5 and 2, and part3 has not moved.
            Engine.Run(2.25f);
            Assert.InRange(spinner.GetProgress(), 0.45f, 0.55f);
            Assert.Equal(new Vector3(-1.75f, 0f, 0f), gate.part1.localPosition);
            Assert.True(gate.part2.localPosition.x > 0.5f && gate.part2.localPosition.x < 2f);
            Assert.Equal(Vector3.zero, gate.part3.localPosition);
            Engine.Run(3f);
            Player.SetAxis("Move Horizontal", 0f);
            // After the full turn, part1 is at about x -4.25 and part2 is back at its start.
            Assert.True(Vector3.Distance(new Vector3(-4.25f, 0f, 0f), gate.part1.localPosition) < 0.05f);
            Assert.Equal(Vector3.zero, gate.part2.localPosition);

            // The cube is placed at the gate, overlapping the block trigger that is centred there.
            GameObject cube = World.Block("BlueCube", new Vector3(6f, 0.5f, 5f));
            World.Tap("Interact");
            Engine.Run(3f);
            Assert.False(spinner.IsSnappedOn());
            // With the cube in the trigger, the turnstile stays at full progress after Sam lets
            // go, instead of turning back.
            Assert.InRange(spinner.GetProgress(), 0.99f, 1.01f);

            // Once the cube is moved far away, the turnstile returns to 0 within five seconds, and
            // part3 ends at x 2.5.
            cube.transform.position = new Vector3(20f, 0.5f, 20f);
            Engine.Run(5f);
            Assert.InRange(spinner.GetProgress(), -0.05f, 0.01f);
            Assert.Equal(new Vector3(2.5f, 0f, 0f), gate.part3.localPosition);
            Assert.Empty(Engine.exceptions);
        }

        private static GameObject DrawnCube(Vector3 position)
        {
            // A blue block tagged as a drawn Cube sketch. The crane test uses these as the weights
            // on its scale.
            GameObject cube = World.Block("BlueCube", position);
            cube.AddComponent<DrawnObject>().drawnObjectType = Sketch.SketchType.Cube;
            return cube;
        }

        // The crane turns only while the weights on its scale hold the rail piece up, carrying the
        // weights round; once they are taken off, the rail piece drops onto the new track, which
        // the crane puzzle then joins to the rails.
        [Fact]
        public void CraneTurnsWhileItsScaleIsWeighedDownAndDropsTheRailPiece()
        {
            World.Level();
            GameObject craneGo = new GameObject("Crane");
            craneGo.transform.position = new Vector3(0f, 0.5f, 1.5f);
            craneGo.AddComponent<Rigidbody>().isKinematic = true;
            SnapOnCrane crane = craneGo.AddComponent<SnapOnCrane>();
            crane.targetTransform = World.Child(craneGo, "Bar").transform;
            // The bar sits 1 unit behind the crane, on Sam's side; it is the target he pushes
            // from.
            crane.targetTransform.localPosition = new Vector3(0f, 0f, -1f);
            GameObject scale = World.Child(craneGo, "Scale");
            scale.transform.localPosition = new Vector3(0f, 1.5f, 3f);
            // The scale is raised and tilted 30 degrees about x. Its rail end is 3 units along the
            // scale from its pivot.
            scale.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
            crane.scaleTransform = scale.transform;
            crane.scaleWeightTransform = World.Child(scale, "WeightEnd").transform;
            crane.scaleRailTransform = World.Child(scale, "RailEnd").transform;
            crane.scaleRailTransform.localPosition = new Vector3(0f, 0f, 3f);
            GameObject plate = new GameObject("WeightPlate");
            plate.AddComponent<BoxCollider>();
            crane.weightTransform = plate.transform;
            crane.railTransform = new GameObject("RailPiece").transform;
            crane.platformPosition = new Vector3(0f, 0.5f, 0f);
            crane.platformDimensions = new Vector3(2f, 1f, 2f);
            crane.checkRailTransforms = new Transform[] { World.Child(craneGo, "RailCheck").transform };
            // The crane stands at (0, 0.5, 1.5), so this rail check point is at world (0, 5.5,
            // 9.5).
            crane.checkRailTransforms[0].localPosition = new Vector3(0f, 5f, 8f);

            Rail rail = new GameObject("Rail").AddComponent<Rail>();
            // The two segments start unlinked, with every previous and next set to -1, so any link
            // that appears later comes from the puzzle.
            rail.railSegments = new Rail.RailSegment[]
            {
                new Rail.RailSegment { start = new Vector3(20f, 0f, 0f), end = new Vector3(20f, 0f, 5f), previous = -1, next = -1 },
                new Rail.RailSegment { start = new Vector3(20f, 0f, 5f), end = new Vector3(20f, 0f, 10f), previous = -1, next = -1 },
            };
            CranePuzzle puzzle = new GameObject("CranePuzzle").AddComponent<CranePuzzle>();
            puzzle.rail = rail;
            puzzle.railSegmentIndex = 0;
            // The puzzle's job is to set segment 0's next to 1, and the last checks show it also
            // setting segment 1's previous to 0.
            puzzle.newNext = 1;
            puzzle.crane = crane;
            puzzle.carts = new SnapOnCart[0];

            GameObject first = DrawnCube(new Vector3(0f, 3f, 4f));
            Engine.Run(1f);
            World.Tap("Interact");
            Engine.Step();
            Assert.True(crane.IsSnappedOn());
            Player.SetAxis("Move Vertical", 1f);
            // With one cube on the scale, a second of forward input neither raises the crane nor
            // turns it: the angle stays at 0.
            Engine.Run(1f);
            Assert.False(crane.IsUp());
            Assert.Equal(0f, crane.GetAngle());

            GameObject second = DrawnCube(new Vector3(0f, 3f, 5f));
            // The second cube raises the crane, and five seconds of input turn it to about 90
            // degrees.
            Engine.Run(5f);
            Player.SetAxis("Move Vertical", 0f);
            Assert.True(crane.IsUp());
            Assert.InRange(crane.GetAngle(), 89f, 91f);
            // The first cube started 2.5 units ahead of the crane along z. After the quarter turn
            // it is 2.5 units along +x at the same height, at (2.5, 3, 1.5).
            Assert.True(Vector3.Distance(new Vector3(2.5f, 3f, 1.5f), first.transform.position) < 0.1f);
            // While the weights are still on, the rail is not yet linked.
            Assert.Equal(-1, rail.railSegments[0].next);
            World.Tap("Interact");
            Engine.Step();
            Assert.False(crane.IsSnappedOn());

            // Moving both cubes away drops the crane, and within half a second the puzzle links
            // segment 0 forward to segment 1 and segment 1 back to segment 0.
            first.transform.position = new Vector3(30f, 0.5f, 30f);
            second.transform.position = new Vector3(32f, 0.5f, 30f);
            Engine.Run(0.5f);
            Assert.False(crane.IsUp());
            Assert.Equal(1, rail.railSegments[0].next);
            Assert.Equal(0, rail.railSegments[1].previous);
            Assert.Empty(Engine.exceptions);
        }

        // Sam rolls a ball ahead of him in the direction of the move input, staying behind it.
        [Fact]
        public void SphereIsRolledAlongTheMoveInput()
        {
            World.Level();
            GameObject ball = new GameObject("Ball");
            ball.transform.position = new Vector3(0f, 0.5f, 1.2f);
            ball.AddComponent<SphereCollider>();
            Rigidbody body = ball.AddComponent<Rigidbody>();
            body.mass = 20f;
            // The ball is heavy and damped, so it moves only when pushed.
            body.drag = 2f;
            SnapOnSphere sphere = ball.AddComponent<SnapOnSphere>();
            Engine.Run(1f);

            World.Tap("Interact");
            Engine.Step();
            Assert.True(sphere.IsSnappedOn());
            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(2f);
            // Two seconds of forward input roll the ball from z 1.2 to beyond z 3.
            Assert.True(ball.transform.position.z > 3f);
            Player.SetAxis("Move Vertical", 0f);
            World.HoldAxis("Move Horizontal", 1f, 2f);
            Assert.True(ball.transform.position.x > 1f);
            // After the sideways push, Sam is more than half a unit to the ball's -x side, so he
            // is behind it in the push direction.
            Assert.True(Samuel.samuelTran.position.x < ball.transform.position.x - 0.5f);

            World.Tap("Interact");
            Engine.Step();
            Assert.False(sphere.IsSnappedOn());
            Assert.True(Samuel.samuelController.CanControl());
            Assert.Empty(Engine.exceptions);
        }

        // Sam climbs a ladder with the move input (Interact can't let go in the first second), and
        // at the top he steps off onto the ledge by himself.
        [Fact]
        public void LadderIsClimbedToTheTopWhereSamStepsOff()
        {
            World.Level();
            // A ledge at height 3 for Sam to step onto at the top of the ladder.
            World.Floor(new Vector3(0f, 3f, 3f), new Vector3(4f, 1f, 3f));
            GameObject ladderGo = new GameObject("Ladder");
            ladderGo.transform.position = new Vector3(0f, 0f, 1f);
            ladderGo.AddComponent<Rigidbody>().isKinematic = true;
            SnapOnLadder ladder = ladderGo.AddComponent<SnapOnLadder>();
            ladder.triggerPosition = new Vector3(0f, 0.5f, -1f);
            ladder.triggerDimensions = new Vector3(1f, 2f, 1f);
            ladder.bottomPosition = new Vector3(0f, 0f, -0.5f);
            ladder.topPosition = new Vector3(0f, 3f, -0.5f);
            // All positions are relative to the ladder at (0, 0, 1). The end position is therefore
            // world (0, 3, 2), where Sam is expected to stand at the end, within 0.2.
            ladder.endPosition = new Vector3(0f, 3f, 1f);
            ladder.useHandTransform = World.Child(ladderGo, "Hand").transform;
            Engine.Run(1f);

            World.Tap("Interact");
            Engine.Step();
            Assert.True(ladder.IsSnappedOn());
            // While Sam is on the ladder, his body is kinematic; it is made non-kinematic again
            // when he steps off.
            Assert.True(Samuel.samuelRigid.isKinematic);
            World.Tap("Interact");
            Engine.Step();
            Assert.True(ladder.IsSnappedOn());

            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(3f);
            // Partway up after three seconds, Sam's height is between 0.8 and 2.2.
            Assert.InRange(Samuel.samuelTran.position.y, 0.8f, 2.2f);
            // Five more seconds take Sam to the top. He steps off without an Interact tap, and the
            // input is released only afterwards.
            Engine.Run(5f);
            Player.SetAxis("Move Vertical", 0f);
            Engine.Run(1f);

            Assert.False(ladder.IsSnappedOn());
            Assert.False(Samuel.samuelRigid.isKinematic);
            Assert.True(Samuel.samuelController.CanControl());
            Assert.True(Vector3.Distance(new Vector3(0f, 3f, 2f), Samuel.samuelTran.position) < 0.2f);
            Assert.Empty(Engine.exceptions);
        }

        // A glowstone (or a platform pushed like one) on a kinematic body, pushed within its move bounds.
        private static SnapOnGlowstone Glowstone(string name, Vector3 position, SnapOnGlowstone.MoveBounds[] moveBounds)
        {
            GameObject stone = new GameObject(name);
            stone.transform.position = position;
            // The box collider and the kinematic body are what the stone is pushed and moved by,
            // rather than by physics forces.
            stone.AddComponent<BoxCollider>();
            stone.AddComponent<Rigidbody>().isKinematic = true;
            SnapOnGlowstone glowstone = stone.AddComponent<SnapOnGlowstone>();
            glowstone.moveBounds = moveBounds;
            return glowstone;
        }

        /// <summary>
        /// Only the dimensions are set; each bound keeps its default position and isActive value,
        /// for the caller to switch on by index.
        /// </summary>
        private static SnapOnGlowstone.MoveBounds[] Bounds(int count, Vector3 dimensions)
        {
            SnapOnGlowstone.MoveBounds[] bounds = new SnapOnGlowstone.MoveBounds[count];
            for (int i = 0; i < count; i++)
            {
                bounds[i].boundsDimensions = dimensions;
            }
            return bounds;
        }

        // The underground turntable carries the glowstones on it; when Sam lets go, the bridge
        // puzzle opens the glowstone tracks that the turn lines up (none between two stops), and
        // sets the turntable exactly onto the stop.
        [Fact]
        public void UndergroundSpinnerTurnsTheGlowstoneTableAndOpensItsTracksOnLettingGo()
        {
            World.Level();
            GameObject post = new GameObject("UndergroundSpinner");
            post.transform.position = new Vector3(0f, 0.25f, 1.5f);
            GameObject spinnerGo = World.Child(post, "Spinner");
            spinnerGo.AddComponent<Rigidbody>().isKinematic = true;
            SnapOnUndergroundSpinner spinner = spinnerGo.AddComponent<SnapOnUndergroundSpinner>();
            spinner.spinnerRotor = World.Child(post, "Rotor").transform;
            GameObject handle = World.Child(post, "Handle");
            handle.transform.localPosition = new Vector3(0f, 0f, -1f);
            spinner.snappedOnTargetTransforms = new Transform[] { handle.transform };
            GameObject table = new GameObject("Turntable");
            table.transform.position = new Vector3(20f, 0f, 20f);
            // The spinner turns this separate turntable at (20, 0, 20), far from the handle Sam
            // holds.
            spinner.spinnerTransform = table.transform;

            // The stone starts 1 unit along +x from the turntable's centre. It has four bounds,
            // and only index 2 is active to begin with.
            SnapOnGlowstone glowstone = Glowstone("Glowstone", new Vector3(21f, 0.5f, 20f), Bounds(4, new Vector3(2f, 2f, 2f)));
            glowstone.moveBounds[2].isActive = true;
            GameObject stone = glowstone.gameObject;
            spinner.glowstoneTransforms = new Transform[] { stone.transform };

            GameObject bridge = new GameObject("Bridge");
            bridge.AddComponent<Rigidbody>().isKinematic = true;
            SwitchableBridgePuzzle puzzle = new GameObject("BridgePuzzle").AddComponent<SwitchableBridgePuzzle>();
            puzzle.switchableBridgeTransform = bridge.transform;
            puzzle.spinner = spinner;
            puzzle.glowstoneBounds = new SnapOnGlowstone[] { glowstone };
            // The puzzle gets the stone and one index for each of its four bounds, and the spinner
            // gets the puzzle through pz.
            puzzle.glowstoneBoundsIndex = new int[] { 0, 1, 2, 3 };
            spinner.pz = puzzle;
            Engine.Run(1f);

            World.Tap("Interact");
            World.HoldAxis("Move Horizontal", 1f, 2.25f);
            World.Tap("Interact");
            Engine.Step();
            Assert.False(spinner.IsSnappedOn());
            // Half the turn stops between two stops, at 40 to 50 degrees, and letting go there
            // leaves every bound inactive.
            Assert.InRange(spinner.GetAngle(), 40f, 50f);
            Assert.DoesNotContain(glowstone.moveBounds, b => b.isActive);

            World.Tap("Interact");
            World.HoldAxis("Move Horizontal", 1f, 2.25f);
            World.Tap("Interact");
            Engine.Step();
            // A second equal turn reaches the stop. Letting go sets the angle to exactly 90
            // degrees and activates bounds 0 and 1 only.
            Assert.Equal(90f, spinner.GetAngle());
            Assert.Equal(new[] { true, true, false, false }, System.Array.ConvertAll(glowstone.moveBounds, b => b.isActive));
            Assert.Same(table.transform, stone.transform.parent);
            // The stone is now a child of the turntable, and its 1-unit offset along +x has been
            // carried round to +z, giving (20, 0.5, 21).
            Assert.True(Vector3.Distance(new Vector3(20f, 0.5f, 21f), stone.transform.position) < 0.01f);
            Assert.Empty(Engine.exceptions);
        }

        // A mushroom platform in midair is pushed like a glowstone; once Sam lets go it settles
        // onto the middle of the grid cell it is in.
        [Fact]
        public void MidairMushroomSettlesOntoTheGridWhenLetGo()
        {
            World.Level();
            // The platform starts at x 0.5 inside one large active bound, 10 × 2 × 10, so the
            // bound does not stop the short push.
            SnapOnGlowstone glowstone = Glowstone("MushroomPlatform", new Vector3(0.5f, 0.5f, 1.5f), Bounds(1, new Vector3(10f, 2f, 10f)));
            glowstone.moveBounds[0].isActive = true;
            GameObject platform = glowstone.gameObject;
            platform.AddComponent<StaticMidairMushroom>().snapOnPlatform = glowstone;
            Engine.Run(1f);

            World.Tap("Interact");
            World.HoldAxis("Move Horizontal", 1f, 0.3f);
            Engine.Run(1f);
            Assert.True(glowstone.IsSnappedOn());
            float pushedTo = platform.transform.position.x;
            // A 0.3-second sideways push carries the platform to between x 1 and 1.4.
            Assert.InRange(pushedTo, 1f, 1.4f);

            World.Tap("Interact");
            Engine.Run(2f);
            Assert.False(glowstone.IsSnappedOn());
            // Letting go moves x from the pushed value to exactly 1.5, while y and z stay at 0.5
            // and 1.5.
            Assert.Equal(new Vector3(1.5f, 0.5f, 1.5f), platform.transform.position);
            Assert.Empty(Engine.exceptions);
        }
    }
}
