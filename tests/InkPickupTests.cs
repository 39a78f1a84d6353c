using Rewired;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class InkPickupTests : GameTest
    {
        // A level whose charges and unlocked objects are saved locally with the checkpoint, as the
        // ObjectsScript of the level scenes is, and with the Creator's arms.
        private static void Level(int blueCharges, int greenCharges = 0, int redCharges = 0)
        {
            World.Level();
            World.Drawing(blueCharges, greenCharges, redCharges);
            // The id 3 is what LoadObject(3) reads back in the temple test, where the saved
            // charges are checked.
            RememberObjectsScript remember = ObjectsScript.objectsScript.gameObject.AddComponent<RememberObjectsScript>();
            remember.id = 3;
            World.CreatorArms();
            // the blur of the eyes opening after a death
            CameraFollow.mainCamera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
        }

        /// <summary>
        /// The blob has a renderer and a sphere collider so the tests can check that a pickup
        /// disables both and fades the material.
        /// </summary>
        private static GameObject Blob(string name, Vector3 position)
        {
            GameObject blob = new GameObject(name);
            blob.transform.position = position;
            blob.AddComponent<MeshRenderer>();
            blob.AddComponent<SphereCollider>();
            return blob;
        }

        // Sam walks up to an ink blob: the camera turns to it, he may not draw meanwhile, his blue
        // charges go up by one, the blob fades away and is saved as collected; after he dies and
        // the checkpoint is reloaded the blob stays gone and the charge stays his.
        [Fact]
        public void NewChargeGivesSamACharge()
        {
            Level(1);
            GameObject blob = Blob("InkBlob", new Vector3(0f, 0.5f, 8f));
            NewCharge charge = blob.AddComponent<NewCharge>();
            charge.isBlue = true;
            // The id 10 must match the LoadObject(10) check below, which reads what was saved for
            // this blob.
            blob.AddComponent<RememberInkBlob>().id = 10;
            Engine.Run(0.5f);
            // The blob at z = 8 is not reached while Sam stands still for 0.5 s.
            Assert.False(charge.IsCollected());

            Player.SetAxis("Move Vertical", 1f);
            // RunUntil returns false if the blob is not collected within 5 s, so a missed pickup
            // fails here and not at a later check.
            Assert.True(Engine.RunUntil(() => charge.IsCollected(), 5f));
            Player.SetAxis("Move Vertical", 0f);
            // The stick is released and one frame passes before the camera and drawing checks, so
            // they see the state during the pickup.
            Engine.Step();
            Assert.Same(blob.transform, CameraFollow.cameraFollow.GetTarget());
            Assert.False(Samuel.samuelController.CanDraw());

            // The 8 s cover the camera's return to Sam and the blob's fade.
            Engine.Run(8f);
            // Level(1) gave one blue charge (index 0) and the blob adds one: max 1 + 1 = 2, and
            // all are left.
            Assert.Equal(2, ObjectsScript.objectsScript.ChargesMax(0));
            Assert.Equal(2, ObjectsScript.ChargesLeft(0));
            Assert.False(blob.GetComponent<Renderer>().enabled);
            Assert.False(blob.GetComponent<SphereCollider>().enabled);
            Assert.Same(Samuel.samuelTran, CameraFollow.cameraFollow.GetTarget());
            Assert.True(Samuel.samuelController.CanDraw());
            Assert.Contains("\"isCollected\":true", Game.currentLocal.LoadObject(10));

            // Dying reloads the checkpoint after the 3 s below; the blob and the second charge
            // must come back from what was saved.
            Samuel.SamDie(SamuelDeathType.Spikes);
            Engine.Run(3f);
            Assert.False(blob.activeSelf);
            Assert.Equal(2, ObjectsScript.objectsScript.ChargesMax(0));
            Assert.Empty(Engine.exceptions);
        }

        // A blob not yet collected when the checkpoint was saved comes back as it was.
        [Fact]
        public void RememberInkBlobKeepsAnUncollectedBlob()
        {
            Level(1);
            // At z = 30 the blob stays out of Sam's reach, so it is still uncollected when saved.
            GameObject blob = Blob("InkBlob", new Vector3(0f, 0.5f, 30f));
            NewCharge charge = blob.AddComponent<NewCharge>();
            blob.AddComponent<RememberInkBlob>().id = 10;
            Engine.Run(0.5f);
            // Saving and loading at once round-trips the uncollected state; the blob must stay
            // active.
            InkedSaveLoad.SaveLocal();
            InkedSaveLoad.LoadLocal();
            Engine.Run(0.5f);
            Assert.True(blob.activeSelf);
            Assert.False(charge.IsCollected());
            Assert.Empty(Engine.exceptions);
        }

        // Coming near a master object unlocks its wheel slot: Sam stands still while the camera
        // shows it, the Creator takes the paper away, the wheel shows the new object; then Sam can
        // draw it. The unlock is saved with the checkpoint and survives a reload.
        [Fact]
        public void NewObjectUnlocksAWheelSlot()
        {
            Level(3);
            GameObject master = Blob("MasterSphere", new Vector3(0f, 0.5f, 6f));
            NewObject newObject = master.AddComponent<NewObject>();
            newObject.isSphere = true;
            master.AddComponent<RememberMasterObject>().id = 11;
            // With no blue objects yet, every wheel slot starts locked.
            ObjectsScript.objectsScript.haveBlueObjects = false;
            ObjectsScript.objectsScript.ChargePlusInstant(0);
            Engine.Step();
            Assert.True(newObject.IsCollected());
            // isSphere unlocks slot 1 only; slot 0 must stay locked.
            Assert.True(ObjectsScript.objectsScript.WheelObjectsActive(1));
            Assert.False(ObjectsScript.objectsScript.WheelObjectsActive(0));
            Assert.False(Samuel.samuelController.CanControl());
            Assert.Same(master.transform, CameraFollow.cameraFollow.GetTarget());
            // The unlock is saved at once, before the 7 s sequence ends.
            Assert.Contains("\"isCollected\":true", Game.currentLocal.LoadObject(11));

            Engine.Run(7f);
            // The Creator takes the master object away by moving it below y = -100, not by
            // destroying it.
            Assert.True(master.transform.position.y < -100f);
            Assert.Same(Samuel.samuelTran, CameraFollow.cameraFollow.GetTarget());
            // Control comes back only after the camera is on Sam again, within up to 8 more
            // seconds.
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 8f));
            Assert.False(InkedUIWheel.wheel.gameObject.activeSelf);
            Assert.True(InkedUIWheel.wheel.activeNormal.GetChild(1).gameObject.activeSelf);

            Samuel.SamDie(SamuelDeathType.Spikes);
            Engine.Run(3f);
            Assert.True(newObject.IsCollected());
            Assert.True(ObjectsScript.objectsScript.WheelObjectsActive(1));
            Assert.Empty(Engine.exceptions);
        }

        // The fire master object flickers between its fire drawings; near it Sam unlocks the fire.
        [Fact]
        public void NewFireUnlocksTheFire()
        {
            Level(0, 0, 1);
            // Without the fire, slot 5 starts locked.
            ObjectsScript.objectsScript.haveFire = false;
            GameObject master = new GameObject("MasterFire");
            master.transform.position = new Vector3(0f, 0.5f, 8f);
            NewFire newFire = master.AddComponent<NewFire>();
            newFire.fires = new[] { World.Child(master, "Fire0"), World.Child(master, "Fire1"), World.Child(master, "Fire2") };
            Engine.Run(0.5f);
            Assert.Single(newFire.fires, f => f.activeSelf);
            GameObject shown = System.Array.Find(newFire.fires, f => f.activeSelf);
            // Within 0.2 s the flicker moves on: still exactly one drawing shows, but not the one
            // shown before.
            Engine.Run(0.2f);
            Assert.Single(newFire.fires, f => f.activeSelf);
            Assert.False(shown.activeSelf);
            Assert.False(ObjectsScript.objectsScript.WheelObjectsActive(5));

            Player.SetAxis("Move Vertical", 1f);
            Assert.True(Engine.RunUntil(() => ObjectsScript.objectsScript.WheelObjectsActive(5), 5f));
            Player.SetAxis("Move Vertical", 0f);
            Engine.Step();
            Assert.Same(master.transform, CameraFollow.cameraFollow.GetTarget());
            Engine.Run(5f);
            Assert.Same(Samuel.samuelTran, CameraFollow.cameraFollow.GetTarget());
            Assert.False(InkedUIWheel.wheel.gameObject.activeSelf);
            Assert.Empty(Engine.exceptions);
        }

        // Pulling the lever of the blower master object unlocks the blower: the drawn blower cube
        // appears and blows, the blower squashes down and the wheel shows the new object.
        [Fact]
        public void NewBlowerUnlocksTheBlowerWhenSwitched()
        {
            Level(0, 1);
            // Without the blower, slot 4 starts locked.
            ObjectsScript.objectsScript.haveBlower = false;
            GameObject master = new GameObject("MasterBlower");
            master.transform.position = new Vector3(3f, 0.5f, 3f);
            NewBlower newBlower = master.AddComponent<NewBlower>();
            newBlower.blowerCube = World.Child(master, "BlowerCube");
            // The drawn blower cube starts hidden and must appear once the lever is pulled.
            newBlower.blowerCube.SetActive(false);
            newBlower.blower = World.Child(master, "Blower");
            // A 1 s mono clip (44100 samples at 44100 Hz) gives the blower something to play; the
            // check after 1 s wants it playing.
            newBlower.blower.AddComponent<AudioSource>().clip = AudioClip.Create("Blow", 44100, 1, 44100, false);
            newBlower.blower.AddComponent<BoxCollider>();
            newBlower.body = World.Child(newBlower.blower, "Body").transform;
            newBlower.top = World.Child(newBlower.blower, "Top").transform;
            newBlower.pipe = World.Child(newBlower.blower, "Pipe").transform;
            newBlower.cloud = World.Child(newBlower.blower, "Cloud").transform;
            World.Child(newBlower.cloud.gameObject, "Cloud0").AddComponent<MeshRenderer>();
            World.Child(newBlower.cloud.gameObject, "Cloud1").AddComponent<MeshRenderer>();
            World.Lever(new Vector3(1f, 0f, 0f), newBlower);
            Engine.Run(0.5f);

            World.Tap("Interact");
            Engine.Step();
            Assert.True(Engine.RunUntil(() => ObjectsScript.objectsScript.WheelObjectsActive(4), 5f));
            Assert.True(newBlower.blowerCube.activeSelf);
            Engine.Run(1f);
            Assert.True(newBlower.blower.GetComponent<AudioSource>().isPlaying);
            Engine.Run(3f);
            // The squash shrinks the body below 0.6 in y and moves the collider's centre down to
            // -0.5, compared to one decimal place.
            Assert.True(newBlower.body.localScale.y < 0.6f);
            Assert.Equal(-0.5f, newBlower.blower.GetComponent<BoxCollider>().center.y, 1);
            Assert.Empty(Engine.exceptions);
        }

        // A black ink blob gives Sam a black charge; a second blob only refills it.
        [Fact]
        public void NewBlackChargeGivesABlackCharge()
        {
            // Black charges are index 3; the blob at z = 3 is picked up without Sam moving.
            Level(0, 0, 1);
            GameObject blob = Blob("BlackBlob", new Vector3(0f, 0.5f, 3f));
            NewBlackCharge black = blob.AddComponent<NewBlackCharge>();
            Engine.Run(0.5f);
            Assert.True(black.IsCollected());
            Assert.Equal(1, ObjectsScript.objectsScript.ChargesMax(3));
            Assert.Equal(1, ObjectsScript.ChargesLeft(3));
            Engine.Run(1f);
            Assert.Equal(0f, blob.GetComponent<Renderer>().material.color.a);
            // Child 5 of the charges HUD is the black charge's icon.
            Assert.True(Object.FindObjectOfType<InkedUICharges>().transform.GetChild(5).gameObject.activeSelf);

            // Spending the black charge first lets the second blob show a refill: left goes 1 → 0
            // → 1 while max stays 1.
            ObjectsScript.objectsScript.ChargeMinus(3);
            Blob("BlackBlob2", new Vector3(0f, 0.5f, -3f)).AddComponent<NewBlackCharge>();
            Engine.Run(0.5f);
            Assert.Equal(1, ObjectsScript.objectsScript.ChargesMax(3));
            Assert.Equal(1, ObjectsScript.ChargesLeft(3));
            Assert.Empty(Engine.exceptions);
        }

        // Real wind drawn near an ink bottle knocks it over and blows its cap off; the ink that
        // comes out gives Sam another blue charge when he goes to it. Saved as done.
        [Fact]
        public void InkBottleOpenedByTheRealWindGivesACharge()
        {
            Level(1, 1);
            // This test relies on the turbine and a black charge so that slot 4 draws real wind,
            // as the check after the tap asserts.
            ObjectsScript.objectsScript.haveTurbine = true;
            ObjectsScript.objectsScript.haveBlackCharges = 1;
            InkBottle bottle = World.InkBottle(new Vector3(3f, 0.5f, 6f), 12);
            // The cap starts at (3, 1.5, 6), the bottle's y of 0.5 plus 1; the wind must carry it
            // more than 1.5 away from there.
            bottle.cap.localPosition = new Vector3(0f, 1f, 0f);
            bottle.chargeType = ChargeType.Line;
            Engine.Run(1f);
            // The ink inside grows from zero scale once the bottle is opened, to over 0.9 in x.
            Assert.Equal(Vector3.zero, bottle.inkCharge.transform.localScale);

            World.ChooseOnWheel(4);
            World.PointAt(new Vector3(2f, 0f, 2f));
            Engine.Run(0.3f);
            World.Tap("Draw");
            Engine.Step();
            Assert.NotNull(Object.FindObjectOfType<DrawnRealWind>());

            Assert.True(Engine.RunUntil(() => bottle.IsDone(), 6f));
            Engine.Run(2f);
            Assert.True(bottle.inkCharge.transform.localScale.x > 0.9f);
            Assert.True(Vector3.Distance(bottle.cap.position, new Vector3(3f, 1.5f, 6f)) > 1.5f);
            // Opening the bottle alone gives nothing: blue max is still 1 until Sam walks into the
            // ink.
            Assert.Equal(1, ObjectsScript.objectsScript.ChargesMax(0));

            Player.SetAxis("Move Vertical", 1f);
            Assert.True(Engine.RunUntil(() => ObjectsScript.objectsScript.ChargesMax(0) == 2, 10f));
            Assert.Equal(2, ObjectsScript.ChargesLeft(0));
            // The bottle's isDone is read back only after a save.
            InkedSaveLoad.SaveLocal();
            Assert.Contains("\"isDone\":true", Game.currentLocal.LoadObject(12));
            Assert.Empty(Engine.exceptions);
        }

        // In the temple, once the dominoes are blown over, the Creator takes Sam's green blower
        // away: the drawn blower goes back to the Creator's pen and Sam has no green charge left.
        [Fact]
        public void TempleTakesTheGreenChargesAwayAfterTheDominoes()
        {
            Level(0, 1);
            Object.DestroyImmediate(CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>());
            World.Apartment();
            GameObject dominoes = new GameObject("Dominoes");
            GameObject first = World.Child(dominoes, "Domino");
            first.transform.position = new Vector3(0f, 1f, 4f);
            first.AddComponent<BoxCollider>();
            first.AddComponent<Rigidbody>().isKinematic = true;
            Domino domino = first.AddComponent<Domino>();
            domino.killAreas = new GameObject[0];
            SicknessEvent voiceline = new GameObject("Voiceline").AddComponent<SicknessEvent>();
            voiceline.useCameraEffects = false;
            TempleGreenChargeAbsorb temple = new GameObject("Temple").AddComponent<TempleGreenChargeAbsorb>();
            temple.domino = domino;
            temple.voiceline = voiceline;
            Engine.Run(1f);

            // a blower drawn just behind the domino, blowing toward it (two quarter turns)
            World.ChooseOnWheel(4);
            // At z = 2 the blower is behind the domino at z = 4.
            World.PointAt(new Vector3(0f, 0f, 2f));
            Engine.Run(0.3f);
            World.Tap("Draw");
            Engine.Step();
            // Exactly one drawn object, so child 0 is the blower.
            Assert.Equal(1, DrawnObjects.drawnObjects.transform.childCount);
            GameObject blower = DrawnObjects.drawnObjects.transform.GetChild(0).gameObject;

            Assert.True(Engine.RunUntil(() => domino.IsDone(), 2f));
            Engine.Step();
            // One frame after the domino falls, the blower's tag is cleared.
            Assert.Equal("Untagged", blower.tag);
            Engine.Run(2f);
            // Unity's == treats a destroyed object as null while the C# reference is not, so
            // Assert.Null would not see it.
            Assert.True(blower == null);
            Assert.Equal(0, ObjectsScript.objectsScript.ChargesMax(1));
            Assert.Equal(0, ObjectsScript.ChargesLeft(1));
            Assert.True(GameObject.Find("Creator Arms").GetComponent<Animator>().GetBool("Stab"));
            // Four charge kinds are saved, all zero once the green one is taken.
            Assert.Contains("\"chargesLeft\":[0,0,0,0]", Game.currentLocal.LoadObject(3));
            Assert.Empty(Engine.exceptions);
        }
    }
}
