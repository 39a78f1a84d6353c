/*
 * Tests for the camera code: the CameraFollow rig that follows Sam, zoom areas that change its
 * size and target, shakes, the switch between the paper world and the real-world apartment
 * cameras, the corkboard camera, objects that face the camera, the underground mask camera and the
 * lighthouse pan. Each test builds a level, adds the component under test, then moves Sam directly
 * or by Player.SetAxis input and steps the game with Engine. It checks the rig's transform through
 * Rig and the main camera's local position against ZoomedLocalPosition. Static state such as
 * CameraFollow.mainCamera, CameraZoomArea.currentArea and InkedRealworld.currentWorld is read
 * directly.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Inked.Tests
{
    public class CameraTests : GameTest
    {
        /// <summary>
        /// The rig is the CameraFollow object's transform; it is what moves after Sam, while the
        /// main camera sits under it at the zoomed local position.
        /// </summary>
        private static Transform Rig()
        {
            return CameraFollow.cameraFollow.transform;
        }

        // Where CameraFollow puts the main camera under its rig for a camera size.
        private static Vector3 ZoomedLocalPosition(float size)
        {
            return new Vector3(0f, 10f, -10f) - 10f * CameraFollow.mainCamera.transform.forward * (size - 8f);
        }

        // The rig follows Sam at its speed once he is farther than its distance, stops at that
        // distance, follows him with the target offset, and jumps to him when he is very far.
        [Fact]
        public void CameraFollowsSamWithItsOffsetAndSpeed()
        {
            World.Level();
            // After 5 s with no zoom area the camera has settled at size 10, the size it returns
            // to later in this file.
            Engine.Run(5f);
            Assert.True(Vector3.Distance(ZoomedLocalPosition(10f), CameraFollow.mainCamera.transform.localPosition) < 0.01f);

            // Sam jumps 10 units along x; after 0.5 s the rig has moved only between 0.1 and 2
            // units, so it eases after him rather than jumping.
            Samuel.samuelTran.position = new Vector3(10f, 0f, 0f);
            Engine.Run(0.5f);
            float x = Rig().position.x;
            Assert.True(x > 0.1f && x < 2f, "x " + x);
            Engine.Run(10f);
            // After 10 s the rig rests 5 to 5.6 units from Sam, not on him: it stops at its follow
            // distance.
            Assert.InRange(Vector3.Distance(Rig().position, Samuel.samuelTran.position), 5f, 5.6f);

            // The offset moves the followed point to (10, 0, 8), and the rig again stops about 5
            // units from it.
            CameraFollow.SetTargetOffset(new Vector3(0f, 0f, 8f));
            Engine.Run(10f);
            Assert.InRange(Vector3.Distance(Rig().position, new Vector3(10f, 0f, 8f)), 5f, 5.6f);

            // At 100 units away a single step puts the rig exactly on Sam plus the offset, so the
            // offset stays in force after the jump.
            Samuel.samuelTran.position = new Vector3(100f, 0f, 0f);
            Engine.Step();
            Assert.True(Vector3.Distance(Samuel.samuelTran.position + new Vector3(0f, 0f, 8f), Rig().position) < 0.01f);
            Assert.Empty(Engine.exceptions);
        }

        // Inside a CameraZoomArea the camera takes its size and target; leaving it, the camera
        // goes back to its own size and to Sam.
        [Fact]
        public void CameraZoomAreaChangesTheCameraInsideIt()
        {
            World.Level();
            GameObject areaObject = new GameObject("ZoomArea");
            // The object stays inactive while the area is set up; Unity runs Awake and OnEnable of
            // a component added to an inactive object only on activation, so they see the assigned
            // fields.
            areaObject.SetActive(false);
            areaObject.transform.position = new Vector3(0f, 0f, 8f);
            CameraZoomArea area = areaObject.AddComponent<CameraZoomArea>();
            area.dimensions = new Vector3(6f, 4f, 6f);
            area.cameraSize = 14f;
            area.cameraTarget = World.Child(areaObject, "Target").transform;
            area.cameraTarget.localPosition = new Vector3(0f, 0f, 6f);
            areaObject.SetActive(true);
            Engine.Run(1f);
            // The area is centred at z 8, and after a second Sam is not in it.
            Assert.Null(CameraZoomArea.currentArea);

            // Walking forward by input until the area registers as current.
            Player.SetAxis("Move Vertical", 1f);
            Assert.True(Engine.RunUntil(() => CameraZoomArea.currentArea == area, 5f));
            Player.SetAxis("Move Vertical", 0f);
            // The target child sits at local (0, 0, 6), world z 14, so after 8 s the rig is more
            // than a unit ahead of Sam and the camera is at the size-14 offset, 60 units back
            // along forward.
            Assert.Same(area.cameraTarget, CameraFollow.cameraFollow.GetTarget());
            Engine.Run(8f);
            Assert.True(Vector3.Distance(ZoomedLocalPosition(14f), CameraFollow.mainCamera.transform.localPosition) < 0.01f);
            Assert.True(Rig().position.z > Samuel.samuelTran.position.z + 1f);

            // Walking back out clears currentArea, hands the target back to Sam and within 8 s
            // restores the size-10 offset.
            Player.SetAxis("Move Vertical", -1f);
            Assert.True(Engine.RunUntil(() => CameraZoomArea.currentArea == null, 6f));
            Player.SetAxis("Move Vertical", 0f);
            Assert.Same(Samuel.samuelTran, CameraFollow.cameraFollow.GetTarget());
            Engine.Run(8f);
            Assert.True(Vector3.Distance(ZoomedLocalPosition(10f), CameraFollow.mainCamera.transform.localPosition) < 0.01f);
            Assert.Empty(Engine.exceptions);
        }

        // A big shake moves the rig about for its duration and then stops; a short one is a small
        // shake; a zero range stops a shake at once.
        [Fact]
        public void CameraShakesAndStops()
        {
            World.Level();
            Engine.Run(1f);
            // Following is turned off so only the shake moves the rig.
            CameraFollow.cameraFollow.ToggleFollow(false);
            Vector3 start = Rig().position;

            // A 4-second big shake: the rig moves and keeps moving after another 0.2 s; 5.2 s in
            // it has stopped, less than a unit from where it began.
            CameraFollow.cameraFollow.BigShake(4f);
            Engine.Run(1f);
            Vector3 shaking = Rig().position;
            Assert.NotEqual(start, shaking);
            Engine.Run(0.2f);
            Assert.NotEqual(shaking, Rig().position);
            Engine.Run(4f);
            Vector3 after = Rig().position;
            Engine.Run(1f);
            Assert.Equal(after, Rig().position);
            Assert.True(Vector3.Distance(start, after) < 1f);

            // A 1-second shake is moving the rig after 0.3 s; calling again with 0 as the second
            // argument stops it within the call, and the rig then stays put.
            CameraFollow.cameraFollow.BigShake(1f);
            Engine.Run(0.3f);
            Assert.NotEqual(after, Rig().position);
            CameraFollow.cameraFollow.BigShake(1f, 0f);
            Vector3 stopped = Rig().position;
            Engine.Run(0.5f);
            Assert.Equal(stopped, Rig().position);
            Assert.Empty(Engine.exceptions);
        }

        // Switching to the table camera goes to the real world at once (the paper world is then
        // drawn into the paper) and moves the apartment camera there; switching back to the paper
        // world camera moves it back and only then returns to the paper world; the corkboard
        // camera takes the Creator's real arms along.
        [Fact]
        public void InkedRealworldSwitchesBetweenThePaperAndTheRealWorld()
        {
            World.Level();
            World.CreatorArms();
            InkedRealworld realworld = World.Apartment();
            Camera apartment = realworld.apartmentMainCamera;
            Engine.Run(0.5f);
            Assert.Equal(InkedRealworld.InkedWorlds.Paperworld, InkedRealworld.currentWorld);

            // SwitchToCamera is a coroutine, so it runs on a MonoBehaviour, here Sam's script; 0.2
            // s in, the world already counts as the real world, the apartment camera is on, and
            // the main camera renders into a texture shown on the paper mesh.
            Samuel.samuelScript.StartCoroutine(InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.Table, 1f));
            Engine.Run(0.2f);
            Assert.Equal(InkedRealworld.InkedWorlds.Realworld, InkedRealworld.currentWorld);
            Assert.True(apartment.enabled);
            Assert.NotNull(CameraFollow.mainCamera.targetTexture);
            Assert.Same(CameraFollow.mainCamera.targetTexture, realworld.paperworldPaper.GetComponent<MeshRenderer>().material.mainTexture);
            Engine.Run(2f);
            // By 2.2 s the apartment camera has reached the table camera's position.
            Assert.True(Vector3.Distance(realworld.tableCamera.transform.position, apartment.transform.position) < 0.01f);

            // Going back: 0.5 s in, the world is still the real world with motion blur on during
            // the move; 2.5 s in, the paper world is current, the apartment camera is off, the
            // main camera renders to the screen again, and the real-world arms hang under the
            // InkedRealworld object.
            Samuel.samuelScript.StartCoroutine(InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.Paperworld, 1f));
            Engine.Run(0.5f);
            Assert.Equal(InkedRealworld.InkedWorlds.Realworld, InkedRealworld.currentWorld);
            Assert.True(apartment.GetComponent<UnityStandardAssets.ImageEffects.CameraMotionBlur>().enabled);
            Engine.Run(2f);
            Assert.Equal(InkedRealworld.InkedWorlds.Paperworld, InkedRealworld.currentWorld);
            Assert.False(apartment.enabled);
            Assert.Null(CameraFollow.mainCamera.targetTexture);
            Assert.True(Vector3.Distance(realworld.paperworldCamera.transform.position, apartment.transform.position) < 0.01f);
            Assert.Same(realworld.transform, GameObject.Find("Creator Arms RealWorld").transform.parent);

            // The corkboard switch keeps the real world current, turns the blur off, parents the
            // arms to the apartment camera and turns it to within half a degree of the corkboard
            // camera.
            Samuel.samuelScript.StartCoroutine(InkedRealworld.SwitchToCamera(InkedRealworld.ApartmentCameraType.CorkBoard, 1f));
            Engine.Run(2f);
            Assert.Equal(InkedRealworld.InkedWorlds.Realworld, InkedRealworld.currentWorld);
            Assert.False(apartment.GetComponent<UnityStandardAssets.ImageEffects.CameraMotionBlur>().enabled);
            Assert.Same(apartment.transform, GameObject.Find("Creator Arms RealWorld").transform.parent);
            Assert.True(Quaternion.Angle(realworld.corkboardCamera.transform.rotation, apartment.transform.rotation) < 0.5f);
            Assert.Empty(Engine.exceptions);
        }

        // On the corkboard the apartment camera closes in on the target at its speed, and turns to
        // look at it once there.
        [Fact]
        public void CorkboardCameraFollowClosesInOnItsTarget()
        {
            World.Level();
            InkedRealworld realworld = World.Apartment();
            CorkboardCameraFollow corkboard = new GameObject("Corkboard").AddComponent<CorkboardCameraFollow>();
            // With followSpeedParam 10 the test expects 1 unit of travel a second: 0.5 units in
            // 0.5 s.
            corkboard.followSpeedParam = 10f;
            GameObject pin = new GameObject("Pin");
            pin.transform.position = new Vector3(1f, 1f, 3f);
            pin.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            Transform camera = realworld.apartmentMainCamera.transform;
            camera.position = new Vector3(1f, 1f, 1f);
            camera.rotation = Quaternion.Euler(0f, 45f, 0f);
            Engine.Run(0.5f);
            // Before a target is set and following is on, the camera stays where it was put.
            Assert.Equal(new Vector3(1f, 1f, 1f), camera.position);

            CorkboardCameraFollow.SetTargetTransform(pin.transform);
            CorkboardCameraFollow.SetIsFollowing(true);
            Engine.Run(0.5f);
            Assert.Equal(0.5f, Vector3.Distance(new Vector3(1f, 1f, 1f), camera.position), 2);
            // While closing in, the camera keeps its 45-degree yaw.
            Assert.Equal(45f, camera.eulerAngles.y, 1);

            Engine.Run(1.5f);
            // It stops 0.2 short of the pin, at z 2.8, then turns to look along +z at the pin, not
            // along the pin's own forward, which its 90-degree turn about x points down.
            Assert.True(Vector3.Distance(new Vector3(1f, 1f, 2.8f), camera.position) < 0.01f);
            Engine.Run(3f);
            Assert.True(Vector3.Angle(camera.forward, Vector3.forward) < 1f);

            // With following off, moving the pin leaves the camera at its stop point.
            CorkboardCameraFollow.SetIsFollowing(false);
            pin.transform.position = new Vector3(5f, 1f, 3f);
            Engine.Run(1f);
            Assert.True(Vector3.Distance(new Vector3(1f, 1f, 2.8f), camera.position) < 0.01f);
            Assert.Empty(Engine.exceptions);
        }

        // A LookAtCamera object keeps facing the main camera wherever the camera goes.
        [Fact]
        public void LookAtCameraFacesTheMainCamera()
        {
            World.Level();
            GameObject sign = new GameObject("Sign");
            sign.transform.position = new Vector3(3f, 1f, 3f);
            sign.AddComponent<LookAtCamera>();
            Engine.Run(0.5f);
            Vector3 toCamera = CameraFollow.mainCamera.transform.position - sign.transform.position;
            // The sign's forward, not its back, points at the camera, within half a degree.
            Assert.True(Vector3.Angle(sign.transform.forward, toCamera) < 0.5f);

            // Moving Sam 20 units away moves the camera over 5 s, and the sign turns with it.
            Samuel.samuelTran.position = new Vector3(-20f, 0f, 0f);
            Engine.Run(5f);
            toCamera = CameraFollow.mainCamera.transform.position - sign.transform.position;
            Assert.True(Vector3.Angle(sign.transform.forward, toCamera) < 0.5f);
            Assert.Empty(Engine.exceptions);
        }

        // The underground mask camera renders into the overlay at screen size, keeps to the main
        // camera's place, turn and field of view, and its Sam camera can be switched off.
        [Fact]
        public void UndergroundMaskCameraFollowsTheMainCamera()
        {
            World.Level();
            GameObject maskObject = new GameObject("UndergroundMaskCamera");
            Camera maskCamera = maskObject.AddComponent<Camera>();
            Camera samCamera = World.Child(maskObject, "SamCamera").AddComponent<Camera>();
            // The component is added after both cameras exist; the child camera is the one
            // SetSamuelVisible switches.
            UndergroundMaskCamera mask = maskObject.AddComponent<UndergroundMaskCamera>();
            mask.undergroundOverlay = new GameObject("Overlay", typeof(RectTransform)).AddComponent<RawImage>();
            // A field of view of 35 on the main camera shows up on both mask cameras after half a
            // second.
            CameraFollow.mainCamera.fieldOfView = 35f;
            Engine.Run(0.5f);

            // One render texture, as wide as the screen, is both the mask camera's target and the
            // overlay image's texture.
            Assert.Same(mask.renderTexture, maskCamera.targetTexture);
            Assert.Same(mask.renderTexture, mask.undergroundOverlay.texture);
            Assert.Equal(Screen.width, mask.renderTexture.width);
            Assert.Equal(CameraFollow.mainCamera.transform.position, maskObject.transform.position);
            Assert.Equal(CameraFollow.mainCamera.transform.rotation, maskObject.transform.rotation);
            Assert.Equal(35f, maskCamera.fieldOfView);
            Assert.Equal(35f, samCamera.fieldOfView);

            // After Sam moves and the rig follows him, the mask object is still at the main
            // camera's position.
            Samuel.samuelTran.position = new Vector3(10f, 0f, 10f);
            Engine.Run(2f);
            Assert.Equal(CameraFollow.mainCamera.transform.position, maskObject.transform.position);

            // SetSamuelVisible is static and takes effect within the call, without a step.
            UndergroundMaskCamera.SetSamuelVisible(false);
            Assert.False(samCamera.enabled);
            UndergroundMaskCamera.SetSamuelVisible(true);
            Assert.True(samCamera.enabled);
            Assert.Empty(Engine.exceptions);
        }

        // Walking into the lighthouse trigger: Sam stops, the boats hide, the camera pans to the
        // lighthouse at its size, holds, pans back, and Sam gets control and the camera back.
        [Fact]
        public void LighthouseCinematicPanShowsTheLighthouse()
        {
            World.Level();
            GameObject panObject = new GameObject("LighthousePan");
            panObject.transform.position = new Vector3(0f, 0f, 6f);
            LighthouseCinematicPan pan = panObject.AddComponent<LighthouseCinematicPan>();
            // The pan object stands at z 6 with a 4 by 2 by 4 trigger; Sam reaches it by walking
            // forward with input.
            pan.triggerDimensions = new Vector3(4f, 2f, 4f);
            pan.cameraTarget = World.Child(panObject, "Lighthouse").transform;
            pan.cameraTarget.position = new Vector3(20f, 0f, 30f);
            pan.newCameraSize = 16f;
            Renderer boat = new GameObject("Boat").AddComponent<MeshRenderer>();
            pan.boatRenderers = new[] { boat };
            Engine.Run(0.5f);

            Player.SetAxis("Move Vertical", 1f);
            Assert.True(Engine.RunUntil(() => !Samuel.samuelController.CanControl(), 5f));
            Player.SetAxis("Move Vertical", 0f);
            // On entry Sam can neither move nor draw, and the boat renderers are off.
            Assert.False(Samuel.samuelController.CanDraw());
            Assert.False(boat.enabled);
            Vector3 start = Rig().position;
            // 6.2 s after entry the rig is within half a unit of the lighthouse at (20, 0, 30);
            // 3.5 s later it is still there, with the camera at the size-16 offset, 80 units back
            // along forward.
            Engine.Run(6.2f);
            Assert.True(Vector3.Distance(pan.cameraTarget.position, Rig().position) < 0.5f);
            Engine.Run(3.5f);
            Assert.True(Vector3.Distance(pan.cameraTarget.position, Rig().position) < 0.5f);
            Assert.True(Vector3.Distance(ZoomedLocalPosition(16f), CameraFollow.mainCamera.transform.localPosition) < 0.01f);

            // Within 6 more seconds Sam regains control, the rig is back within half a unit of
            // where the pan started, drawing and the boats return, and Sam is the target again.
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 6f));
            Assert.True(Vector3.Distance(start, Rig().position) < 0.5f);
            Assert.True(Samuel.samuelController.CanDraw());
            Assert.True(boat.enabled);
            Assert.Same(Samuel.samuelTran, CameraFollow.cameraFollow.GetTarget());
            Assert.Empty(Engine.exceptions);
        }
    }
}
