using Rewired;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class InputTests : GameTest
    {
        /// <summary>
        /// Both axes are set for the given joystick, or the keyboard when null, and one frame
        /// passes so InkedInput reads them.
        /// </summary>
        private static Vector2 MoveWith(float x, float y, Joystick joystick = null)
        {
            Player.SetAxis("Move Horizontal", x, joystick);
            Player.SetAxis("Move Vertical", y, joystick);
            Engine.Step();
            return InkedInput.GetMoveDirection();
        }

        private static void AssertNear(Vector2 expected, Vector2 actual)
        {
            Assert.True(Vector2.Distance(expected, actual) < 0.001f, "expected " + expected + ", got " + actual);
        }

        // Sam moves along the camera's view: "up" is the camera's forward on the ground.
        [Fact]
        public void SamMovesRelativeToTheCamera()
        {
            Samuel sam = World.Level();
            // At a yaw of 90° the camera's forward is +x and its right is -z, so "up" should move
            // Sam along +x and "right" along -z.
            CameraFollow.cameraFollow.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            Engine.Run(0.5f);

            Player.SetAxis("Move Vertical", 1f);
            Engine.Run(1f);
            Assert.True(sam.transform.position.x > 1f, "moved to " + sam.transform.position);
            Assert.InRange(sam.transform.position.z, -0.2f, 0.2f);

            Player.SetAxis("Move Vertical", 0f);
            // Sam stands for 1 s first so the sideways move is measured from rest.
            Engine.Run(1f);
            Vector3 stopped = sam.transform.position;
            Player.SetAxis("Move Horizontal", 1f);
            Engine.Run(1f);
            Assert.True(sam.transform.position.z < stopped.z - 1f, "moved to " + sam.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        // The stick snaps to eight directions at a walk or a run; a small tilt is no move; the
        // alternate keyboard layout turns the keys by an eighth, for the keyboard only.
        [Fact]
        public void MoveDirectionSnapsToEightDirections()
        {
            World.Level();
            // The joystick is added and one frame passes, but MoveWith uses it only when given it.
            Joystick joystick = ReInput.AddJoystick();
            Engine.Step();

            // 0.05 is under the dead zone and gives no move; 0.5 gives a walk of length 0.5; (1,
            // 0.3) and (0.1, -1) snap to the nearest of the eight directions.
            AssertNear(Vector2.zero, MoveWith(0.05f, 0f));
            AssertNear(new Vector2(0.5f, 0f), MoveWith(0.5f, 0f));
            AssertNear(new Vector2(1f, 0f), MoveWith(1f, 0.3f));
            AssertNear(new Vector2(0.7f, 0.7f), MoveWith(0.7f, 0.7f));
            AssertNear(new Vector2(-0.7f, -0.7f), MoveWith(-0.7f, -0.7f));
            AssertNear(new Vector2(0f, -1f), MoveWith(0.1f, -1f));

            // The alternate layout turns keyboard input an eighth clockwise: up becomes (0.7, 0.7)
            // and right becomes (0.7, -0.7). The joystick's up stays up.
            RememberGameSettings.gameSettings.useClassicKeyboardLayout = false;
            AssertNear(new Vector2(0.7f, 0.7f), MoveWith(0f, 1f));
            AssertNear(new Vector2(0.7f, -0.7f), MoveWith(1f, 0f));
            AssertNear(new Vector2(0f, 1f), MoveWith(0f, 1f, joystick));
            Assert.Empty(Engine.exceptions);
        }

        // Button actions are down for the one frame they are pressed in, Walk and Jump are held,
        // and Interact is not seen again in a frame where something already took it.
        [Fact]
        public void ButtonActionsAreDownForOneFrame()
        {
            World.Level();
            Engine.Step();
            foreach (string action in new[] { "Draw", "Cancel", "Interact", "Jump", "Pause", "UICancel" })
            {
                Player.Press(action);
            }
            Player.Press("Walk");
            Player.SetAxis("UIVertical", -1f);
            Engine.Step();
            Assert.True(InkedInput.DrawButtonDown() && InkedInput.CancelButtonDown() && InkedInput.JumpButtonDown()
                && InkedInput.PauseButtonDown() && InkedInput.UICancelButtonDown() && InkedInput.UIButtonDown());
            Assert.True(InkedInput.InteractButtonDown());
            // Once something has taken Interact this frame, InteractButtonDown is false for the
            // rest of it.
            InkedInput.interactedThisFrame = true;
            Assert.False(InkedInput.InteractButtonDown());

            // The next frame, every "down" is false though the buttons are still pressed, while
            // Walk and Jump read as held until released.
            Engine.Step();
            Assert.False(InkedInput.DrawButtonDown() || InkedInput.CancelButtonDown() || InkedInput.JumpButtonDown()
                || InkedInput.PauseButtonDown() || InkedInput.UICancelButtonDown() || InkedInput.UIButtonDown() || InkedInput.InteractButtonDown());
            Assert.True(InkedInput.JumpButtonHold());
            Assert.True(InkedInput.WalkButton());

            Player.Release("Walk");
            Player.Release("Jump");
            Engine.Step();
            Assert.False(InkedInput.WalkButton() || InkedInput.JumpButtonHold());
            Assert.Empty(Engine.exceptions);
        }

        // The wheel opens with its button or its stick (not while an object is being placed), and
        // the stick or the mouse picks its slot.
        [Fact]
        public void WheelOpensAndPicksASlot()
        {
            World.Level();
            Joystick joystick = ReInput.AddJoystick();
            Engine.Step();
            Assert.False(InkedInput.WheelActive());

            Player.Press("WheelOn");
            Engine.Step();
            Assert.True(InkedInput.WheelActive());
            Player.Release("WheelOn");

            Player.SetAxis("Wheel Vertical", 1f, joystick);
            Engine.Step();
            Assert.True(InkedInput.WheelActive());
            // (960, 540) is the wheel's centre on screen; the stick up hovers slot 0, down slot 3.
            Assert.Equal(0, InkedInput.hoverIndex(new Vector3(960f, 540f, 0f)));
            Player.SetAxis("Wheel Vertical", -1f, joystick);
            Engine.Step();
            Assert.Equal(3, InkedInput.hoverIndex(new Vector3(960f, 540f, 0f)));
            Player.SetAxis("Wheel Vertical", 0f, joystick);

            // the mouse, after a key: above the wheel's centre is slot 0, close to it nothing
            Player.Press("Draw");
            Input.mousePosition = new Vector3(960f, 700f, 0f);
            Engine.Step();
            Assert.Equal(0, InkedInput.hoverIndex(new Vector3(960f, 540f, 0f)));
            // About 2.8 px from the centre is too close to pick any slot, which gives -1.
            Input.mousePosition = new Vector3(962f, 542f, 0f);
            Assert.Equal(-1, InkedInput.hoverIndex(new Vector3(960f, 540f, 0f)));
            Assert.Empty(Engine.exceptions);
        }

        // The last device used decides keyboard or joystick; a joystick gets the classic layout map
        // with the alternate one loaded but off, and vibrates only when the settings allow it.
        [Fact]
        public void JoystickVibratesOnlyWhenAllowed()
        {
            Samuel sam = World.Level();
            Joystick joystick = ReInput.AddJoystick();
            Engine.Step();
            Player.ControllerHelper.MapHelper maps = ReInput.players.GetPlayer(0).controllers.maps;
            // Layout 0 is the classic map and is on; layout 2 is the alternate one and is loaded
            // but off.
            Assert.True(maps.GetMap(ControllerType.Joystick, joystick.id, 0, 0).enabled);
            Assert.False(maps.GetMap(ControllerType.Joystick, joystick.id, 0, 2).enabled);
            Assert.True(InkedInput.IsKeyboard());

            // not in the first 3 s of a level
            Player.Press("Jump", joystick);
            Engine.Step();
            Assert.False(InkedInput.IsKeyboard());
            InkedInput.VibrateJoystick(sam, 0.8f);
            Engine.Step();
            Assert.Equal(0f, joystick.GetVibration(0));

            Engine.Run(3f);
            Assert.Equal(0.8f, joystick.GetVibration(0));
            Assert.Equal(0.8f, joystick.GetVibration(1));

            // Turning vibration off in the settings stops it on the next frame.
            RememberGameSettings.gameSettings.useVibration = false;
            Engine.Step();
            Assert.Equal(0f, joystick.GetVibration(0));
            RememberGameSettings.gameSettings.useVibration = true;

            Player.Press("Draw");
            Engine.Step();
            Assert.True(InkedInput.IsKeyboard());
            Assert.Equal(0f, joystick.GetVibration(0));

            // a timed vibration stops by itself
            Player.Press("Draw", joystick);
            InkedInput.VibrateJoystick(sam, 0.5f, 1f);
            Engine.Step();
            Engine.Step();
            Assert.Equal(0.5f, joystick.GetVibration(0));
            Engine.Run(1.1f);
            Assert.Equal(0f, joystick.GetVibration(0));
            Assert.Empty(Engine.exceptions);
        }
    }
}
