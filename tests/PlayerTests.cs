using Rewired;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class PlayerTests : GameTest
    {
        /// <summary>
        /// Only the horizontal speed, so jumping and falling do not count.
        /// </summary>
        private static float FlatSpeed()
        {
            Vector3 v = Samuel.samuelRigid.velocity;
            return new Vector2(v.x, v.z).magnitude;
        }

        // Sam runs where the move input points as seen from the camera: with the camera turned to
        // look along +x, "up" on the stick sends him along +x, and he turns to face it.
        [Fact]
        public void SamRunsTowardTheMoveInputRelativeToTheCamera()
        {
            World.Level();
            // A yaw of 90° turns the camera to look along +x, so stick up maps to +x.
            CameraFollow.cameraFollow.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            Engine.Run(0.5f);

            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(1f);

            Assert.True(Samuel.samuelTran.position.x > 1.5f);
            Assert.True(Vector3.Angle(Samuel.samuelRigid.velocity, Vector3.right) < 5f);
            Assert.True(Vector3.Angle(Samuel.samuelTran.forward, Vector3.right) < 10f);
            Assert.True(Samuel.samuelController.IsGrounded());
            Assert.True(Samuel.samuel.GetComponent<Animator>().GetFloat("Forward") > 0.5f);

            // letting go stops him where he is
            Player.SetAxis("Move Vertical", 0f);
            // After 0.5 s to settle, he must drift less than 5 cm over the next 0.5 s.
            Engine.Run(0.5f);
            Vector3 stopped = Samuel.samuelTran.position;
            Engine.Run(0.5f);
            Assert.True(Vector3.Distance(stopped, Samuel.samuelTran.position) < 0.05f);
            Assert.Empty(Engine.exceptions);
        }

        // Holding Walk keeps him at walking speed; a ceiling just over his head makes him crouch,
        // shortening his capsule, and he stands again out from under it.
        [Fact]
        public void SamWalksWithTheWalkButtonAndCrouchesUnderALowCeiling()
        {
            World.Level();
            Engine.Run(0.5f);
            Player.Press("Walk");
            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(1f);
            // Walking must stay between 0.5 and 1.5; running must exceed 2.5.
            Assert.True(FlatSpeed() > 0.5f && FlatSpeed() < 1.5f, "walk " + FlatSpeed());
            Player.Release("Walk");
            Engine.Run(1f);
            Assert.True(FlatSpeed() > 2.5f, "run " + FlatSpeed());

            Player.SetAxis("Move Vertical", 0f);
            Engine.Run(0.5f);
            CapsuleCollider capsule = Samuel.samuel.GetComponent<CapsuleCollider>();
            Vector3 at = Samuel.samuelTran.position;
            GameObject ceiling = new GameObject("Ceiling");
            // The ceiling is 0.2 thick at 1.3 up, so its underside is 1.2 above his root. The
            // crouched capsule is 0.8 high and the standing one 1.
            ceiling.transform.position = at + new Vector3(0f, 1.3f, 0f);
            ceiling.transform.localScale = new Vector3(2f, 0.2f, 2f);
            ceiling.AddComponent<BoxCollider>();
            Engine.Run(0.2f);
            Assert.True(Samuel.samuel.GetComponent<Animator>().GetBool("Crouch"));
            Assert.Equal(0.8f, capsule.height, 3);

            Object.Destroy(ceiling);
            Engine.Run(0.2f);
            Assert.False(Samuel.samuel.GetComponent<Animator>().GetBool("Crouch"));
            Assert.Equal(1f, capsule.height, 3);
            Assert.Empty(Engine.exceptions);
        }

        // Jump sends him up at jumpSpeed and he lands again; a second jump in the air does nothing.
        [Fact]
        public void SamJumpsFromTheGroundOnly()
        {
            World.Level();
            Engine.Run(0.5f);

            World.Tap("Jump");
            Engine.Run(0.2f);
            Assert.False(Samuel.samuelController.IsGrounded());
            float height = Samuel.samuelTran.position.y;
            Assert.True(height > 0.5f, "height " + height);

            // jumping again in the air gives no new lift
            float rising = Samuel.samuelRigid.velocity.y;
            World.Tap("Jump");
            // The vertical speed must have dropped, not merely not risen, so the second jump adds
            // no lift at all.
            Assert.True(Samuel.samuelRigid.velocity.y < rising);

            Assert.True(Engine.RunUntil(() => Samuel.samuelController.IsGrounded(), 3f));
            // He lands back on the level floor at y 0.
            Assert.True(Samuel.samuelTran.position.y < 0.05f);
            Assert.True(Samuel.isAlive);
            Assert.Empty(Engine.exceptions);
        }

        // CanControl(false) leaves the move input without effect and the jump too; MoveToPositionIE,
        // as the cutscenes call it, walks him to the point and gives control back when asked.
        [Fact]
        public void CanControlFalseStopsSamAndMoveToPositionWalksHimThere()
        {
            World.Level();
            Engine.Run(0.5f);
            Samuel.samuelController.CanControl(false);
            Player.SetAxis("Move Vertical", 1f);
            Player.Press("Jump");
            Engine.Run(1f);
            // Sam starts at the origin and must stay there, with neither the move input nor the
            // jump taking effect.
            Assert.True(Vector3.Distance(Samuel.samuelTran.position, Vector3.zero) < 0.05f);
            Player.SetAxis("Move Vertical", 0f);
            Player.Release("Jump");

            Vector3 target = new Vector3(3f, 0f, 2f);
            Samuel.samuelController.StartCoroutine(Samuel.samuelController.MoveToPositionIE(target));
            Assert.True(Engine.RunUntil(() => Vector3.Distance(Samuel.samuelTran.position, target) < 0.15f, 10f));
            Engine.Run(0.5f);
            // Without canControlAfter, control stays off even 0.5 s after he arrives.
            Assert.False(Samuel.samuelController.CanControl());

            // with canControlAfter he can move on his own after arriving
            Vector3 next = new Vector3(0f, 0f, 4f);
            Samuel.samuelController.StartCoroutine(Samuel.samuelController.MoveToPositionIE(next, 1f, true));
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 10f));
            Assert.True(Vector3.Distance(Samuel.samuelTran.position, next) < 0.15f);
            Assert.Empty(Engine.exceptions);
        }

        // Interact near a Pickable: Sam takes it into his right hand (collider off, kinematic), is
        // held still while picking it up, and Interact again drops it where he stands.
        [Fact]
        public void InteractPicksUpAPickableAndDropsItAgain()
        {
            World.Level();
            GameObject box = World.Body("Box", new Vector3(1.5f, 0.5f, 0f)).gameObject;
            Pickable pickable = box.AddComponent<Pickable>();
            pickable.inHandPos = new Vector3(0f, 0.1f, 0f);
            Engine.Run(0.5f);

            World.Tap("Interact");
            Engine.Step();
            // anyObjectPicked is set on the very step after the press, and control is taken until
            // the object is in hand.
            Assert.True(Pickable.anyObjectPicked);
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(Engine.RunUntil(() => pickable.IsPicked(), 2f));
            Assert.Same(Samuel.rightHand.transform, box.transform.parent);
            Assert.False(box.GetComponent<Collider>().enabled);
            Assert.True(box.GetComponent<Rigidbody>().isKinematic);
            Assert.True(Samuel.samuelController.CanControl());

            World.Tap("Interact");
            Engine.Run(0.2f);
            Assert.False(Pickable.anyObjectPicked);
            Assert.Null(box.transform.parent);
            Assert.True(box.GetComponent<Collider>().enabled);
            Assert.False(box.GetComponent<Rigidbody>().isKinematic);
            // Dropping takes control away for between 0.2 s and 0.8 s.
            Assert.False(Samuel.samuelController.CanControl());
            Engine.Run(0.6f);
            Assert.True(Samuel.samuelController.CanControl());
            Assert.Empty(Engine.exceptions);
        }

        // A Pickable out of reach is not picked up.
        [Fact]
        public void APickableOutOfReachIsNotPicked()
        {
            World.Level();
            // At 3 units the box is out of reach; at 1.5 in the test above it is within reach.
            GameObject box = World.Body("Box", new Vector3(3f, 0.5f, 0f)).gameObject;
            box.AddComponent<Pickable>();
            Engine.Run(0.5f);

            World.Tap("Interact");
            Engine.Run(1f);
            Assert.False(Pickable.anyObjectPicked);
            Assert.Null(box.transform.parent);
            Assert.Empty(Engine.exceptions);
        }

        // A WalkArea and the desert mud hold Sam to walking speed inside them and let him run outside.
        [Fact]
        public void WalkAreaAndDesertMudSlowSamInsideThem()
        {
            World.Level();
            WalkArea walkArea = new GameObject("WalkArea").AddComponent<WalkArea>();
            walkArea.areaType = WalkArea.AreaType.Bounds;
            // Centred on Sam at the origin, the area reaches z 2. Past z 2.5 he is out of it and
            // runs again.
            walkArea.triggerDimensions = new Vector3(4f, 2f, 4f);
            Engine.Run(0.5f);

            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(0.8f);
            Assert.True(FlatSpeed() < 1.5f, "in walk area " + FlatSpeed());
            Engine.RunUntil(() => Samuel.samuelTran.position.z > 2.5f, 5f);
            Engine.Run(0.5f);
            Assert.True(FlatSpeed() > 2.5f, "out of walk area " + FlatSpeed());

            // standing in the mud, he only walks out of it
            Player.SetAxis("Move Vertical", 0f);
            Engine.Run(0.5f);
            DesertMud mud = new GameObject("Mud").AddComponent<DesertMud>();
            mud.transform.position = Samuel.samuelTran.position;
            mud.triggerRadius = 3f;
            Engine.Step();
            // One step after the mud appears, runSpeed already equals walkSpeed. It is back to 9
            // once he is out of the 3-unit radius.
            Assert.Equal(Samuel.samuelController.walkSpeed, Samuel.samuelController.runSpeed);
            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(1f);
            Assert.True(FlatSpeed() < 1.5f, "in mud " + FlatSpeed());
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.runSpeed == 9f, 10f));
            Assert.Empty(Engine.exceptions);
        }

        // Inside an active LowGravityArea the world's gravity is off and Sam floats slowly (slow
        // animation, lifting air gravity); leaving it puts everything back.
        [Fact]
        public void LowGravityAreaLightensSamInsideIt()
        {
            World.Level();
            LowGravityArea area = new GameObject("LowGravity").AddComponent<LowGravityArea>();
            area.triggerDimensions = new Vector3(4f, 4f, 4f);
            area.isAreaActive = true;
            Engine.Run(1.5f);

            Assert.Equal(Vector3.zero, Physics.gravity);
            Assert.Equal(0.5f, Samuel.samuel.GetComponent<Animator>().speed);
            // Negative extra air gravity is what lifts him inside the area. Leaving restores 5,
            // along with -9.81 world gravity and animation speed 1.
            Assert.Equal(-7.5f, Samuel.samuelController.extraAirGravity);

            World.Tap("Jump");
            Engine.Run(0.6f);
            float lowJump = Samuel.samuelTran.position.y;
            // Over 1 unit after 0.6 s is expected only with the area's lift.
            Assert.True(lowJump > 1f, "low gravity jump " + lowJump);

            area.isAreaActive = false;
            Engine.Step();
            Assert.Equal(new Vector3(0f, -9.81f, 0f), Physics.gravity);
            Assert.Equal(1f, Samuel.samuel.GetComponent<Animator>().speed);
            Assert.Equal(5f, Samuel.samuelController.extraAirGravity);
            Assert.Empty(Engine.exceptions);
        }

        // Going into a SmallArea (walking away from the camera, down x - z) shrinks Sam; the camera
        // keeps following him; coming back out he has his size again.
        [Fact]
        public void SmallAreaShrinksSamAsHeGoesIn()
        {
            World.Level();
            GameObject area = new GameObject("SmallArea");
            area.transform.position = new Vector3(0f, 1f, 5f);
            // The area spans z 2 to 8. Stopping past z 6 leaves him inside, and below z 1 he is
            // out.
            area.transform.localScale = new Vector3(6f, 2f, 6f);
            area.AddComponent<BoxCollider>().isTrigger = true;
            area.AddComponent<SmallArea>();
            Engine.Run(0.5f);

            Player.SetAxis("Move Vertical", 1f);
            Engine.RunUntil(() => Samuel.samuelTran.position.z > 6f, 5f);
            Player.SetAxis("Move Vertical", 0f);
            Engine.Run(0.1f);
            float scale = Samuel.samuelTran.localScale.x;
            // Partly shrunk, not fully: between 0.4 and 0.95 of his size.
            Assert.True(scale < 0.95f && scale > 0.4f, "scale " + scale);
            Assert.Same(Samuel.samuelTran, CameraFollow.cameraFollow.GetTarget());

            Player.SetAxis("Move Vertical", -1f);
            Engine.RunUntil(() => Samuel.samuelTran.position.z < 1f, 5f);
            Engine.Run(0.1f);
            // Back outside, the scale is exactly one again.
            Assert.Equal(Vector3.one, Samuel.samuelTran.localScale);
            Assert.Empty(Engine.exceptions);
        }

        // SamMorph cycles Sam's line textures every tenth of a second; the ObjectsScript of a level
        // sets the texture set it names (black here) with its colour.
        [Fact]
        public void SamMorphCyclesTheTextureSetTheLevelAsksFor()
        {
            World.Level();
            SamMorph morph = SamMorph.samMorph;
            Texture[] black = { new RenderTexture(8, 8, 0), new RenderTexture(8, 8, 0) };
            morph.samBlackBody = black;
            morph.samBlackHat = new Texture[] { new RenderTexture(8, 8, 0), new RenderTexture(8, 8, 0) };
            morph.samBlackPen = new Texture[] { new RenderTexture(8, 8, 0), new RenderTexture(8, 8, 0) };
            morph.samBlackColor = Color.black;
            ObjectsScript.objectsScript.samTextureType = SamMorph.SamTextureType.BLACK;

            Material body = morph.samBody.GetComponent<SkinnedMeshRenderer>().material;
            Engine.Step();
            Assert.Equal(Color.black, body.color);
            Assert.Contains(body.mainTexture, black);
            Texture first = body.mainTexture;
            // With a swap every 0.1 s, 0.12 s ensures at least one swap. With two textures it must
            // now be the other one.
            Engine.Run(0.12f);
            Assert.Contains(body.mainTexture, black);
            Assert.NotSame(first, body.mainTexture);
            Assert.Contains(morph.samHat.GetComponent<MeshRenderer>().material.mainTexture, morph.samBlackHat);

            morph.SetTex(SamMorph.SamTextureType.BLUE);
            Engine.Run(0.12f);
            Assert.Same(morph.samBlueBody[0], body.mainTexture);
            Assert.Empty(Engine.exceptions);
        }
    }
}
