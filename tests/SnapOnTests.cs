using Rewired;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class SnapOnTests : GameTest
    {
        private static void Tap(string action)
        {
            Player.Press(action);
            Engine.Step();
            Player.Release(action);
        }

        // Sam snaps onto a crate with Interact, pushes it with the move input while he holds it,
        // and lets go with Interact again; then the move input moves him, not the crate.
        [Fact]
        public void SamSnapsOnACrateAndPushesItUntilHeLetsGo()
        {
            World.Level();
            GameObject crate = new GameObject("Crate");
            crate.transform.position = new Vector3(0f, 0.5f, 1.2f);
            crate.AddComponent<BoxCollider>();
            crate.AddComponent<Rigidbody>();
            SnapOnCube cube = crate.AddComponent<SnapOnCube>();
            cube.extraColliders = new Collider[0];
            Engine.Run(1f);

            Tap("Interact");
            Engine.Run(0.5f);
            Assert.True(cube.IsSnappedOn());
            Assert.True(SnapOnBase.AnyObjectSnapped());
            Assert.False(Samuel.samuelController.CanControl());

            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(1f);
            Player.SetAxis("Move Vertical", 0f);
            Engine.Run(0.5f);
            float pushedTo = crate.transform.position.z;
            Assert.True(pushedTo > 2f);

            Tap("Interact");
            Engine.Run(0.5f);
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
            snapOnDoor.targetPosition = new Vector3(0f, 0f, -1f);
            snapOnDoor.finalPosOffset = new Vector3(0f, 2f, 0f);
            snapOnDoor.snapOffWhenDone = true;
            Engine.Run(1f);

            Player.SetAxis("Move Vertical", -1f);
            Tap("Interact");
            Engine.Run(1f);
            Assert.True(snapOnDoor.IsSnappedOn());
            Assert.Equal(0f, snapOnDoor.GetProgress());

            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(4f);
            Player.SetAxis("Move Vertical", 0f);
            Assert.True(snapOnDoor.GetProgress() > 0.9f);
            Assert.False(snapOnDoor.canSnapOn);
            Assert.True(door.transform.position.y > 2.3f);

            Tap("Interact");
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
            GameObject stone = new GameObject("Glowstone");
            stone.transform.position = new Vector3(0f, 0.5f, 1.2f);
            stone.AddComponent<BoxCollider>();
            stone.AddComponent<Rigidbody>().isKinematic = true;
            SnapOnGlowstone glowstone = stone.AddComponent<SnapOnGlowstone>();
            glowstone.moveBounds = new SnapOnGlowstone.MoveBounds[]
            {
                new SnapOnGlowstone.MoveBounds { boundsPosition = new Vector3(0f, 0f, 2.5f), boundsDimensions = new Vector3(1f, 2f, 6f), isActive = true }
            };
            GlowstoneLock glowstoneLock = new GameObject("Lock").AddComponent<GlowstoneLock>();
            glowstoneLock.transform.position = new Vector3(0f, 0f, 6f);
            glowstoneLock.triggerDimensions = new Vector3(1f, 2f, 1f);
            Engine.Run(1f);

            Tap("Interact");
            Engine.Step();
            Assert.True(glowstone.IsSnappedOn());
            Player.SetAxis("Move Horizontal", 1f);
            Engine.Run(1f);
            Player.SetAxis("Move Horizontal", 0f);
            Assert.Equal(0f, stone.transform.position.x, 2);
            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(3f);
            Player.SetAxis("Move Vertical", 0f);
            Tap("Interact");
            Engine.Run(1.5f);

            Assert.False(glowstone.IsSnappedOn());
            Assert.True(glowstoneLock.IsLocked());
            Assert.Equal(new Vector3(0f, 0.5f, 6f), stone.transform.position);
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
            World.Lever(new Vector3(-4f, 0f, 0f), segment);

            GameObject cartGo = new GameObject("Cart");
            cartGo.transform.position = new Vector3(0f, 0f, 1f);
            cartGo.AddComponent<Rigidbody>().isKinematic = true;
            SnapOnCart cart = cartGo.AddComponent<SnapOnCart>();
            cart.rail = rail;
            cart.cartSpeedParam = 2f;
            GameObject handle = World.Child(cartGo, "Handle");
            handle.transform.localPosition = new Vector3(0f, 0f, -1f);
            cart.snappedOnTargetTransforms = new Transform[] { handle.transform };

            Samuel.samuelTran.position = new Vector3(-3f, 0f, 0f);
            Engine.Run(1f);
            Tap("Interact");
            Engine.Run(6f);
            Assert.Equal(2, rail.railSegments[0].next);

            Samuel.samuelTran.position = Vector3.zero;
            Engine.Run(0.5f);
            Tap("Interact");
            Engine.Step();
            Assert.True(cart.IsSnappedOn());
            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(1f);
            Assert.Equal(0, cart.CurrentRailSegmentIndex());
            Assert.Equal(0f, cartGo.transform.position.x);
            Engine.Run(7f);
            Player.SetAxis("Move Vertical", 0f);

            Assert.Equal(2, cart.CurrentRailSegmentIndex());
            Assert.True(Vector3.Distance(new Vector3(5f, 0f, 10f), cartGo.transform.position) < 0.1f);
            Assert.True(Vector3.Distance(handle.transform.position, Samuel.samuelTran.position) < 0.5f);
            Tap("Interact");
            Engine.Step();
            Assert.False(cart.IsSnappedOn());
            Assert.Empty(Engine.exceptions);
        }

        private static SnapOnWheel Wheel(Vector3 position, SnapOnWheel.WheelPhase phase)
        {
            GameObject wheel = new GameObject("Wheel");
            wheel.transform.position = position;
            wheel.AddComponent<Rigidbody>().isKinematic = phase != SnapOnWheel.WheelPhase.Free;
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
            SnapOnWheel free = Wheel(new Vector3(10f, 0.5f, 1.5f), SnapOnWheel.WheelPhase.Free);
            Engine.Run(1f);

            Tap("Interact");
            Engine.Step();
            Assert.True(well.IsSnappedOn());
            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(8f);
            Assert.InRange(well.WellAngle(), 180f, 181f);
            Player.SetAxis("Move Vertical", -1f);
            Engine.Run(2f);
            Player.SetAxis("Move Vertical", 0f);
            Assert.InRange(well.WellAngle(), 110f, 130f);
            Tap("Interact");
            Engine.Step();
            Assert.False(well.IsSnappedOn());

            Samuel.samuelTran.position = new Vector3(10f, 0f, 0f);
            Engine.Run(0.5f);
            Tap("Interact");
            Engine.Step();
            Assert.True(free.IsSnappedOn());
            Assert.Equal(90f, free.transform.eulerAngles.z, 1);
            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(2f);
            Player.SetAxis("Move Vertical", 0f);
            Assert.True(free.transform.position.z > 2f);
            Tap("Interact");
            Engine.Step();
            Assert.False(free.IsSnappedOn());
            Assert.Empty(Engine.exceptions);
        }
    }
}
