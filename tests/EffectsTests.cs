using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class EffectsTests : GameTest
    {
        // A crashed bus waits, then dissolves (its material's _Level runs from where it was to 1
        // over a second, through InkedUtils.Dissolve) and is removed.
        [Fact]
        public void ACrashedBusDissolvesOverTimeAndIsRemoved()
        {
            World.Level();
            GameObject busObject = new GameObject("Bus");
            busObject.AddComponent<Rigidbody>();
            Renderer body = World.Child(busObject, "Body").AddComponent<MeshRenderer>();
            body.material.SetFloat("_Level", 0f);
            Bus bus = busObject.AddComponent<Bus>();

            bus.BusCrash();
            Engine.Run(2.9f);
            Assert.Equal(0f, body.material.GetFloat("_Level"));
            Engine.Run(0.6f);
            float level = body.material.GetFloat("_Level");
            Assert.True(level > 0.2f && level < 0.8f);
            Assert.True(Engine.RunUntil(() => busObject == null, 1f));
            Assert.Equal(1f, body.material.GetFloat("_Level"));
            Assert.Empty(Engine.exceptions);
        }

        // A footprint grows to its full size while fading out, then is removed.
        [Fact]
        public void FootprintGrowsAndFadesOut()
        {
            World.Level();
            GameObject footprint = new GameObject("Footprint");
            footprint.SetActive(false);
            World.Child(footprint, "Left").AddComponent<MeshRenderer>();
            World.Child(footprint, "Right").AddComponent<MeshRenderer>();
            Texture print = new RenderTexture(4, 4, 0);
            footprint.AddComponent<FootstepFade>().footstepTextures = new[] { print };
            footprint.SetActive(true);

            Engine.Run(0.3f);
            Material shown = footprint.transform.GetChild(0).GetComponent<MeshRenderer>().material;
            Assert.Same(print, shown.mainTexture);
            Assert.Equal(0.15f, footprint.transform.localScale.x, 1);
            Assert.Equal(0.5f, shown.color.a, 1);
            Assert.True(Engine.RunUntil(() => footprint == null, 0.5f));
            Assert.Empty(Engine.exceptions);
        }

        // A gear turns with what it drives only while that moves, one way going up and the other
        // going down.
        [Fact]
        public void RotatingGearTurnsOnlyWhileItsLoadMoves()
        {
            World.Level();
            Transform lift = new GameObject("Lift").transform;
            RotatingGear gear = new GameObject("Gear").AddComponent<RotatingGear>();
            gear.movingTransform = lift;
            gear.rotationDirection = new Vector3(0f, 0f, 90f);

            Engine.Run(0.5f);
            Assert.Equal(Quaternion.identity, gear.transform.rotation);

            for (int i = 0; i < 25; i++)
            {
                lift.position += 0.02f * Vector3.up;
                Engine.Step();
            }
            Assert.Equal(45f, gear.transform.eulerAngles.z, 0);
            Engine.Run(0.5f);
            Assert.Equal(45f, gear.transform.eulerAngles.z, 0);

            for (int i = 0; i < 25; i++)
            {
                lift.position += 0.02f * Vector3.down;
                Engine.Step();
            }
            Assert.True(Quaternion.Angle(Quaternion.identity, gear.transform.rotation) < 1f);
            Assert.Empty(Engine.exceptions);
        }
    }
}
