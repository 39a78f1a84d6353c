using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class WaterTests : GameTest
    {
        // A pool whose water rises through the pipes when switched; its three holes are at
        // x -1, 0 and 1 in the pool's floor, and the water (on the Water layer) covers them.
        private static SwitchableWaterrise Pool(Vector3 position, int plugged)
        {
            GameObject pool = new GameObject("Pool");
            pool.SetActive(false);
            pool.transform.position = position;
            GameObject water = World.Child(pool, "Water");
            water.layer = LayerMask.NameToLayer("Water");
            water.transform.localScale = new Vector3(4f, 1f, 4f);
            water.AddComponent<BoxCollider>();
            GameObject pipes = World.Child(pool, "Pipes");
            GameObject pipes2 = World.Child(pool, "Pipes2");
            for (int i = 0; i < 3; i++)
            {
                World.Child(pipes2, "Stream" + i);
            }
            SwitchableWaterrise rise = pool.AddComponent<SwitchableWaterrise>();
            rise.waterTransform = water.transform;
            rise.pipesTransform = pipes.transform;
            rise.pipesTransform2 = pipes2.transform;
            rise.waterFinalPosition = new Vector3(0f, 2f, 0f);
            Transform[] holes = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                holes[i] = World.Child(pool, "Hole" + i).transform;
                holes[i].localPosition = new Vector3(i - 1f, 0f, 0f);
                if (i < plugged)
                {
                    GameObject cube = new GameObject("Cube");
                    cube.transform.position = holes[i].position;
                    cube.transform.localScale = 0.5f * Vector3.one;
                    cube.AddComponent<BoxCollider>();
                }
            }
            rise.cubeTransform1 = holes[0];
            rise.cubeTransform2 = holes[1];
            rise.cubeTransform3 = holes[2];
            pool.SetActive(true);
            return rise;
        }

        // The water rises all the way only when the three holes are plugged; otherwise it stays
        // a little above the bottom and drains again. (The pool stands a unit above the ground.)
        [Fact]
        public void WaterRisesFullyOnlyWithTheThreeHolesPlugged()
        {
            Samuel sam = World.Level();
            SwitchableWaterrise full = Pool(new Vector3(0f, 1f, 10f), 3);
            SwitchableWaterrise leaking = Pool(new Vector3(10f, 1f, 10f), 2);
            SwitchAreatrigger area = new GameObject("Area").AddComponent<SwitchAreatrigger>();
            area.transform.position = new Vector3(-5f, 0.5f, 0f);
            area.triggerDimensions = new Vector3(2f, 2f, 2f);
            area.switchables = new Switchable[] { full, leaking };
            Engine.Run(1f);

            sam.transform.position = new Vector3(-5f, 0.5f, 0f);
            Engine.Run(0.5f);
            sam.transform.position = Vector3.zero;
            Engine.Run(6.5f);
            Assert.Equal(2f, full.waterTransform.localPosition.y, 2);
            Assert.Equal(0.2f, leaking.waterTransform.localPosition.y, 2);
            Assert.True(full.pipesTransform2.localScale.x > 0.9f);

            Engine.Run(5f);
            Assert.InRange(leaking.waterTransform.localPosition.y, 0f, 0.01f);
            Assert.True(full.waterTransform.localPosition.y < 2f);
            Assert.Equal(new Vector3(0f, 1f, 1f), full.pipesTransform2.localScale);
            Assert.Empty(Engine.exceptions);
        }
    }
}
