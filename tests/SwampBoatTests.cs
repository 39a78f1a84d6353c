using Rewired;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class SwampBoatTests : GameTest
    {
        // Interact by the rowboat boards it; pushing forward rows it (paddles and rowing sound)
        // with Sam in his spot; Sam cannot walk or draw while in it.
        [Fact]
        public void InteractBoardsTheRowboatAndTheMoveInputRowsIt()
        {
            Samuel sam = World.Swamp();
            SwampBoatRowboat boat = World.Boat<SwampBoatRowboat>(new Vector3(0f, 0.5f, 2f));
            Engine.Run(1f);
            // Sam is in reach, but not in the boat before Interact.
            Assert.False(boat.IsIn());

            World.Tap("Interact");
            // Boarding happens on the tap itself; the three seconds below let Sam reach his spot
            // and the boat come free.
            Assert.True(boat.IsIn());
            Assert.Same(boat, SwampBoatBase.currentSwampBoat);
            Assert.False(Samuel.samuelController.CanControl());
            Assert.False(Samuel.samuelController.CanDraw());
            Engine.Run(3f);
            Assert.True(sam.GetComponent<Animator>().GetBool("SwampBoat"));
            Assert.Equal(boat.playerSpotTran.position, sam.transform.position);
            Assert.False(boat.GetComponent<Rigidbody>().isKinematic);

            World.HoldAxis("Move Vertical", 1f, 2f);
            // The boat faces -z, so forward rows it from z 2 to below 0, with no drift in x.
            Assert.True(boat.transform.position.z < 0f);
            Assert.Equal(0f, boat.transform.position.x, 3);
            Assert.Equal(boat.playerSpotTran.position, sam.transform.position);
            // A paddle turned away from its rest rotation shows the rowing motion ran.
            Assert.NotEqual(Quaternion.identity, boat.paddleL.localRotation);
            Assert.Contains(FMODUnity.RuntimeManager.oneShots, s => s.path.EndsWith("Boat rowing"));
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// The first tracked event instance whose path ends with the name.
        /// </summary>
        private static FMOD.Studio.EventInstance Sound(string name)
        {
            return FMODUnity.RuntimeManager.instances.Find(i => i.path.EndsWith(name));
        }

        // The motorboat's engine runs only with Sam in it; forward drives it, sideways turns it
        // about the vertical only; its cage colliders stay off while no cage is hooked.
        [Fact]
        public void MoveInputDrivesAndTurnsTheMotorboat()
        {
            World.Swamp();
            SwampBoatMotorboat boat = World.Boat<SwampBoatMotorboat>(new Vector3(0f, 0.5f, 2f));
            Engine.Run(1f);
            // The engine event exists from the start but stays paused until Sam boards.
            Assert.True(Sound("Motorboat engine").paused);

            World.Tap("Interact");
            Engine.Run(3f);
            Assert.False(Sound("Motorboat engine").paused);
            World.HoldAxis("Move Vertical", 1f, 1f);
            // One second forward takes it from z 2 past z 1.
            Assert.True(boat.transform.position.z < 1f);
            // Driving straight does not turn it.
            Assert.Equal(Quaternion.identity, boat.transform.rotation);

            World.HoldAxis("Move Horizontal", 1f, 1f);
            // One second of full sideways input turns it about 60 degrees, about y only.
            Assert.InRange(boat.transform.eulerAngles.y, 55f, 65f);
            Assert.Equal(0f, boat.transform.eulerAngles.x);
            Assert.Equal(0f, boat.transform.eulerAngles.z);
            Assert.False(boat.transform.Find("CageColliders").gameObject.activeSelf);
            Assert.Empty(Engine.exceptions);
        }

        // The sailboat at its first stop (blown forward, +z, from there) with its next stop ten
        // units on (blown to the right, +x, from there). A blow does nothing with Sam not in it or
        // from another side than the stop needs; from the needed side it sails to the next stop,
        // and Sam cannot get off at an exit while it sails.
        [Fact]
        public void BlowerPushesTheSailboatToItsNextStopOnlyFromTheNeededSide()
        {
            World.Swamp();
            SwampBoatSailboat boat = World.Boat<SwampBoatSailboat>(new Vector3(0f, 0.5f, 2f));
            // neededRotation pairs with the blower's rotation argument: the first stop wants 2, as
            // set by the blower behind it at z -1.
            boat.sailboatStops = new[]
            {
                new SwampBoatSailboat.SailboatStop { worldPosition = new Vector3(0f, 0.5f, 2f), neededRotation = 2 },
                new SwampBoatSailboat.SailboatStop { worldPosition = new Vector3(0f, 0.5f, 12f), neededRotation = 3 },
            };
            // An exit two units ahead that the sail passes through, to show Sam cannot leave there
            // while sailing.
            Exit(new Vector3(0f, 0.5f, 4f));
            World.Blower(new Vector3(0f, 0.5f, -1f), 2);
            Engine.Run(2f);
            // Blown before Sam boards, the boat stays put.
            Assert.Equal(new Vector3(0f, 0.5f, 2f), boat.transform.position);

            World.Tap("Interact");
            Engine.Run(3f);
            // Unlike in the rowboat, Sam can still draw in the sailboat.
            Assert.True(Samuel.samuelController.CanDraw());
            // Rotation 3 from the left side is the wrong side for the first stop.
            World.Blower(new Vector3(-3f, 0.5f, 2f), 3);
            Engine.Run(2f);
            Assert.Equal(new Vector3(0f, 0.5f, 2f), boat.transform.position);

            World.Blower(new Vector3(0f, 0.5f, -1f), 2);
            Engine.Run(2f);
            Assert.True(boat.transform.position.z > 2f);
            // Interact mid-sail, inside the exit's box around z 4, does not get Sam off.
            World.Tap("Interact");
            Assert.True(boat.IsIn());
            // Eight seconds to cover the ten units to the next stop.
            Engine.Run(8f);
            Assert.Equal(new Vector3(0f, 0.5f, 12f), boat.transform.position);
            // It ends exactly on the next stop, not turned.
            Assert.Equal(Quaternion.identity, boat.transform.rotation);
            Assert.True(boat.IsIn());
            Assert.Empty(Engine.exceptions);
        }

        // The motorboat's hook (at its bow, which faces -z) catches a floating cage on the water;
        // the boat tows it onto a crocodile, which the cage traps (its door comes down and its
        // floor holds); Interact lets the cage go again.
        [Fact]
        public void CrocCageHooksToTheMotorboatAndTrapsACrocodile()
        {
            World.Swamp();
            SwampBoatMotorboat boat = World.Boat<SwampBoatMotorboat>(new Vector3(0f, 0.5f, 2f));
            GameObject hook = World.Child(boat.gameObject, "hookboat_hook");
            // The hook is a small trigger one unit ahead of the bow (-z), turned to face forward.
            hook.transform.localPosition = new Vector3(0f, 0f, -1f);
            hook.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            hook.transform.localScale = 0.4f * Vector3.one;
            hook.AddComponent<BoxCollider>().isTrigger = true;

            GameObject cageGo = new GameObject("CrocCage");
            // Inactive while its parts and fields are set, so the cage starts up with them in
            // place.
            cageGo.SetActive(false);
            // The cage floats at z -4, in the boat's path ahead of z 2.
            cageGo.transform.position = new Vector3(0f, 0.5f, -4f);
            cageGo.AddComponent<Rigidbody>();
            cageGo.AddComponent<BoxCollider>();
            GameObject bars = World.Child(cageGo, "Bars");
            bars.transform.localScale = 2f * Vector3.one;
            bars.AddComponent<BoxCollider>();
            CrocCage cage = cageGo.AddComponent<CrocCage>();
            cage.handleLeft = World.Child(cageGo, "HandleLeft").transform;
            cage.handleLeft.localPosition = new Vector3(-1f, 0f, 0f);
            cage.handleRight = World.Child(cageGo, "HandleRight").transform;
            cage.handleRight.localPosition = new Vector3(1f, 0f, 0f);
            cage.cageDoor = World.Child(cageGo, "Door").transform;
            cage.cageDoor.localPosition = new Vector3(0f, 2f, 0f);
            cage.cageDoor.gameObject.AddComponent<BoxCollider>();
            cage.floor = World.Child(cageGo, "Floor").AddComponent<BoxCollider>();
            // The floor starts off; the catch turns it on.
            cage.floor.enabled = false;
            cage.hookDistance = 3f;
            cageGo.SetActive(true);

            // At z -12, further along the same line, so towing the cage forward meets the
            // crocodile.
            Crocodile croc = World.Crocodile(new Vector3(0f, 0.5f, -12f));
            GameObject crocGo = croc.gameObject;
            Rigidbody crocBody = croc.GetComponent<Rigidbody>();
            Engine.Run(1f);
            World.Tap("Interact");
            Engine.Run(3f);

            // Input is held rather than tapped, so the boat keeps moving until each RunUntil
            // condition is met.
            Player.SetAxis("Move Vertical", 1f);
            Assert.True(Engine.RunUntil(() => CrocCage.IsAnyHooked(), 4f));
            Assert.Same(cage, CrocCage.currentCage);
            Assert.Contains(FMODUnity.RuntimeManager.oneShots, s => s.path.EndsWith("Boat hook attach"));
            Assert.True(Engine.RunUntil(() => cage.IsCrocCaught(), 8f));
            Player.SetAxis("Move Vertical", 0f);
            Assert.True(boat.transform.Find("CageColliders").gameObject.activeSelf);
            // The caught crocodile becomes the cage's child, stops floating and rides along as a
            // kinematic body.
            Assert.Same(cageGo.transform, crocGo.transform.parent);
            Assert.False(croc.IsAlive());
            Assert.True(crocBody.isKinematic);
            Assert.False(crocGo.GetComponent<FloatingObject>().enabled);
            Assert.True(cage.floor.enabled);
            // The catch does not count as a crocodile reaching Sam.
            Assert.True(Samuel.isAlive);
            // 1.1 seconds lets the door drop from y 2 to within 0.05 of the cage's floor.
            Engine.Run(1.1f);
            Assert.InRange(cage.cageDoor.localPosition.y, 0f, 0.05f);
            Assert.Contains(FMODUnity.RuntimeManager.oneShots, s => s.path.EndsWith("Cage close"));

            World.Tap("Interact");
            // Letting go takes a single step.
            Engine.Step();
            Assert.False(CrocCage.IsAnyHooked());
            Assert.False(cageGo.GetComponent<Rigidbody>().isKinematic);
            Assert.True(bars.GetComponent<BoxCollider>().enabled);
            Assert.True(cage.floor.enabled);
            Assert.False(boat.transform.Find("CageColliders").gameObject.activeSelf);
            // Letting the cage go leaves Sam in the boat.
            Assert.True(boat.IsIn());
            Assert.Empty(Engine.exceptions);
        }

        // The old boat (with its paddles) hangs two units above the water until switched: it
        // cannot be boarded there; switched, it drops into the water, Interact boards it and the
        // move input paddles it.
        [Fact]
        public void SwampBoatOldDropsIntoTheWaterWhenSwitchedAndIsPaddled()
        {
            Samuel sam = World.Swamp();
            GameObject go = new GameObject("SwampBoatOld");
            go.SetActive(false);
            // Two units above the water level of y 0.5, until switched.
            go.transform.position = new Vector3(0f, 2.5f, 2f);
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<BoxCollider>().isTrigger = true;
            SwampBoatOld boat = go.AddComponent<SwampBoatOld>();
            boat.playerSpotTran = World.Child(go, "PlayerSpot").transform;
            boat.paddleL = World.Child(go, "PaddleL").transform;
            boat.paddleR = World.Child(go, "PaddleR").transform;
            boat.havePaddles = true;
            boat.wave = Engine.Prefab("Wave");
            boat.wave.AddComponent<MeshRenderer>();
            go.SetActive(true);
            // The trigger that switches it is at x -5, away from where Sam stands.
            World.AreaTrigger(new Vector3(-5f, 0.5f, 0f), boat);
            Engine.Run(1f);
            // Interact while it hangs boards nothing.
            World.Tap("Interact");
            Engine.Step();
            Assert.Null(SwampBoatOld.currentBoat);

            // Sam steps into the trigger and back out, which drops the boat.
            sam.transform.position = new Vector3(-5f, 0.5f, 0f);
            Engine.Run(0.5f);
            sam.transform.position = Vector3.zero;
            Engine.Run(3f);
            // Three seconds bring it down the two units to y 0.5.
            Assert.Equal(new Vector3(0f, 0.5f, 2f), go.transform.position);
            Assert.True(boat.isInWater);

            World.Tap("Interact");
            Assert.Same(boat, SwampBoatOld.currentBoat);
            Engine.Run(3f);
            Assert.True(sam.GetComponent<Animator>().GetBool("SwampBoat"));
            World.HoldAxis("Move Vertical", 1f, 1f);
            // One second forward from z 2 ends near z 0.5, about 1.5 units a second.
            Assert.InRange(go.transform.position.z, 0.4f, 0.6f);
            Assert.Equal(boat.playerSpotTran.position, sam.transform.position);
            Assert.Contains(FMODUnity.RuntimeManager.oneShots, s => s.path.EndsWith("Boat rowing"));
            Assert.Empty(Engine.exceptions);
        }

        // Sam rows past a checkpoint on the water (whose respawn point is on the shore, by the
        // boat loader) and is then killed by a crocodile: the reload puts the boat back where it
        // was saved, out on the water, and Sam on the shore, where the loader brings the boat to
        // its dock beside him; he walks again.
        [Fact]
        public void SwampCheckpointBoatLoadBringsTheBoatBackAfterAReload()
        {
            Samuel sam = World.Swamp();
            World.Drawing(0);
            World.Respawn(sam);
            SwampBoatRowboat boat = World.Boat<SwampBoatRowboat>(new Vector3(0f, 0.5f, 2f));
            boat.gameObject.AddComponent<RememberSwampBoat>().id = 101;
            // The respawn argument is an offset: (10, 0, 0) from the checkpoint at z -10 gives the
            // (10, 0, -10) asserted below, on the shore.
            World.Checkpoint(new Vector3(0f, 0f, -1f), Vector3.zero);
            World.Checkpoint(new Vector3(0f, 0f, -10f), new Vector3(10f, 0f, 0f));
            GameObject loaderGo = new GameObject("SwampCheckpointBoatLoad");
            // The loader stands next to that respawn; its dock is three units back in z and turned
            // 90 degrees.
            loaderGo.transform.position = new Vector3(10f, 0.5f, -10f);
            SwampCheckpointBoatLoad loader = loaderGo.AddComponent<SwampCheckpointBoatLoad>();
            loader.triggerDimensions = new Vector3(4f, 4f, 4f);
            loader.swampBoatBase = boat;
            loader.targetBoatTransform = World.Child(loaderGo, "BoatDock").transform;
            loader.targetBoatTransform.localPosition = new Vector3(0f, 0f, -3f);
            loader.targetBoatTransform.localRotation = Quaternion.Euler(0f, 90f, 0f);
            Engine.Run(1f);
            World.Tap("Interact");
            Engine.Run(3f);
            Player.SetAxis("Move Vertical", 1f);
            // Past z -14 the boat has crossed the checkpoint at z -10.
            Assert.True(Engine.RunUntil(() => boat.transform.position.z < -14f, 10f));
            Player.SetAxis("Move Vertical", 0f);
            Assert.Equal(new Vector3(10f, 0f, -10f), Samuel.respawnPos);
            Engine.Run(1f);

            Samuel.SamDie(SamuelDeathType.Crocodile);
            Assert.True(Engine.RunUntil(() => Samuel.isAlive, 4f));
            // One more step after Sam is alive again, before the boat is checked.
            Engine.Step();
            Assert.False(boat.IsIn());
            Assert.Null(SwampBoatBase.currentSwampBoat);
            Assert.Equal(loader.targetBoatTransform.position, boat.transform.position);
            Assert.Equal(loader.targetBoatTransform.rotation, boat.transform.rotation);
            Assert.True(Vector3.Distance(new Vector3(10f, 0f, -10f), sam.transform.position) < 0.01f);
            Assert.False(Samuel.samuelRigid.isKinematic);
            Assert.True(Samuel.samuelController.CanControl());
            Assert.False(sam.GetComponent<Animator>().GetBool("SwampBoat"));
            Assert.Empty(Engine.exceptions);
        }

        // An exit on the shore: the boat's dock and where Sam steps off (two units behind it).
        private static SwampBoatExit Exit(Vector3 position)
        {
            GameObject go = new GameObject("SwampBoatExit");
            go.transform.position = position;
            SwampBoatExit exit = go.AddComponent<SwampBoatExit>();
            exit.exitShape = ExitShape.Box;
            exit.dimensions = new Vector3(4f, 4f, 4f);
            // Relative to the exit: from z -6 this puts Sam at z -8.
            exit.respawnPosition = new Vector3(0f, 0f, -2f);
            exit.boatTransform = World.Child(go, "Dock").transform;
            // One unit to the side: an exit at (0, 0.5, -6) docks the boat at (1, 0.5, -6).
            exit.boatTransform.localPosition = new Vector3(1f, 0f, 0f);
            return exit;
        }

        // Interact away from an exit leaves Sam in the boat; in an exit's box the boat is put at
        // the dock and Sam steps off to the exit's spot, free to walk and draw again.
        [Fact]
        public void SwampBoatExitLetsSamOffOnlyAtTheExit()
        {
            Samuel sam = World.Swamp();
            SwampBoatRowboat boat = World.Boat<SwampBoatRowboat>(new Vector3(0f, 0.5f, 2f));
            SwampBoatExit exit = Exit(new Vector3(0f, 0.5f, -6f));
            Engine.Run(1f);
            World.Tap("Interact");
            Engine.Run(3f);
            // Interact right after boarding, with the boat at z 2 and far from the exit's box,
            // keeps Sam aboard.
            World.Tap("Interact");
            Engine.Run(1f);
            Assert.True(boat.IsIn());

            Player.SetAxis("Move Vertical", 1f);
            // Below z -5 the boat is inside the exit's box.
            Assert.True(Engine.RunUntil(() => boat.transform.position.z < -5f, 5f));
            Player.SetAxis("Move Vertical", 0f);
            World.Tap("Interact");
            Assert.False(boat.IsIn());
            Assert.Null(SwampBoatBase.currentSwampBoat);
            // The boat is docked at once; Sam's step off takes the seconds below.
            Assert.Equal(new Vector3(1f, 0.5f, -6f), boat.transform.position);
            Engine.Run(3f);
            // Only x and z are compared; Sam's height is left out.
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, -8f), Vector3.Scale(sam.transform.position, new Vector3(1f, 0f, 1f))) < 0.1f);
            Assert.False(Samuel.samuelRigid.isKinematic);
            Assert.False(sam.GetComponent<CapsuleCollider>().isTrigger);
            Assert.True(Samuel.samuelController.CanControl());
            Assert.True(Samuel.samuelController.CanDraw());
            Assert.False(sam.GetComponent<Animator>().GetBool("SwampBoat"));

            // Back in the boat, rowing plays the sailing sound again.
            World.Tap("Interact");
            Engine.Run(3f);
            Assert.True(boat.IsIn());
            World.HoldAxis("Move Vertical", 1f, 1f);
            // The event must be both playing and unpaused, not merely started.
            Assert.True(Sound("Boat coasting").playing && !Sound("Boat coasting").paused);
            Assert.Empty(Engine.exceptions);
        }
    }
}
