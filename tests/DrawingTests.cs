using System.Linq;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class DrawingTests : GameTest
    {
        // A tap and the frame that sees its release.
        private static void Tap(string action)
        {
            World.Tap(action);
            Engine.Step();
        }

        private static GameObject[] Drawn()
        {
            // Drawn objects are the children of DrawnObjects, in the order they were drawn. Later
            // tests index them by that order.
            Transform parent = DrawnObjects.drawnObjects.transform;
            return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).gameObject).ToArray();
        }

        private static bool ChargeShown(int index)
        {
            // Charge icons are the HUD's children by index, and a spent charge hides its icon.
            return Object.FindObjectOfType<InkedUICharges>().transform.GetChild(index).gameObject.activeSelf;
        }

        // With blue charges and the cube unlocked, the wheel picks the cube, its sketch snaps to the
        // grid where the mouse points, and Draw makes the cube under DrawnObjects, spends a charge
        // (the charges HUD and the wheel follow) and sends an ink projectile from the charge slot.
        [Fact]
        public void DrawingACubeSpendsABlueCharge()
        {
            World.Level();
            World.Drawing(3);
            Engine.Run(1f);
            // Three blue charges show the first three icons.
            Assert.True(ChargeShown(0) && ChargeShown(1) && ChargeShown(2));
            Assert.True(InkedUIWheel.wheel.activeNormal.GetChild(0).gameObject.activeSelf);

            World.ChooseOnWheel(0);
            Sketch sketch = Object.FindObjectOfType<Sketch>();
            Assert.NotNull(sketch);
            Assert.Equal(Sketch.SketchType.Cube, sketch.sketchType);
            Assert.True(ObjectsScript.objectsScript.IsAdding());
            // Choosing on the wheel leaves time at normal speed.
            Assert.Equal(1f, Time.timeScale);

            // The sketch snaps to whole units in x and z and half a unit up: (3.2, 0, 1.9) gives
            // (3, 0.5, 2).
            World.PointAt(new Vector3(3.2f, 0f, 1.9f));
            Engine.Run(0.3f);
            Assert.True(Vector3.Distance(new Vector3(3f, 0.5f, 2f), sketch.transform.position) < 0.05f);
            Tap("Draw");

            GameObject cube = Assert.Single(Drawn());
            Assert.Equal("BlueCube", cube.tag);
            Assert.True(Vector3.Distance(new Vector3(3f, 0.5f, 2f), cube.transform.position) < 0.05f);
            // Three given, one spent.
            Assert.Equal(2, ObjectsScript.ChargesLeft(0));
            Assert.False(ObjectsScript.objectsScript.IsAdding());
            Assert.NotEmpty(Object.FindObjectsOfType<ObjectCreationProjectile>());
            Assert.True(ChargeShown(0) && ChargeShown(1));
            Assert.False(ChargeShown(2));
            Assert.True(Object.FindObjectOfType<InkedUICharges>().transform.Find("CurrentObject").gameObject.activeSelf);
            Assert.True(Samuel.samuel.GetComponent<Animator>().GetBool("CreateObject"));

            // After a second the projectile has landed and the sketch is gone with it.
            Engine.Run(1f);
            Assert.Empty(Object.FindObjectsOfType<ObjectCreationProjectile>());
            Assert.Null(Object.FindObjectOfType<Sketch>());
            Assert.Empty(Engine.exceptions);
        }

        // No charge left, or a slot not unlocked yet: choosing it on the wheel makes no sketch.
        [Fact]
        public void NothingIsDrawnWithoutAChargeOrAnUnlockedObject()
        {
            World.Level();
            World.Drawing(1);
            Engine.Run(1f);
            // Spends the only blue charge, so the wheel slot for the cube goes dark.
            World.DrawAt(0, new Vector3(3f, 0f, 2f));
            Assert.Single(Drawn());
            Assert.Equal(0, ObjectsScript.ChargesLeft(0));
            Assert.False(InkedUIWheel.wheel.activeNormal.GetChild(0).gameObject.activeSelf);

            // Slot 1 is also a blue object, so with no blue charge left it is refused.
            World.ChooseOnWheel(1);
            Assert.Null(Object.FindObjectOfType<Sketch>());
            Assert.False(ObjectsScript.objectsScript.IsAdding());

            // A blue charge is back, but slot 4 draws with the second colour's charges and
            // World.Drawing(1) gives none of those.
            ObjectsScript.objectsScript.ChargePlusInstant(0);
            World.ChooseOnWheel(4);
            Assert.Null(Object.FindObjectOfType<Sketch>());
            // Draw with no sketch adds nothing.
            Tap("Draw");
            Engine.Run(0.5f);
            Assert.Single(Drawn());
            Assert.Empty(Engine.exceptions);
        }

        // Ground tagged NoDrawing refuses the sketch (the forbidden icon shows and Draw does
        // nothing), as does Sam himself; a sketch over another object is lifted on top of it.
        [Fact]
        public void ForbiddenGroundRefusesTheSketch()
        {
            World.Level();
            World.Drawing(3);
            // A thin slab just above the ground, so the pointer at x = 4 lands on it rather than
            // on the floor.
            GameObject noDrawing = World.Floor(new Vector3(4f, 0.01f, 0f), new Vector3(2f, 0.02f, 2f));
            noDrawing.tag = "NoDrawing";
            Engine.Run(1f);

            World.DrawAt(0, new Vector3(4f, 0f, 0f));
            Assert.Empty(Drawn());
            // A refused Draw spends nothing.
            Assert.Equal(3, ObjectsScript.ChargesLeft(0));
            Assert.True(Object.FindObjectOfType<forbidden>().gameObject.activeSelf);

            // Pointing at Sam lifts the sketch onto him, above 0.9, yet Draw still refuses it.
            World.PointAt(Samuel.samuelTran.position);
            Engine.Run(0.3f);
            Tap("Draw");
            Assert.Empty(Drawn());
            Assert.True(Object.FindObjectOfType<Sketch>().transform.position.y > 0.9f);

            GameObject block = new GameObject("Block");
            // The block's centre is at 0.5 and its top at 1, so a cube resting on it has its
            // centre at 1.5. The check allows 0.01 of slack.
            block.transform.position = new Vector3(-3f, 0.5f, 2f);
            block.AddComponent<BoxCollider>();
            World.PointAt(new Vector3(-3f, 0f, 2f));
            Engine.Run(0.3f);
            // FindObjectOfType skips inactive objects, so null means no forbidden icon is showing.
            Assert.Null(Object.FindObjectOfType<forbidden>());
            Tap("Draw");
            GameObject cube = Assert.Single(Drawn());
            Assert.True(cube.transform.position.y > 1.49f, "on top " + cube.transform.position.y);
            Assert.Empty(Engine.exceptions);
        }

        // Cancel deletes every drawn object and gives all charges back; clicking one drawn object
        // absorbs just that one and gives its charge back.
        [Fact]
        public void CancelDeletesEveryDrawnObjectAndAbsorbingOneGivesItsChargeBack()
        {
            World.Level();
            World.Drawing(3, 1);
            // Unlocks slot 4, the blower, which spends the second colour's charge.
            ObjectsScript.objectsScript.haveBlower = true;
            Engine.Run(1f);
            World.DrawAt(0, new Vector3(3f, 0f, 2f));
            World.DrawAt(1, new Vector3(-3f, 0f, 2f));
            World.DrawAt(4, new Vector3(0f, 0f, 4f));
            Assert.Equal(3, Drawn().Length);
            // Blue: 3 given, two spent. Second colour: 1 given, the blower spent it.
            Assert.Equal(1, ObjectsScript.ChargesLeft(0));
            Assert.Equal(0, ObjectsScript.ChargesLeft(1));

            // Draw while pointing at a drawn cube absorbs it. The charge comes back at once, the
            // object only within the second that follows.
            World.PointAt(new Vector3(3f, 0.5f, 2f));
            Tap("Draw");
            Assert.Equal(2, ObjectsScript.ChargesLeft(0));
            Engine.Run(1f);
            Assert.Equal(2, Drawn().Length);

            // Cancel gives every charge back at once and removes the objects afterwards. Four
            // charges in all light four icons.
            Tap("Cancel");
            Assert.Equal(3, ObjectsScript.ChargesLeft(0));
            Assert.Equal(1, ObjectsScript.ChargesLeft(1));
            Engine.Run(1f);
            Assert.Empty(Drawn());
            Assert.True(ChargeShown(0) && ChargeShown(1) && ChargeShown(2) && ChargeShown(3));
            Assert.Empty(Engine.exceptions);
        }

        // A blower keeps the quarter turn the sketch was rotated to.
        [Fact]
        public void TheSketchRotationIsDrawnIntoTheBlower()
        {
            World.Level();
            World.Drawing(0, 1);
            Engine.Run(1f);
            World.ChooseOnWheel(4);
            Engine.Step();
            Sketch sketch = Object.FindObjectOfType<Sketch>();
            // The sketch starts at 180 degrees, and RotateLeft turns it a quarter to 90.
            Assert.Equal(180f, sketch.transform.eulerAngles.y, 1);
            Tap("RotateLeft");
            Assert.Equal(90f, sketch.transform.eulerAngles.y, 1);
            World.PointAt(new Vector3(2f, 0f, 2f));
            Engine.Run(0.3f);
            Tap("Draw");

            Blower blower = Assert.Single(Drawn()).GetComponent<Blower>();
            // The 90-degree turn is kept as blowerRotation 1.
            Assert.Equal(1, blower.blowerRotation);
            Assert.Equal(90f, blower.transform.eulerAngles.y, 1);
            Assert.Equal(0, ObjectsScript.ChargesLeft(1));
            Assert.Empty(Engine.exceptions);
        }

        // Drawn objects give their charge back by themselves: a blue object and a blower when
        // they go off screen, a fire when it has burnt out.
        [Fact]
        public void DrawnObjectsGiveTheirChargeBackOffScreenOrWhenBurntOut()
        {
            World.Level();
            // One charge of each of three colours: blue for slot 0, the second colour for slot 4
            // and the third for slot 5, the fire.
            World.Drawing(1, 1, 1);
            Engine.Run(1f);
            World.DrawAt(0, new Vector3(3f, 0f, 2f));
            World.DrawAt(4, new Vector3(-3f, 0f, 2f));
            World.DrawAt(5, new Vector3(0f, 0f, 4f));
            Assert.Equal(new[] { 0, 0, 0 }, new[] { ObjectsScript.ChargesLeft(0), ObjectsScript.ChargesLeft(1), ObjectsScript.ChargesLeft(2) });
            GameObject[] drawn = Drawn();

            // On screen nothing comes back, however long it stays.
            Engine.Run(2f);
            Assert.Equal(3, Drawn().Length);
            // Three hundred units back puts them off screen. The fire, drawn[2], stays put and
            // returns its charge only when burnt out.
            drawn[0].transform.position = new Vector3(0f, 0.5f, -300f);
            drawn[1].transform.position = new Vector3(0f, 0.5f, -300f);
            Engine.Run(1f);
            Assert.Equal(1, ObjectsScript.ChargesLeft(0));
            Assert.Equal(1, ObjectsScript.ChargesLeft(1));
            Assert.Single(Drawn());

            Assert.True(Engine.RunUntil(() => ObjectsScript.ChargesLeft(2) == 1, 6f));
            Assert.Empty(Drawn());
            Assert.Empty(Engine.exceptions);
        }

        // With a black charge the fire slot draws the real fire and the turbine slot the real
        // wind, each spending the black charge too; at the end of their life they give their
        // colour's charge back (the black one is spent).
        [Fact]
        public void RealFireAndRealWindGiveTheirChargeBackAtTheEndOfTheirLife()
        {
            World.Level();
            ObjectsScript objects = World.Drawing(0, 1, 1);
            objects.haveTurbine = true;
            // ChargesLeft(3) counts the black charges.
            objects.haveBlackCharges = 1;
            Engine.Run(1f);
            // With a black charge, slot 5 draws the real fire and spends both its colour's charge
            // and the black one.
            World.DrawAt(5, new Vector3(3f, 0f, 2f));
            DrawnRealFire realFire = Assert.Single(Drawn()).GetComponent<DrawnRealFire>();
            Assert.Equal(0, ObjectsScript.ChargesLeft(2));
            Assert.Equal(0, ObjectsScript.ChargesLeft(3));
            Engine.Run(1.1f);
            Assert.True(realFire.IsActionDone());
            Assert.True(realFire.realFireParent.activeSelf);

            // A black charge back, so slot 4 draws the real wind rather than a blower.
            objects.ChargePlusInstant(3);
            World.DrawAt(4, new Vector3(-3f, 0f, 2f));
            // Second child, drawn after the fire.
            GameObject wind = Drawn()[1];
            Assert.NotNull(wind.GetComponent<DrawnRealWind>());
            Assert.Equal(0, ObjectsScript.ChargesLeft(1));
            Assert.Equal(0, ObjectsScript.ChargesLeft(3));

            Assert.True(Engine.RunUntil(() => ObjectsScript.ChargesLeft(2) == 1, 8f));
            Assert.True(realFire == null);
            Assert.True(Engine.RunUntil(() => ObjectsScript.ChargesLeft(1) == 1, 6f));
            // The object goes a frame after its charge comes back, hence the step before the null
            // check.
            Engine.Step();
            Assert.True(wind == null);
            // The black charge spent on the wind never comes back.
            Assert.Equal(0, ObjectsScript.ChargesLeft(3));
            Assert.Empty(Engine.exceptions);
        }

        // ColliderOffWhenDrawing turns its collider off while one of its object types is being
        // sketched, and back on once it is drawn; other sketches leave it on. With no types listed
        // it is off while anything is sketched.
        [Fact]
        public void ColliderOffWhenDrawingTheListedObjects()
        {
            World.Level();
            World.Drawing(3);
            Collider collider = Wall(new Vector3(-5f, 1f, 0f), new[] { Sketch.SketchType.Cube });
            // An empty list means off for any sketch at all.
            Collider anyDrawing = Wall(new Vector3(-5f, 1f, 6f), new Sketch.SketchType[0]);
            Engine.Run(1f);
            Assert.True(anyDrawing.enabled);

            World.ChooseOnWheel(0);
            // The collider follows the sketch a frame later, so each check waits one step.
            Engine.Step();
            Assert.False(collider.enabled);
            World.PointAt(new Vector3(3f, 0f, 2f));
            Engine.Run(0.3f);
            Tap("Draw");
            Engine.Step();
            Assert.True(collider.enabled);
            Assert.True(anyDrawing.enabled);

            // Slot 1 is not a cube: the cube-only wall stays on and the any-sketch wall goes off.
            World.ChooseOnWheel(1);
            Engine.Step();
            Assert.True(ObjectsScript.objectsScript.IsAdding());
            Assert.True(collider.enabled);
            Assert.False(anyDrawing.enabled);
            Assert.Empty(Engine.exceptions);
        }

        private static Collider Wall(Vector3 position, Sketch.SketchType[] objectTypes)
        {
            GameObject wall = new GameObject("Wall");
            wall.transform.position = position;
            Collider collider = wall.AddComponent<BoxCollider>();
            wall.AddComponent<ColliderOffWhenDrawing>().objectTypes = objectTypes;
            return collider;
        }
    }
}
