/*
 * Drives the HUD and the tutorial components through a simulated level and checks what the player
 * would see. Each test builds a level with World.Level and adds the component under test with its
 * fields set by hand. It then advances time with Engine.Run or Engine.Step and reads the result
 * through object names, alpha values, activeSelf or renderer flags. The private helpers wrap the
 * repeated steps: Tap and ChooseOnWheel add the frames an input needs, Icons finds spawned copies,
 * AssertOver places an icon, and Panel builds a hidden Tutorial. Every test ends by requiring
 * Engine.exceptions to be empty, so a collected exception fails it even when every visible check
 * passes.
 */
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Inked.Tests
{
    public class HudTests : GameTest
    {
        /// <summary>
        /// GameObject.Find finds only active objects, so a missing or inactive image makes this
        /// throw a NullReferenceException instead of returning an alpha.
        /// </summary>
        private static float Alpha(string image)
        {
            return GameObject.Find(image).GetComponent<Image>().color.a;
        }

        /// <summary>
        /// Returns false both for an object that was destroyed and for one that exists but is
        /// inactive, because GameObject.Find skips inactive objects.
        /// </summary>
        private static bool Exists(string name)
        {
            return GameObject.Find(name) != null;
        }

        // A tap and the frame that sees its release.
        private static void Tap(string action, Joystick joystick = null)
        {
            World.Tap(action, joystick);
            // This step runs the frame after the tap before the caller's next check, so an
            // assertion right after Tap sees the state once the release has been handled.
            Engine.Step();
        }

        // Chooses the slot on the wheel; the slot's sketch follows the mouse for 0.1 s in all.
        private static void ChooseOnWheel(int slot)
        {
            World.ChooseOnWheel(slot);
            // 0.08 s stays under that 0.1 s, so a check made right after ChooseOnWheel still sees
            // the sketch while it follows the mouse.
            Engine.Run(0.08f);
        }

        // Chooses the slot, moves the sketch to the point and clicks Draw.
        private static void DrawAt(int slot, Vector3 world)
        {
            ChooseOnWheel(slot);
            // World.DrawAt runs straight after the 0.08 s wait, so the sketch is moved and drawn
            // within its first 0.1 s.
            World.DrawAt(world);
        }

        // The shown copies of a hint's icon prefab.
        private static GameObject[] Icons(string prefab)
        {
            // Searches every Transform instead of using GameObject.Find so that all copies are
            // returned, not just one. Unity names instantiated copies with the "(Clone)" suffix,
            // and FindObjectsOfType returns only active objects, so a hidden icon counts as
            // absent.
            return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == prefab + "(Clone)").ToArray();
        }

        // Where a hint icon stands over an object: up and 10 towards the camera.
        private static void AssertOver(GameObject icon, Vector3 position, float up)
        {
            // The expected point is the object's position raised by up, plus 10 times
            // CameraFollow.TowardsCamera at that position. For Sam with up 1.6, that is his
            // position plus (0, 1.6, 0) plus that offset. The 0.05 tolerance allows small drift
            // between frames.
            Vector3 expected = position + up * Vector3.up + 10f * CameraFollow.TowardsCamera(position);
            Assert.True(Vector3.Distance(expected, icon.transform.position) < 0.05f, "icon at " + icon.transform.position + ", expected " + expected);
        }

        // A tutorial panel: its hint as child 0, and its background, both hidden.
        private static Tutorial Panel(string name)
        {
            // The panel stays inactive while its hint child, its Tutorial component and its
            // background are set up, and becomes active only at the end. The background is placed
            // at x 790 so that the tests can check that showing and hiding leave its position
            // unchanged.
            GameObject panel = new GameObject(name, typeof(RectTransform));
            panel.SetActive(false);
            World.Child(panel, name + "Hint").SetActive(false);
            Tutorial tutorial = panel.AddComponent<Tutorial>();
            tutorial.background = new GameObject(name + "Background", typeof(RectTransform));
            tutorial.background.transform.position = new Vector3(790f, 0f, 0f);
            tutorial.background.SetActive(false);
            panel.SetActive(true);
            return tutorial;
        }

        // The HUD's saving icon, hurt overlay, fades, secret text and the count of what forbids
        // restarting from the checkpoint.
        [Fact]
        public void HudShowsIconsOverlaysFadesAndCounts()
        {
            World.Level();
            InkedUI ui = Object.FindObjectOfType<InkedUI>();
            Engine.Step();
            // The saving icon is absent after the first frame, and ToggleSavingIcon(true) makes it
            // findable at once, with no frame in between.
            Assert.False(Exists("savingIcon"));
            InkedUI.ToggleSavingIcon(true);
            Assert.True(Exists("savingIcon"));

            InkedUI.ToggleSamHurt(true);
            // SamHurt reaches full alpha within 0.2 s. After it is switched off, its alpha is
            // still between 0.3 and 0.7 at 1 s and is zero by 2.1 s, so the fade-out ends
            // somewhere between those two times.
            Engine.Run(0.2f);
            Assert.Equal(1f, Alpha("SamHurt"));
            InkedUI.ToggleSamHurt(false);
            Engine.Run(1f);
            Assert.InRange(Alpha("SamHurt"), 0.3f, 0.7f);
            Engine.Run(1.1f);
            Assert.Equal(0f, Alpha("SamHurt"));

            // The cutscene fade is read from an Image and the white fade from a Renderer's
            // material, which is why the two alphas are read in different ways. Both are full
            // after 0.6 s, and the cutscene fade is back to zero 0.6 s after it is switched off.
            InkedUI.ToggleCutsceneFade(true);
            InkedUI.ToggleWhiteFade(true);
            Engine.Run(0.6f);
            Assert.Equal(1f, Alpha("CutsceneFade"));
            Assert.Equal(1f, GameObject.Find("white fade").GetComponent<Renderer>().material.color.a);
            InkedUI.ToggleCutsceneFade(false);
            Engine.Run(0.6f);
            Assert.Equal(0f, Alpha("CutsceneFade"));

            // Only the third argument is checked. It is expected in the Text of the fourth child
            // of the secret background's first child, so reordering those children breaks this
            // lookup.
            InkedUI.SetSecretText("Title", "Subtitle", "Secret");
            InkedUI.ToggleSecret(true);
            Assert.True(ui.secretBackground.activeSelf);
            Assert.Equal("Secret", ui.secretBackground.transform.GetChild(0).GetChild(3).GetComponent<Text>().text);

            // The flag behaves as a clamped count. Two false calls need two true calls before
            // restarting is allowed again, since after one true it is still false. The third true
            // is not stored: the count does not go below zero, so the single false that follows
            // blocks restarting again.
            Assert.True(InkedUI.CanRestartCheckpoint());
            InkedUI.SetCanRestartCheckpoint(false);
            InkedUI.SetCanRestartCheckpoint(false);
            InkedUI.SetCanRestartCheckpoint(true);
            Assert.False(InkedUI.CanRestartCheckpoint());
            InkedUI.SetCanRestartCheckpoint(true);
            InkedUI.SetCanRestartCheckpoint(true);
            Assert.True(InkedUI.CanRestartCheckpoint());
            InkedUI.SetCanRestartCheckpoint(false);
            Assert.False(InkedUI.CanRestartCheckpoint());
            Assert.Empty(Engine.exceptions);
        }

        // A bird collected: the counter slides in with the count, stays 5 s and hides again.
        [Fact]
        public void SecretsCounterShowsTheCountThenHides()
        {
            World.Level();
            InkedUISecretsCounter counter = Object.FindObjectOfType<InkedUISecretsCounter>();
            GameObject go = counter.gameObject;
            // The counter's images and texts are filled with new children here, before the Step,
            // so the counter starts with every field set.
            counter.backgroundImage = World.Child(go, "Background").AddComponent<Image>();
            counter.countText = World.Child(go, "Count").AddComponent<Text>();
            counter.birdsText = World.Child(go, "Birds").AddComponent<Text>();
            counter.secretsText = World.Child(go, "Secrets").AddComponent<Text>();
            counter.birdImage = World.Child(go, "Bird").AddComponent<Image>();
            counter.secretsImage = World.Child(go, "SecretIcon").AddComponent<Image>();
            Engine.Step();

            // Two entries of penhenCollected are set but CollectPenhen is called once, and the
            // text reads 2. The shown number therefore follows the true entries, not the number of
            // calls.
            RememberGameState.gameState.penhenCollected[0] = true;
            RememberGameState.gameState.penhenCollected[4] = true;
            InkedUISecretsCounter.CollectPenhen();
            Engine.Run(1f);
            Assert.Equal("2", counter.countText.text);
            Assert.True(counter.backgroundImage.enabled && counter.birdImage.enabled && counter.countText.enabled);
            // At 7 s after CollectPenhen the count is still enabled. By 9.5 s the background, bird
            // image and count are all disabled, which leaves room for the slide in, the stay and
            // the slide out.
            Engine.Run(6f);
            Assert.True(counter.countText.enabled);
            Engine.Run(2.5f);
            Assert.False(counter.backgroundImage.enabled || counter.birdImage.enabled || counter.countText.enabled);
            Assert.Empty(Engine.exceptions);
        }

        // TutorialMovement: Sam standing still for 7 s gets the move icon, which goes 3 s after
        // he moves; a Sam who moved before does not get it.
        [Fact]
        public void MovementIconAfterSevenStillSecondsUntilSamMoves()
        {
            World.Level();
            // The tutorial is added only after this half second, so the 7 s are timed from when
            // TutorialMovement exists, not from the start of the level.
            Engine.Run(0.5f);
            GameObject icon = Engine.Prefab("MoveIcon");
            new GameObject("TutorialMovement").AddComponent<TutorialMovement>().iconPrefab = icon;
            // 6.9 s with no icon and 7.1 s with one bracket the 7 s wait.
            Engine.Run(6.9f);
            Assert.False(Exists("MoveIcon(Clone)"));
            Engine.Run(0.2f);
            Assert.True(Exists("MoveIcon(Clone)"));

            // Sam starts moving at 9.1 s. The icon is still there 2.5 s later and gone by 3.1 s,
            // and the TutorialMovement object has disappeared along with it.
            Engine.Run(2f);
            Player.SetAxis("Move Horizontal", 1f);
            Engine.Run(2.5f);
            Assert.True(Exists("MoveIcon(Clone)"));
            Engine.Run(0.6f);
            Assert.False(Exists("MoveIcon(Clone)"));
            Assert.False(Exists("TutorialMovement"));

            // A second instance is added after Sam has moved. Even after 8 s, past the 7 s wait,
            // it spawns no icon.
            new GameObject("TutorialMovement").AddComponent<TutorialMovement>().iconPrefab = icon;
            Engine.Run(8f);
            Assert.False(Exists("MoveIcon(Clone)"));
            Assert.Empty(Engine.exceptions);
        }

        // TutorialStart shows its panel after its delay, and hides it 5 s after Sam moves.
        [Fact]
        public void StartTutorialShowsUntilSamMoves()
        {
            World.Level();
            Tutorial panel = Panel("Move");
            TutorialStart start = new GameObject("TutorialStart").AddComponent<TutorialStart>();
            // Only one panel is given in tut. The checks read the static Tutorial.isActive as well
            // as the panel's hint child and its background.
            start.tut = new[] { panel };
            // The panel is inactive at 1.9 s and active at 3.4 s, so TutorialStart's delay falls
            // between the two.
            Engine.Run(1.9f);
            Assert.False(Tutorial.isActive);
            Engine.Run(1.5f);
            Assert.True(Tutorial.isActive);
            Assert.True(panel.transform.GetChild(0).gameObject.activeSelf);
            Assert.True(panel.background.activeSelf);
            // Both when shown and after hiding, the background stays where Panel put it, at x 790.
            Assert.Equal(new Vector3(790f, 0f, 0f), panel.background.transform.position);

            // Ten more seconds without movement leave it shown, so the panel waits for Sam instead
            // of timing out.
            Engine.Run(10f);
            Assert.True(Tutorial.isActive);
            Player.SetAxis("Move Vertical", 1f);
            // After Sam moves, the panel is still shown at 5.5 s. By 6.5 s the hint child and the
            // background are both off and no tutorial is active.
            Engine.Run(5.5f);
            Assert.True(panel.background.activeSelf);
            Engine.Run(1f);
            Assert.False(Tutorial.isActive);
            Assert.False(panel.transform.GetChild(0).gameObject.activeSelf);
            Assert.False(panel.background.activeSelf);
            Assert.Equal(new Vector3(790f, 0f, 0f), panel.background.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        // Hints by place: TutorialRangeHint shows its panel for its duration once Sam comes near,
        // waiting for another panel to go first; TutorialJump shows its icon while Sam is in its area.
        [Fact]
        public void PlaceHintsShowNearSam()
        {
            Samuel sam = World.Level();
            // The Other panel exists only to be shown before Sam arrives, so that the test can
            // check that the range hint waits for it.
            Tutorial other = Panel("Other");
            Tutorial panel = Panel("Range");
            TutorialRangeHint range = new GameObject("RangeHint").AddComponent<TutorialRangeHint>();
            // The range hint and the jump area share the point (10, 0, 0), so one move of Sam
            // enters both. For the first 2 s, while he is away, neither shows.
            range.transform.position = new Vector3(10f, 0f, 0f);
            range.tutorial = panel;
            range.radius = 3f;
            range.duration = 4f;
            GameObject jumpIcon = Engine.Prefab("JumpIcon");
            TutorialJump jump = new GameObject("TutorialJump").AddComponent<TutorialJump>();
            jump.transform.position = new Vector3(10f, 0f, 0f);
            jump.iconPrefab = jumpIcon;
            jump.triggerDimensions = new Vector3(4f, 4f, 4f);
            Engine.Run(2f);
            Assert.False(panel.background.activeSelf);
            Assert.False(Exists("JumpIcon(Clone)"));

            // While Other is shown, the range panel stays hidden even with Sam inside radius 3. It
            // appears within 1.5 s of other.Hide(), so the hints wait their turn instead of
            // stacking. The jump icon does not wait.
            other.Show();
            sam.transform.position = new Vector3(10f, 0.5f, 0f);
            Engine.Run(1.5f);
            Assert.True(Exists("JumpIcon(Clone)"));
            Assert.False(panel.background.activeSelf);
            other.Hide();
            Engine.Run(1.5f);
            Assert.True(panel.background.activeSelf);
            // With duration 4, the range panel is gone 5.5 s after it was seen, even though Sam is
            // still within radius 3.
            Engine.Run(5.5f);
            Assert.False(panel.background.activeSelf);

            // Back at x 0, Sam is 10 units from the jump area on x, well outside its 4-unit
            // dimensions, and its icon is gone within 0.5 s.
            sam.transform.position = new Vector3(0f, 0.5f, 0f);
            Engine.Run(0.5f);
            Assert.False(Exists("JumpIcon(Clone)"));
            Assert.Empty(Engine.exceptions);
        }

        // An extra interact icon shows its hand (the joystick picture of the layout) while Sam is in
        // its area, bobbing over the object, and hides when he leaves.
        [Fact]
        public void ExtraInteractIconShowsWhileSamIsNear()
        {
            Samuel sam = World.Level();
            // The interact icon prefab gets named children with MeshRenderers, one per picture, so
            // the test can see which ones the icon enables. joystickClassic and joystickAlt go
            // under the interactable icon, and keyboard goes under the not-interactable one.
            InteractIcon prefabIcon = InkedPrefabs.inkedPrefabs.interactIconPrefab.GetComponent<InteractIcon>();
            World.Child(prefabIcon.interactableIcon, "joystickClassic").AddComponent<MeshRenderer>();
            World.Child(prefabIcon.interactableIcon, "joystickAlt").AddComponent<MeshRenderer>();
            World.Child(prefabIcon.notInteractableIcon, "keyboard").AddComponent<MeshRenderer>();

            GameObject lever = new GameObject("Lever");
            lever.transform.position = new Vector3(5f, 0f, 0f);
            ExtraInteractIcon extra = lever.AddComponent<ExtraInteractIcon>();
            extra.triggerDimensions = new Vector3(3f, 3f, 3f);
            Engine.Run(0.5f);
            // Half a second after the lever gets ExtraInteractIcon, an InteractIcon is found tied
            // to the lever's transform through parentTran. While Sam is away, every renderer under
            // it is off.
            InteractIcon icon = Object.FindObjectOfType<InteractIcon>();
            Assert.Same(lever.transform, icon.parentTran);
            Assert.All(icon.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));

            sam.transform.position = new Vector3(5f, 0.5f, 0f);
            Engine.Run(1f);
            // Inside the area the interactable icon is active and only the joystickClassic picture
            // is enabled, not joystickAlt.
            Assert.True(icon.interactableIcon.activeSelf);
            Assert.True(icon.interactableIcon.transform.Find("joystickClassic").GetComponent<Renderer>().enabled);
            Assert.False(icon.interactableIcon.transform.Find("joystickAlt").GetComponent<Renderer>().enabled);
            // The bob is checked through height: 0.4 s after the first reading the icon stands
            // 0.05 to 0.2 higher.
            float y = icon.transform.position.y;
            Engine.Run(0.4f);
            Assert.InRange(icon.transform.position.y - y, 0.05f, 0.2f);

            // Once Sam leaves, every renderer under the icon is off again, including the
            // joystickClassic picture that was enabled.
            sam.transform.position = new Vector3(0f, 0.5f, 0f);
            Engine.Run(0.5f);
            Assert.All(icon.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
            Assert.Empty(Engine.exceptions);
        }

        // The heat of the desert and the cold of the frostland show one of 12 overlays, more of
        // them the stronger it is (13 steps from none), and none when it is gone.
        [Fact]
        public void DesertAndFrostlandOverlaysFollowTheHeatAndCold()
        {
            World.Level();
            Engine.Step();
            Transform desert = GameObject.Find("SamHurtDesert").transform;
            Transform frost = GameObject.Find("SamHurtFrostland").transform;
            // Shown lists the indices of the first 12 children that are active. Each check below
            // expects at most one of them.
            int[] Shown(Transform overlays) => Enumerable.Range(0, 12).Where(i => overlays.GetChild(i).gameObject.activeSelf).ToArray();

            // Worked values: for the desert, 0.5 shows overlay 5, 1.2 shows the last overlay, 11,
            // and 0.05 shows none. For the frost, 0.25 shows 2, 0.95 shows 11 and 0 shows none.
            // Each call replaces the overlay shown before it instead of adding to it.
            InkedUI.SetSamHurtDesert(0.5f);
            Assert.Equal(new[] { 5 }, Shown(desert));
            InkedUI.SetSamHurtDesert(1.2f);
            Assert.Equal(new[] { 11 }, Shown(desert));
            InkedUI.SetSamHurtDesert(0.05f);
            Assert.Empty(Shown(desert));

            InkedUI.SetSamHurtFrostland(0.25f);
            Assert.Equal(new[] { 2 }, Shown(frost));
            InkedUI.SetSamHurtFrostland(0.95f);
            Assert.Equal(new[] { 11 }, Shown(frost));
            InkedUI.SetSamHurtFrostland(0f);
            Assert.Empty(Shown(frost));
            Assert.Empty(Engine.exceptions);
        }

        // TutorialWheel: 12 s after the cube is unlocked on the wheel an icon stands over Sam,
        // until the player chooses an object on the wheel.
        [Fact]
        public void WheelIconTwelveSecondsAfterTheCubeIsUnlockedUntilAnObjectIsChosen()
        {
            Samuel sam = World.Level();
            // The 14 s before any unlock check that the 12 s wait does not start with the level or
            // with the tutorial itself.
            ObjectsScript objects = World.Drawing(0);
            new GameObject("TutorialWheel").AddComponent<TutorialWheel>().iconPrefab = Engine.Prefab("WheelIcon");
            Engine.Run(14f);
            Assert.Empty(Icons("WheelIcon"));

            // These three calls on slot 0 unlock the cube. The icon is still absent 11.8 s later
            // and present 0.4 s after that.
            objects.ActivateObject(0);
            objects.AddCharge(0);
            objects.ChargePlusInstant(0);
            Engine.Run(11.8f);
            Assert.Empty(Icons("WheelIcon"));
            Engine.Run(0.4f);
            // The wheel icon stands 1.6 over Sam, higher than the create icon's 1.4 and the 1.2 of
            // the rotate and cycle icons.
            AssertOver(Assert.Single(Icons("WheelIcon")), sam.transform.position, 1.6f);

            // Choosing slot 0 puts ObjectsScript into adding, removes the icon and removes the
            // TutorialWheel object, so the hint cannot come back.
            ChooseOnWheel(0);
            Assert.True(objects.IsAdding());
            Assert.Empty(Icons("WheelIcon"));
            Assert.False(Exists("TutorialWheel"));
            Assert.Empty(Engine.exceptions);
        }

        // TutorialObjectCreate: while Sam is in its area an icon follows the sketch being placed,
        // and goes when it is drawn or cancelled or Sam leaves; once the player has drawn and
        // cancelled twice under the icon, the hint is over.
        [Fact]
        public void CreateIconFollowsTheSketchUntilDrawnOrCancelledTwice()
        {
            Samuel sam = World.Level();
            // The trigger box of 10 by 4 by 10 at the origin holds Sam until the test moves him to
            // x 8, which takes him out of it.
            World.Drawing(6);
            TutorialObjectCreate create = new GameObject("TutorialObjectCreate").AddComponent<TutorialObjectCreate>();
            create.iconPrefab = Engine.Prefab("CreateIcon");
            create.triggerDimensions = new Vector3(10f, 4f, 10f);
            Engine.Run(1f);

            ChooseOnWheel(0);
            World.PointAt(new Vector3(3f, 0f, 2f));
            Engine.Run(0.3f);
            // This icon follows the sketch, standing 1.4 over the sketch's own position, not over
            // Sam.
            AssertOver(Assert.Single(Icons("CreateIcon")), Object.FindObjectOfType<Sketch>().transform.position, 1.4f);
            // This draw happens under the icon and counts toward the end. The extra Step lets the
            // draw finish before the icon is checked.
            Tap("Draw");
            Engine.Step();
            Assert.Empty(Icons("CreateIcon"));
            Engine.Run(0.5f);

            ChooseOnWheel(1);
            Assert.Single(Icons("CreateIcon"));
            // At x 8 Sam is out of the area and the icon goes within 0.2 s. The Cancel that
            // follows has no icon over it, so it is not counted.
            sam.transform.position = new Vector3(8f, 0.5f, 0f);
            Engine.Run(0.2f);
            Assert.Empty(Icons("CreateIcon"));
            Tap("Cancel");
            sam.transform.position = new Vector3(0f, 0.5f, 0f);

            // This Cancel under the icon is the first one counted. The DrawAt after it is the
            // second counted draw, yet the hint still exists, because only one counted Cancel has
            // been made.
            ChooseOnWheel(1);
            Assert.Single(Icons("CreateIcon"));
            Tap("Cancel");
            Assert.Empty(Icons("CreateIcon"));
            DrawAt(0, new Vector3(-3f, 0f, 2f));
            Assert.True(Exists("TutorialObjectCreate"));
            ChooseOnWheel(0);
            Assert.Single(Icons("CreateIcon"));
            Tap("Cancel");
            // The second Cancel under the icon ends the hint. The object is gone at once, and the
            // next choice on the wheel shows no icon.
            Assert.False(Exists("TutorialObjectCreate"));
            ChooseOnWheel(0);
            Assert.Empty(Icons("CreateIcon"));
            Assert.Empty(Engine.exceptions);
        }

        // TutorialObjectRotate (conditional): once Sam has been 10 s in its area, an icon stands
        // over a plank or ramp sketch (not a cube); rotating the sketch ends the hint.
        [Fact]
        public void RotateIconOverPlankOrRampUntilTheSketchIsRotated()
        {
            World.Level();
            World.Drawing(6);
            TutorialObjectRotate rotate = new GameObject("TutorialObjectRotate").AddComponent<TutorialObjectRotate>();
            rotate.iconPrefab = Engine.Prefab("RotateIcon");
            rotate.triggerDimensions = new Vector3(10f, 4f, 10f);
            // Trace of the 10 s: 1 s before sketching, then 0.08 s of choosing and 8 s more make
            // about 9.1 s with no icon, and 1.5 s later the icon is there.
            rotate.isConditional = true;
            Engine.Run(1f);

            ChooseOnWheel(2);
            Engine.Run(8f);
            Assert.Empty(Icons("RotateIcon"));
            Engine.Run(1.5f);
            // Slot 2 gets the icon 1.2 over the sketch. Cancel removes the icon but does not end
            // the hint.
            AssertOver(Assert.Single(Icons("RotateIcon")), Object.FindObjectOfType<Sketch>().transform.position, 1.2f);
            Tap("Cancel");
            Assert.Empty(Icons("RotateIcon"));

            // Slot 0, the cube, shows no icon even after half a second. Slot 3 shows one at once,
            // since the 10 s have already passed.
            ChooseOnWheel(0);
            Engine.Run(0.5f);
            Assert.Empty(Icons("RotateIcon"));
            Tap("Cancel");
            ChooseOnWheel(3);
            Assert.Single(Icons("RotateIcon"));

            // Rotating left removes the icon and ends the hint: choosing slot 2 again afterwards
            // shows nothing.
            Tap("RotateLeft");
            Engine.Step();
            Assert.Empty(Icons("RotateIcon"));
            Tap("Cancel");
            ChooseOnWheel(2);
            Engine.Run(0.5f);
            Assert.Empty(Icons("RotateIcon"));
            Assert.Empty(Engine.exceptions);
        }

        // TutorialObjectDelete: an icon over a drawn blue object while Sam is in its area; each
        // Cancel pressed under the icon counts, and at the needed count the hint is over.
        [Fact]
        public void DeleteIconOverABlueObjectUntilCancelledEnoughTimes()
        {
            Samuel sam = World.Level();
            World.Drawing(2);
            TutorialObjectDelete delete = new GameObject("TutorialObjectDelete").AddComponent<TutorialObjectDelete>();
            delete.iconPrefab = Engine.Prefab("DeleteIcon");
            delete.triggerDimensions = new Vector3(10f, 4f, 10f);
            // With a needed count of 2, the trace below gives one Cancel with Sam outside the
            // area, which is not counted, and then two with the icon shown.
            delete.neededDeleteCount = 2;
            Engine.Run(1f);
            Assert.Empty(Icons("DeleteIcon"));

            DrawAt(0, new Vector3(3f, 0f, 2f));
            // The drawn cube is the first child of DrawnObjects.drawnObjects, and the icon stands
            // 1.4 over it as soon as DrawAt returns.
            GameObject cube = DrawnObjects.drawnObjects.transform.GetChild(0).gameObject;
            AssertOver(Assert.Single(Icons("DeleteIcon")), cube.transform.position, 1.4f);
            sam.transform.position = new Vector3(8f, 0.5f, 0f);
            Engine.Run(0.2f);
            Assert.Empty(Icons("DeleteIcon"));
            // Sam is at x 8 with no icon shown, so this Cancel leaves the hint running and the
            // next draw brings the icon back.
            Tap("Cancel");
            Engine.Run(1f);
            sam.transform.position = new Vector3(0f, 0.5f, 0f);

            DrawAt(0, new Vector3(3f, 0f, 2f));
            Assert.Single(Icons("DeleteIcon"));
            // This is the first Cancel counted. The icon goes, and the next draw brings it back,
            // so the hint is still running.
            Tap("Cancel");
            Engine.Run(1f);
            Assert.Empty(Icons("DeleteIcon"));
            DrawAt(0, new Vector3(3f, 0f, 2f));
            Assert.Single(Icons("DeleteIcon"));
            // The second Cancel counted reaches neededDeleteCount. The tutorial object is gone at
            // once, and a later draw shows no icon.
            Tap("Cancel");
            Assert.False(Exists("TutorialObjectDelete"));
            Assert.Empty(Icons("DeleteIcon"));
            Engine.Run(1f);
            DrawAt(0, new Vector3(3f, 0f, 2f));
            Assert.Empty(Icons("DeleteIcon"));
            Assert.Empty(Engine.exceptions);
        }

        // TutorialJoystickCycle: an icon over each of the first two drawn objects while Sam is in
        // its area; an absorbed object takes its icon with it, and leaving the area takes them all.
        [Fact]
        public void CycleIconsOverTheFirstTwoDrawnObjects()
        {
            Samuel sam = World.Level();
            World.Drawing(3);
            TutorialJoystickCycle cycle = new GameObject("TutorialJoystickCycle").AddComponent<TutorialJoystickCycle>();
            cycle.iconPrefab = Engine.Prefab("CycleIcon");
            cycle.triggerDimensions = new Vector3(10f, 4f, 10f);
            Engine.Run(1f);

            DrawAt(0, new Vector3(3f, 0f, 2f));
            // Each drawn object gets an icon: one after the first draw, two after the second.
            Assert.Single(Icons("CycleIcon"));
            DrawAt(0, new Vector3(-3f, 0f, 2f));
            Transform[] drawn = { DrawnObjects.drawnObjects.transform.GetChild(0), DrawnObjects.drawnObjects.transform.GetChild(1) };
            GameObject[] icons = Icons("CycleIcon");
            Assert.Equal(2, icons.Length);
            foreach (Transform cube in drawn)
            {
                // Assert.Single over every icon requires exactly one icon at 1.2 over each object,
                // so two icons over the same object fail the test even though the count is 2.
                Assert.Single(icons, icon => Vector3.Distance(icon.transform.position, cube.position + 1.2f * Vector3.up + 10f * CameraFollow.TowardsCamera(cube.position)) < 0.05f);
            }

            // Leaving the area removes both icons, and coming back brings both back within 0.2 s,
            // so the icons follow Sam's presence and are not spawned only once.
            sam.transform.position = new Vector3(8f, 0.5f, 0f);
            Engine.Run(0.2f);
            Assert.Empty(Icons("CycleIcon"));
            sam.transform.position = new Vector3(0f, 0.5f, 0f);
            Engine.Run(0.2f);
            Assert.Equal(2, Icons("CycleIcon").Length);

            // Pointing at the first object and pressing Draw absorbs it. A second later only the
            // icon over the second object remains.
            World.PointAt(drawn[0].position);
            Tap("Draw");
            Engine.Run(1f);
            AssertOver(Assert.Single(Icons("CycleIcon")), drawn[1].position, 1.2f);
            Assert.Empty(Engine.exceptions);
        }

        // TutorialCancelSketch: near it, a sketch being placed shows its panel (once), which goes on
        // Cancel, or when Sam goes twice its radius away.
        [Fact]
        public void CancelSketchPanelWhileSketchingNearUntilCancelOrFarAway()
        {
            Samuel sam = World.Level();
            World.Drawing(3);
            // One instance stands at the origin and one at x 20, both with radius 3, so that one
            // can end through Cancel and the other through Sam walking away.
            TutorialCancelSketch here = new GameObject("CancelSketchHere").AddComponent<TutorialCancelSketch>();
            here.tutorial = Panel("CancelHere");
            here.radius = 3f;
            TutorialCancelSketch there = new GameObject("CancelSketchThere").AddComponent<TutorialCancelSketch>();
            there.transform.position = new Vector3(20f, 0f, 0f);
            there.tutorial = Panel("CancelThere");
            there.radius = 3f;
            Engine.Run(2f);
            Assert.False(Tutorial.isActive);

            ChooseOnWheel(0);
            Engine.Run(0.5f);
            // A sketch near the first instance shows its panel within 0.5 s. Cancel hides it and
            // clears Tutorial.isActive, and a second sketch near it shows nothing.
            Assert.True(here.tutorial.background.activeSelf);
            Tap("Cancel");
            Engine.Run(1.2f);
            Assert.False(here.tutorial.background.activeSelf);
            Assert.False(Tutorial.isActive);
            ChooseOnWheel(0);
            Engine.Run(1f);
            Assert.False(here.tutorial.background.activeSelf);
            Tap("Cancel");

            // At x 20 the far instance shows for a sketch. At x 15 Sam is 5 away, under twice the
            // radius of 3, so the panel stays. At x 13 he is 7 away, past 6, and it hides.
            sam.transform.position = new Vector3(20f, 0.5f, 0f);
            Engine.Run(1.5f);
            ChooseOnWheel(0);
            Engine.Run(0.5f);
            Assert.True(there.tutorial.background.activeSelf);
            sam.transform.position = new Vector3(15f, 0.5f, 0f);
            Engine.Run(1.5f);
            Assert.True(there.tutorial.background.activeSelf);
            sam.transform.position = new Vector3(13f, 0.5f, 0f);
            Engine.Run(1.2f);
            Assert.False(there.tutorial.background.activeSelf);
            Assert.Empty(Engine.exceptions);
        }

        // TutorialDelete: 1 s after Sam comes near, its first panel shows until one object is drawn
        // or a joystick cycles through the drawn objects, and goes 1 s later; with a joystick the
        // second panel follows 3 s after for 10 s, on the keyboard it does not.
        [Fact]
        public void DeletePanelsUntilAnObjectIsDrawnOrCycledThenTheJoystickOne()
        {
            Samuel sam = World.Level();
            World.Drawing(3);
            // The keyboard instance stands at the origin and the joystick one at x 20, each with
            // radius 3 and two panels. ReInput.AddJoystick is called only before the second part.
            TutorialDelete keyboard = new GameObject("DeleteKeyboard").AddComponent<TutorialDelete>();
            keyboard.tut = new[] { Panel("KeyboardFirst"), Panel("KeyboardSecond") };
            keyboard.radius = 3f;
            TutorialDelete joystick = new GameObject("DeleteJoystick").AddComponent<TutorialDelete>();
            joystick.transform.position = new Vector3(20f, 0f, 0f);
            joystick.tut = new[] { Panel("JoystickFirst"), Panel("JoystickSecond") };
            joystick.radius = 3f;
            // The first panel is hidden at 0.8 s and shown at 1.3 s, which brackets the 1 s delay.
            // It is still waiting 5 s later.
            Engine.Run(0.8f);
            Assert.False(keyboard.tut[0].background.activeSelf);
            Engine.Run(0.5f);
            Assert.True(keyboard.tut[0].background.activeSelf);
            Engine.Run(5f);
            Assert.True(keyboard.tut[0].background.activeSelf);

            // One draw ends the first panel within 2 s. With no pad added yet, the second panel
            // has not shown 5 s later and no tutorial is active.
            DrawAt(0, new Vector3(3f, 0f, 2f));
            Engine.Run(2f);
            Assert.False(keyboard.tut[0].background.activeSelf);
            Engine.Run(5f);
            Assert.False(keyboard.tut[1].background.activeSelf);
            Assert.False(Tutorial.isActive);

            // After the pad is added, Sam goes to x 20, where the joystick instance's first panel
            // shows within 2 s.
            Joystick pad = ReInput.AddJoystick();
            DrawAt(0, new Vector3(-3f, 0f, 2f));
            sam.transform.position = new Vector3(20f, 0.5f, 0f);
            Engine.Run(2f);
            Assert.True(joystick.tut[0].background.activeSelf);
            // Cycling on the pad ends the first panel. Both panels are hidden at 2.2 s, and the
            // second is shown by 5.2 s, still shown at 14.2 s and gone by 16.2 s.
            Tap("JoystickObjectCycleLeft", pad);
            Engine.Run(2.2f);
            Assert.False(joystick.tut[0].background.activeSelf);
            Assert.False(joystick.tut[1].background.activeSelf);
            Engine.Run(3f);
            Assert.True(joystick.tut[1].background.activeSelf);
            Engine.Run(9f);
            Assert.True(joystick.tut[1].background.activeSelf);
            Engine.Run(2f);
            Assert.False(joystick.tut[1].background.activeSelf);
            Assert.Empty(Engine.exceptions);
        }

        // TutorialDeleteAll: near it, its first panel shows while objects are drawn, until Cancel
        // deletes them; then its second panel shows for 7 s.
        [Fact]
        public void DeleteAllPanelUntilCancelThenTheSecondPanel()
        {
            Samuel sam = World.Level();
            World.Drawing(3);
            TutorialDeleteAll deleteAll = new GameObject("TutorialDeleteAll").AddComponent<TutorialDeleteAll>();
            deleteAll.transform.position = new Vector3(20f, 0f, 0f);
            deleteAll.tutorial1 = Panel("DeleteAllFirst");
            deleteAll.tutorial2 = Panel("DeleteAllSecond");
            deleteAll.radius = 3f;
            Engine.Run(1f);
            // Both objects are drawn while Sam is far from the tutorial at x 20, and no tutorial
            // is active yet.
            DrawAt(0, new Vector3(3f, 0f, 2f));
            DrawAt(1, new Vector3(-3f, 0f, 2f));
            Assert.False(Tutorial.isActive);

            // Near it, with objects drawn, the first panel shows within 1.5 s and stays 5 s more
            // without the second.
            sam.transform.position = new Vector3(20f, 0.5f, 0f);
            Engine.Run(1.5f);
            Assert.True(deleteAll.tutorial1.background.activeSelf);
            Engine.Run(5f);
            Assert.True(deleteAll.tutorial1.background.activeSelf);
            Assert.False(deleteAll.tutorial2.background.activeSelf);

            // After Cancel, the first panel is hidden and the second shown within 1.5 s. The
            // second is still shown at 7.5 s and gone by 10 s, after which no tutorial is active.
            Tap("Cancel");
            Engine.Run(1.5f);
            Assert.False(deleteAll.tutorial1.background.activeSelf);
            Assert.True(deleteAll.tutorial2.background.activeSelf);
            Engine.Run(6f);
            Assert.True(deleteAll.tutorial2.background.activeSelf);
            Engine.Run(2.5f);
            Assert.False(deleteAll.tutorial2.background.activeSelf);
            Assert.False(Tutorial.isActive);
            Assert.Empty(Engine.exceptions);
        }
    }
}
