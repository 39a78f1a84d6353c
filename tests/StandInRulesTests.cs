using FMODUnity;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    // The stand-in rules that the game's jobs rest on, each shown through a game script that rests on it.
    public class StandInRulesTests : GameTest
    {
        // FinalFightWhiteCircle waits WaitForSeconds(1) before it fades its circle: the wait counts
        // scaled time, so it holds through a pause and lasts two real seconds at half speed.
        [Fact]
        public void WaitForSecondsResumesAfterThatMuchScaledTimeAndNotWhilePaused()
        {
            GameObject circle = new GameObject("WhiteCircle");
            MeshRenderer circleRenderer = circle.AddComponent<MeshRenderer>();
            circleRenderer.material.color = Color.black;
            FinalFightWhiteCircle fade = new GameObject("FinalFightWhiteCircle").AddComponent<FinalFightWhiteCircle>();
            fade.whiteCircle = circle.transform;

            // At timeScale 0, five real seconds add no scaled time, so the one-second wait cannot
            // end.
            Time.timeScale = 0f;
            Engine.Run(5f);
            Assert.Equal(Color.black, circleRenderer.material.color);

            Time.timeScale = 0.5f;
            // At half speed, 1.9 real seconds are 0.95 scaled seconds, just short of the
            // one-second wait.
            Engine.Run(1.9f);
            Assert.Equal(Color.black, circleRenderer.material.color);

            // 0.2 more real seconds bring the scaled total to 1.05. That is past the wait by only
            // 0.05, so the fade has barely begun: red is already full and alpha has dropped by at
            // most a tenth.
            Engine.Run(0.2f);
            Color faded = circleRenderer.material.color;
            Assert.Equal(1f, faded.r);
            Assert.InRange(faded.a, 0.9f, 1f);
            Assert.Empty(Engine.exceptions);
        }

        // RememberTransform and RememberRigidbody save their state as JSON into the local game and
        // load it back: position, rotation and scale, mass, drag and flags come back as saved.
        [Fact]
        public void JsonUtilityRoundTripsTheRememberSaveClasses()
        {
            // A fresh local game, so ids 11 and 12 hold only the saves made below.
            Game.currentLocal = new Game();
            GameObject crate = new GameObject("Crate");
            crate.transform.position = new Vector3(1f, 2f, 3f);
            crate.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            crate.transform.localScale = new Vector3(2f, 2f, 2f);
            Rigidbody body = crate.AddComponent<Rigidbody>();
            body.mass = 5f;
            body.drag = 0.5f;
            body.isKinematic = true;
            RememberTransform rememberTransform = crate.AddComponent<RememberTransform>();
            rememberTransform.id = 11;
            RememberRigidbody rememberRigidbody = crate.AddComponent<RememberRigidbody>();
            rememberRigidbody.id = 12;

            rememberTransform.Save();
            rememberRigidbody.Save();
            // Every saved value is changed before loading, so each assertion below passes only if
            // Load put it back.
            crate.transform.position = Vector3.zero;
            crate.transform.rotation = Quaternion.identity;
            crate.transform.localScale = Vector3.one;
            body.mass = 1f;
            body.drag = 0f;
            body.isKinematic = false;
            rememberTransform.Load();
            rememberRigidbody.Load();

            // The save under id 11 is JSON text with a "position" field.
            Assert.Contains("\"position\"", Game.currentLocal.LoadObject(11));
            Assert.Equal(new Vector3(1f, 2f, 3f), crate.transform.position);
            // Compared by angle rather than equality, since a float round trip through text can
            // leave small rounding.
            Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), crate.transform.rotation) < 0.01f);
            Assert.Equal(new Vector3(2f, 2f, 2f), crate.transform.localScale);
            Assert.Equal(5f, body.mass);
            Assert.Equal(0.5f, body.drag);
            Assert.True(body.isKinematic);
        }

        // A SwitchPlate looks for objects in its trigger area with Physics.OverlapBox: a cube beside
        // the area leaves it up; the cube moved onto it presses it; moved off, the plate comes back up.
        [Fact]
        public void OverlapBoxFindsAColliderInsideItsBoxAndNotOneOutside()
        {
            GameObject plateObject = new GameObject("SwitchPlate");
            // Kept inactive while its fields are filled, so the plate's startup code runs with
            // them set.
            plateObject.SetActive(false);
            MeshRenderer plateRenderer = World.Child(plateObject, "Plate").AddComponent<MeshRenderer>();
            SwitchPlate plate = plateObject.AddComponent<SwitchPlate>();
            plate.switchables = new Switchable[0];
            plate.steps = new Transform[0];
            plate.triggerCenter = new Vector3(0f, 0.5f, 0f);
            plate.triggerDimensions = Vector3.one;
            plate.plateMeshRenderer = plateRenderer;
            plate.startMat = new Material(plateRenderer.material) { name = "Plate" };
            plate.pressedMat = new Material(plateRenderer.material) { name = "Plate pressed" };
            plateObject.SetActive(true);
            GameObject cube = new GameObject("Cube");
            cube.AddComponent<BoxCollider>();
            // At x 1.2 the cube lies beside the trigger area centred on the plate; at x 0.3 below,
            // it overlaps it.
            cube.transform.position = new Vector3(1.2f, 0.5f, 0f);

            Engine.Run(1f);
            Assert.False(plate.isSwitched);
            Assert.Equal(0f, plateRenderer.transform.position.y, 3);

            cube.transform.position = new Vector3(0.3f, 0.5f, 0f);
            Engine.Run(0.3f);
            Assert.True(plate.isSwitched);
            // Pressed, the plate mesh sits 0.1 lower.
            Assert.Equal(-0.1f, plateRenderer.transform.position.y, 3);
            Assert.StartsWith("Plate pressed", plateRenderer.material.name);

            // Moved off along z this time, so the release is shown on the other axis.
            cube.transform.position = new Vector3(0f, 0.5f, 1.2f);
            Engine.Run(0.3f);
            Assert.False(plate.isSwitched);
            Assert.Equal(0f, plateRenderer.transform.position.y, 3);
            // A renderer's material instance is named after its source with " (Instance)"
            // appended, so only the prefix is compared; "Plate (" tells the start material from
            // "Plate pressed".
            Assert.StartsWith("Plate (", plateRenderer.material.name);
            Assert.Empty(Engine.exceptions);
        }

        // Grass rustles on OnTriggerEnter (at most every half second), bends away from what stands
        // in it, and straightens on OnTriggerExit: a body that stops in it for two seconds makes one
        // rustle, and the blade stands straight again once the body has gone through.
        [Fact]
        public void ATriggerPairGetsEnterOnceAndExitOnSeparation()
        {
            // The WindManager is in the scene before the grass starts.
            new GameObject("WindManager").AddComponent<WindManager>();
            GameObject grassObject = new GameObject("Grass");
            // Inactive until its trigger collider and blade child are in place.
            grassObject.SetActive(false);
            grassObject.AddComponent<BoxCollider>().isTrigger = true;
            Transform blade = World.Child(grassObject, "Blade").transform;
            Grass grass = grassObject.AddComponent<Grass>();
            grassObject.SetActive(true);
            // The floor's top face is at y 0, under the ball.
            World.Floor(new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
            GameObject ball = new GameObject("Sphere");
            ball.transform.position = new Vector3(-3f, 0f, 0f);
            ball.AddComponent<SphereCollider>();
            Rigidbody body = ball.AddComponent<Rigidbody>();
            // One second for the ball to settle before it is pushed.
            Engine.Run(1f);

            body.velocity = new Vector3(2f, 0f, 0f);
            // From x -3 at 2 units a second, about 1.2 seconds. By x -0.6 the half-unit-radius
            // ball already reaches into the grass's unit box.
            Assert.True(Engine.RunUntil(() => ball.transform.position.x >= -0.6f, 3f));
            body.velocity = Vector3.zero;
            // Two seconds standing still is four times the half-second rustle gap, yet there is
            // still one rustle: rustles come from entering, not from staying.
            Engine.Run(2f);
            Assert.Single(RuntimeManager.oneShots, shot => shot.path == grass.grassClip);
            Assert.True(Quaternion.Angle(blade.rotation, Quaternion.identity) > 10f);

            body.velocity = new Vector3(2f, 0f, 0f);
            // At x 3 the ball is well clear of the box, so the exit has fired.
            Assert.True(Engine.RunUntil(() => ball.transform.position.x >= 3f, 3f));
            Engine.Run(1f);
            Assert.True(Quaternion.Angle(blade.rotation, Quaternion.identity) < 1f);
            // Leaving adds no rustle.
            Assert.Single(RuntimeManager.oneShots, shot => shot.path == grass.grassClip);
            Assert.Empty(Engine.exceptions);
        }
    }
}
