using System.Linq;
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
            // Starts fully shown, at 0, so any rise is the dissolve.
            body.material.SetFloat("_Level", 0f);
            Bus bus = busObject.AddComponent<Bus>();

            bus.BusCrash();
            // Still 0 at 2.9 s, part way at 3.5 s: the wait ends between those times and the
            // dissolve then takes a second to reach 1.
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
            // Kept inactive while set up, so FootstepFade starts only once its textures and
            // children are in place.
            footprint.SetActive(false);
            World.Child(footprint, "Left").AddComponent<MeshRenderer>();
            World.Child(footprint, "Right").AddComponent<MeshRenderer>();
            Texture print = new RenderTexture(4, 4, 0);
            footprint.AddComponent<FootstepFade>().footstepTextures = new[] { print };
            footprint.SetActive(true);

            Engine.Run(0.3f);
            Material shown = footprint.transform.GetChild(0).GetComponent<MeshRenderer>().material;
            Assert.Same(print, shown.mainTexture);
            // At 0.3 s it is half faded, and it is removed within a further half second.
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
            // Moving the lift 0.5 unit (25 steps of 0.02) turns the gear 45 degrees, that is 90
            // degrees per unit moved.
            gear.rotationDirection = new Vector3(0f, 0f, 90f);

            Engine.Run(0.5f);
            Assert.Equal(Quaternion.identity, gear.transform.rotation);

            for (int i = 0; i < 25; i++)
            {
                lift.position += 0.02f * Vector3.up;
                Engine.Step();
            }
            Assert.Equal(45f, gear.transform.eulerAngles.z, 0);
            // With the lift still, the gear holds its angle.
            Engine.Run(0.5f);
            Assert.Equal(45f, gear.transform.eulerAngles.z, 0);

            for (int i = 0; i < 25; i++)
            {
                // Moving the same distance down turns it back to where it started.
                lift.position += 0.02f * Vector3.down;
                Engine.Step();
            }
            Assert.True(Quaternion.Angle(Quaternion.identity, gear.transform.rotation) < 1f);
            Assert.Empty(Engine.exceptions);
        }

        private static Texture[] Frames(int count)
        {
            Texture[] frames = new Texture[count];
            for (int i = 0; i < count; i++)
            {
                // Separate textures, so Assert.Same can tell the frames apart.
                frames[i] = new RenderTexture(16, 16, 0);
            }
            return frames;
        }

        // Sam's lines boil: his body, hat and pen show the next frame of their textures every
        // tenth of a second, in turn; the black ink monolith swaps in the black frames and colour.
        [Fact]
        public void SamsLinesBoilThroughTheirFramesAndTurnBlack()
        {
            Samuel sam = World.Level();
            SamMorph morph = sam.GetComponent<SamMorph>();
            morph.samBlueBody = Frames(3);
            morph.samBlueHat = Frames(3);
            morph.samBluePen = Frames(3);
            morph.samBlackBody = Frames(3);
            morph.samBlackHat = Frames(3);
            morph.samBlackPen = Frames(3);
            morph.samBlackColor = Color.black;
            morph.SetTex(SamMorph.SamTextureType.BLUE);
            Material body = morph.samBody.GetComponent<SkinnedMeshRenderer>().material;
            Material hat = morph.samHat.GetComponent<MeshRenderer>().material;

            // The first frame after SetTex already shows frame 1, and every tenth of a second the
            // next, wrapping from 2 back to 0.
            Engine.Step();
            Assert.Same(morph.samBlueBody[1], body.mainTexture);
            Assert.Same(morph.samBlueHat[1], hat.mainTexture);
            Engine.Run(0.12f);
            Assert.Same(morph.samBlueBody[2], body.mainTexture);
            Engine.Run(0.12f);
            Assert.Same(morph.samBlueBody[0], body.mainTexture);

            // The frame count carries on from the blue frames: after 0 comes black frame 1.
            morph.SetTex(SamMorph.SamTextureType.BLACK);
            Engine.Run(0.12f);
            Assert.Same(morph.samBlackBody[1], body.mainTexture);
            Assert.Same(morph.samBlackPen[1], morph.samPen.GetComponent<MeshRenderer>().material.mainTexture);
            // The black colour is applied to the hat along with the black frames.
            Assert.Equal(Color.black, hat.color);
            Assert.Empty(Engine.exceptions);
        }

        // Near an ink stain Sam's steps leave ink splatters (not in the first five seconds of the
        // level): one of the splatter's looks, fading out over about three seconds and removed;
        // five seconds away from the stain, his steps leave none.
        [Fact]
        public void InkStainMakesFootstepsLeaveFadingSplatters()
        {
            Samuel sam = World.Level();
            GameObject splatter = InkedPrefabs.inkedPrefabs.footstepSplatterPrefab;
            for (int i = 0; i < 3; i++)
            {
                // All looks start hidden, and a splatter turns on exactly one of them.
                World.Child(splatter, "Splatter" + i).AddComponent<MeshRenderer>().enabled = false;
            }
            splatter.AddComponent<FootstepSplatterFade>();
            GameObject foot = World.Child(sam.gameObject, "Foot");
            foot.AddComponent<BoxCollider>().isTrigger = true;
            foot.AddComponent<Footsteps>().footstep = Engine.Prefab("Footprint");
            InkStain stain = new GameObject("InkStain").AddComponent<InkStain>();
            stain.inkStainShape = InkStainShape.Sphere;
            stain.distance = 3f;
            System.Func<FootstepSplatterFade[]> splatters = Object.FindObjectsOfType<FootstepSplatterFade>;
            // Lifting the foot a unit and setting it down again makes the trigger leave and
            // re-enter the ground: one step.
            System.Action step = () =>
            {
                foot.transform.localPosition = new Vector3(0f, 1f, 0f);
                Engine.Step();
                foot.transform.localPosition = Vector3.zero;
                Engine.Step();
            };

            // A step at about 1 s, inside the first five seconds, leaves no splatter.
            Engine.Run(1f);
            step();
            Assert.Empty(splatters());
            // The next step comes after 5.5 s have passed.
            Engine.Run(4.5f);
            step();
            GameObject left = Assert.Single(splatters()).gameObject;
            Renderer shown = Assert.Single(left.GetComponentsInChildren<MeshRenderer>(), r => r.enabled);
            Engine.Run(1.5f);
            // Half faded after 1.5 s, and removed within 2 s more: about three seconds in all.
            Assert.Equal(0.5f, shown.material.color.a, 1);
            Assert.True(Engine.RunUntil(() => left == null, 2f));

            // Ten units away, well beyond the stain's distance of 3.
            sam.transform.position = new Vector3(10f, 0.5f, 0f);
            Engine.Run(5f);
            step();
            Assert.Empty(splatters());
            Assert.Empty(Engine.exceptions);
        }

        // The parallax of the paper world: an object turns (and a real-world object's copy moves)
        // by its diagonal distance from the camera, in proportion up to 20 units, then no further.
        [Fact]
        public void ParallaxObjectsTurnWithTheirDistanceFromTheCameraUpToALimit()
        {
            World.Level();
            Engine.Run(1f);
            Vector3 camera = CameraFollow.cameraFollow.transform.position;
            PrologueWorldmap near = new GameObject("Worldmap").AddComponent<PrologueWorldmap>();
            // At (5, 0, 5) from the camera: x + z = 10 and x - z = 0.
            near.transform.position = camera + new Vector3(5f, 0f, 5f);
            near.maxRotX = new Vector3(0f, 0f, 10f);
            near.maxRotZ = new Vector3(10f, 0f, 0f);
            GameObject far = new GameObject("RealWorldObject");
            // At (40, 0, 0): both x + z and x - z are 40, beyond the 20 limit, so both turns are
            // full: -10 and -10.
            far.transform.position = camera + new Vector3(40f, 0f, 0f);
            far.AddComponent<MeshFilter>();
            far.AddComponent<MeshRenderer>();
            RealWorldObject real = far.AddComponent<RealWorldObject>();
            real.maxRotX = new Vector3(0f, 0f, 10f);
            real.maxRotZ = new Vector3(10f, 0f, 0f);
            real.maxPosX = new Vector3(1f, 0f, 0f);
            real.maxPosZ = new Vector3(0f, 0f, 2f);

            Engine.Step();
            // x + z = 10 is half way to the limit; x - z = 0 turns nothing
            Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 0f, -5f), near.transform.rotation) < 0.1f);
            Assert.True(Quaternion.Angle(Quaternion.Euler(-10f, 0f, -10f), far.transform.rotation) < 0.1f);
            // The copy is the only renderer on the RealWorld layer.
            MeshRenderer copy = System.Array.Find(Object.FindObjectsOfType<MeshRenderer>(), r => r.gameObject.layer == LayerMask.NameToLayer("RealWorld"));
            Assert.Equal(far.transform.position + new Vector3(9f, 6.6f, -12f), copy.transform.position);
            Assert.Equal(far.transform.rotation, copy.transform.rotation);
            // The original only casts shadows, and the copy on the RealWorld layer is what is
            // seen.
            Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly, far.GetComponent<MeshRenderer>().shadowCastingMode);
            Assert.Empty(Engine.exceptions);
        }

        // Every 30 to 90 seconds two to four red clouds come in 30 units behind Sam and 10 above
        // him; each drifts forward and is gone a minute later.
        [Fact]
        public void CloudsSpawnBehindSamAndDriftForwardForAMinute()
        {
            World.Level();
            GameObject cloud = Engine.Prefab("Cloud");
            // Speed in units a second along z.
            cloud.AddComponent<MovingCloud>().speed = 2f;
            CloudsSpawn spawn = new GameObject("CloudsSpawn").AddComponent<CloudsSpawn>();
            spawn.cloudPrefab = new[] { cloud };
            spawn.cloudsColor = ChargeType.RED;

            // None before 30 s, and some by 90 s.
            Engine.Run(29.9f);
            Assert.Empty(Object.FindObjectsOfType<MovingCloud>());
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<MovingCloud>().Length > 0, 60.2f));
            MovingCloud[] clouds = Object.FindObjectsOfType<MovingCloud>();
            Assert.InRange(clouds.Length, 2, 4);
            foreach (MovingCloud c in clouds)
            {
                Assert.Equal(LayerMask.NameToLayer("PaperWorldShadowRed"), c.gameObject.layer);
                Vector3 offset = c.transform.position - Samuel.samuelTran.position;
                // Ten units above Sam, 25 to 35 behind (with 0.1 of slack) and within 15 to either
                // side.
                Assert.Equal(10f, offset.y, 3);
                Assert.InRange(offset.z, -35.1f, -24.9f);
                Assert.InRange(offset.x, -15f, 15f);
            }
            float z = clouds[0].transform.position.z;
            Engine.Run(1f);
            // Two units forward in a second at speed 2.
            Assert.Equal(z + 2f, clouds[0].transform.position.z, 1);
            // Still there 59.7 s after spawning and gone by 60.1 s.
            Engine.Run(58.7f);
            Assert.True(clouds[0] != null);
            Engine.Run(0.4f);
            Assert.All(clouds, c => Assert.True(c == null));
            Assert.Empty(Engine.exceptions);
        }

        // Grass leans with a strong wind (five degrees a unit of wind speed, across the wind) and
        // stands straight again once the wind drops to 1.
        [Fact]
        public void GrassLeansWithAStrongWindAndStraightensWhenItDrops()
        {
            World.Level();
            new GameObject("WindManager").AddComponent<WindManager>();
            GameObject grass = new GameObject("Grass");
            Transform blade = World.Child(grass, "Blade").transform;
            grass.AddComponent<Grass>();
            Engine.Run(0.5f);
            Assert.Equal(Quaternion.identity, blade.rotation);

            // A wind of 5 leans the blade 25 degrees about -z, across a wind toward +x.
            WindManager.SetWind(5f, Vector3.right);
            Engine.Run(0.5f);
            Assert.True(Quaternion.Angle(Quaternion.AngleAxis(25f, Vector3.back), blade.rotation) < 0.1f);
            // At 1 the wind no longer counts as strong.
            WindManager.SetWind(1f, Vector3.right);
            Engine.Run(0.5f);
            // it stops moving within a degree of standing straight
            Assert.True(Quaternion.Angle(Quaternion.identity, blade.rotation) < 1.01f);
            Assert.Empty(Engine.exceptions);
        }

        // H shakes the tree that saves: leaves burst out of it and the tree sways a few
        // degrees after its delay; then the wind blows the leaves away (toward -z), and they fade
        // out and are removed.
        [Fact]
        public void TreeBurstsLeavesThatTheWindBlowsAwayAndThatFadeOut()
        {
            World.Level();
            GameObject leaf = Engine.Prefab("Leaf");
            leaf.AddComponent<Rigidbody>().mass = 0.1f;
            leaf.AddComponent<MeshRenderer>();
            leaf.AddComponent<Leaf>();
            TreeLeafSpawn spawn = new GameObject("TreeLeafSpawn").AddComponent<TreeLeafSpawn>();
            spawn.transform.position = new Vector3(0f, 4f, 5f);
            spawn.treeType = TreeLeafSpawn.TreeType.Save;
            spawn.leaf = leaf;
            spawn.tree = new GameObject("Tree");
            spawn.tree.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            spawn.minLeavesNumber = 3;
            // Exactly three leaves are expected from a minimum of 3 and a maximum of 4.
            spawn.maxLeavesNumber = 4;
            Engine.Run(0.5f);
            Assert.Empty(Object.FindObjectsOfType<Leaf>());

            World.TapKey(KeyCode.H);
            Engine.Run(0.2f);
            Leaf[] leaves = Object.FindObjectsOfType<Leaf>();
            Assert.Equal(3, leaves.Length);
            Assert.All(leaves, l => Assert.InRange(l.transform.localScale.x, 0.5f, 1f));
            // 0.9 s after H the tree has not moved yet: its delay has not run out.
            Engine.Run(0.7f);
            Assert.Equal(90f, spawn.tree.transform.eulerAngles.y, 3);
            Engine.Run(1f);
            // At 1.9 s it sways, between 0.1 and 4 degrees off its start.
            Assert.InRange(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), spawn.tree.transform.rotation), 0.1f, 4f);

            // About 11 s after the burst the wind drives every leaf toward -z faster than a unit a
            // second.
            Engine.Run(9f);
            Assert.All(leaves, l => Assert.True(l.GetComponent<Rigidbody>().velocity.z < -1f));
            Assert.True(Engine.RunUntil(() => leaves.All(l => l == null), 4f));
            Assert.Empty(Engine.exceptions);
        }

        // Sam behind a wall (seen from the camera) is drawn through it; out of its way, or with
        // the effect off, he is drawn as usual.
        [Fact]
        public void SamBehindAWallIsDrawnThroughIt()
        {
            Samuel sam = World.Level();
            BehindTheWallEffect effect = sam.gameObject.AddComponent<BehindTheWallEffect>();
            // Half a unit above Sam's position is what is tested against walls.
            effect.positionOffsets = new[] { new Vector3(0f, 0.5f, 0f) };
            Material body = sam.GetComponentInChildren<SkinnedMeshRenderer>().material;
            effect.renderers = new Renderer[] { sam.GetComponentInChildren<SkinnedMeshRenderer>() };
            Engine.Run(0.5f);
            // 2000 is Unity's Geometry queue, where Sam is drawn as usual. Queue 1 draws him
            // before the wall.
            Assert.Equal(2000, body.renderQueue);

            GameObject wall = new GameObject("Wall");
            // Two units toward -z, between Sam and the camera.
            wall.transform.position = new Vector3(0f, 2f, -2f);
            wall.transform.localScale = new Vector3(4f, 4f, 0.5f);
            wall.AddComponent<BoxCollider>();
            Engine.Step();
            Assert.Equal(1, body.renderQueue);
            effect.effectEnabled = false;
            Engine.Step();
            Assert.Equal(2000, body.renderQueue);
            effect.effectEnabled = true;
            Engine.Step();
            Assert.Equal(1, body.renderQueue);
            // Destroy takes effect after the frame, so the run gives time for Sam's queue to go
            // back.
            Object.Destroy(wall);
            Engine.Run(0.1f);
            Assert.Equal(2000, body.renderQueue);
            Assert.Empty(Engine.exceptions);
        }

        // In the old house only the floors up to Sam's own show; outside it all of them do.
        [Fact]
        public void HouseHidesTheFloorsAboveSam()
        {
            Samuel sam = World.Level();
            // A slab at y 3, so Sam can stand at the first floor's height.
            World.Floor(new Vector3(0f, 3f, 0f), new Vector3(2f, 1f, 2f));
            HouseOld house = new GameObject("House").AddComponent<HouseOld>();
            house.transform.position = new Vector3(0f, 0f, 2f);
            // Floors are 3 high from y 0: Sam at y 0 shows floor 0, and at y 3 floors 0 and 1.
            house.groundFloorY = 0;
            house.floorHeight = 3;
            house.houseDimensions = new Vector2(10f, 10f);
            house.floors = new[] { World.Child(house.gameObject, "Floor0"), World.Child(house.gameObject, "Floor1"), World.Child(house.gameObject, "Floor2") };

            Engine.Run(0.5f);
            Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(house.floors, f => f.activeSelf));
            sam.transform.position = new Vector3(0f, 3f, 0f);
            Engine.Run(0.5f);
            Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(house.floors, f => f.activeSelf));
            // z = 20 is outside the 10 x 10 house centred at z = 2, so every floor shows.
            sam.transform.position = new Vector3(0f, 0f, 20f);
            Engine.Run(0.5f);
            Assert.Equal(new[] { true, true, true }, System.Array.ConvertAll(house.floors, f => f.activeSelf));
            Assert.Empty(Engine.exceptions);
        }

        // An object of the room, or outside it, drawn with the dissolve shader (its _Level) and
        // solid.
        private static GameObject Dissolvable(string name)
        {
            GameObject go = new GameObject(name);
            // 0.5 lies between shown (0) and dissolved (1), so a change either way shows.
            go.AddComponent<MeshRenderer>().material.SetFloat("_Level", 0.5f);
            go.AddComponent<BoxCollider>();
            return go;
        }

        // Sam walking into the room shows what is inside (dissolving it in and making it solid)
        // and hides the walls and roof in the way; walking out puts them back.
        [Fact]
        public void IndoorRoomShowsItsInsideWhileSamIsInIt()
        {
            Samuel sam = World.Level();
            IndoorRoom room = new GameObject("IndoorRoom").AddComponent<IndoorRoom>();
            room.transform.position = new Vector3(0f, 0f, 10f);
            // A 4-unit cube of trigger around the room's centre at z = 10.
            room.roomSegments = new[] { new IndoorRoom.RoomSegment { triggerDimensions = new Vector3(4f, 4f, 4f) } };
            GameObject furniture = new GameObject("Furniture");
            GameObject roof = new GameObject("Roof");
            GameObject inside = Dissolvable("Inside");
            GameObject wall = Dissolvable("Wall");
            room.indoorVisibleObjects = new[] { furniture };
            room.indoorInvisibleObjects = new[] { roof };
            room.indoorVisibleObjectsDissolve = new[] { inside };
            room.indoorInvisibleObjectsDissolve = new[] { wall };
            Material insideMaterial = inside.GetComponent<MeshRenderer>().material;
            Material wallMaterial = wall.GetComponent<MeshRenderer>().material;

            // Out, in, out: leaving has to undo what entering did.
            for (int i = 0; i < 3; i++)
            {
                bool isIn = i == 1;
                sam.transform.position = new Vector3(0f, 0f, isIn ? 10f : 0f);
                Engine.Run(0.5f);
                Assert.Equal(isIn, room.IsInRoom());
                Assert.Equal(isIn, furniture.activeSelf);
                Assert.Equal(!isIn, roof.activeSelf);
                // Inside things go to 0 (shown) and walls to 1 (dissolved), and back again.
                Assert.Equal(isIn ? 0f : 1f, insideMaterial.GetFloat("_Level"));
                Assert.Equal(isIn, inside.GetComponent<BoxCollider>().enabled);
                Assert.Equal(isIn ? 1f : 0f, wallMaterial.GetFloat("_Level"));
                Assert.Equal(!isIn, wall.GetComponent<BoxCollider>().enabled);
            }
            Assert.Empty(Engine.exceptions);
        }

        // An underground light lights Sam within its range (the time is kept); dimmed to nothing
        // (as a firefly does), its mask shrinks and fades over range / speed seconds and Sam is
        // no longer lit.
        [Fact]
        public void UndergroundLightLightsSamAndDimsItsMask()
        {
            World.Level();
            GameObject lightGo = new GameObject("UndergroundLight");
            // Kept inactive while set up, so the light starts with its mask already assigned.
            lightGo.SetActive(false);
            lightGo.transform.position = new Vector3(1f, 0.5f, 0f);
            GameObject mask = World.Child(lightGo, "LightMask");
            MeshRenderer maskRenderer = mask.AddComponent<MeshRenderer>();
            UndergroundLight light = lightGo.AddComponent<UndergroundLight>();
            light.lightMaskTransform = mask.transform;
            lightGo.SetActive(true);

            Engine.Run(2f);
            // lastTimeLighted is static and keeps the time Sam was last lit.
            Assert.InRange(UndergroundLight.lastTimeLighted, Time.time - 0.5f, Time.time);
            light.lightRange = 0f;
            Engine.Run(0.5f);
            // Half shrunk and half faded 0.5 s after the range drops to 0, gone by 1.1 s.
            Assert.Equal(0.5f, mask.transform.localScale.x, 1);
            Assert.Equal(0.5f, maskRenderer.material.color.a, 1);
            Engine.Run(0.6f);
            Assert.Equal(Vector3.zero, mask.transform.localScale);
            Assert.Equal(0f, maskRenderer.material.color.a);
            float lit = UndergroundLight.lastTimeLighted;
            Engine.Run(1f);
            // Once dimmed to nothing it no longer lights Sam, so the time stays.
            Assert.Equal(lit, UndergroundLight.lastTimeLighted);
            Assert.Empty(Engine.exceptions);
        }

        // A splatter thrown a unit above the ground (as where Love is hit at the end of the
        // gauntlet): its particles leave a decal of its colour where they hit the ground; the decal
        // shrinks to its size over its lifetime while fading out, then is removed.
        [Fact]
        public void SplatterLeavesADecalThatShrinksAndFades()
        {
            World.Level();
            Engine.Run(0.5f);
            GameObject splatter = InkedPrefabs.inkedPrefabs.splatterParticlePrefab;
            // Turned 90 degrees about x, its forward points straight down.
            splatter.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            SplatterParticle particles = splatter.GetComponent<SplatterParticle>();
            particles.decalColorOverLifetime = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
            particles.decalScaleOverLifetime = new AnimationCurve(new Keyframe(0f, 2f), new Keyframe(1f, 1f));
            particles.decalLifetime = 2f;
            particles.decalColor = new Color(0.8f, 0f, 0f, 1f);

            // One unit above the floor at z = 3, so the decal lands at (0, 0, 3) under the Floor
            // object.
            Object.Instantiate(splatter, new Vector3(0f, 1f, 3f), splatter.transform.rotation);
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<SplatterDecal>() != null, 0.1f));
            SplatterDecal decal = Object.FindObjectOfType<SplatterDecal>();
            Assert.Equal("Floor", decal.transform.parent.name);
            Assert.Equal(new Vector3(0f, 0f, 3f), decal.transform.position);
            Assert.True(Vector3.Angle(Vector3.down, decal.transform.forward) < 0.1f);
            MeshRenderer renderer = decal.GetComponent<MeshRenderer>();
            Assert.True(renderer.enabled);
            Assert.Equal(new Color(0.8f, 0f, 0f, 1f), renderer.material.color);

            Engine.Run(1f);
            Assert.Single(Object.FindObjectsOfType<SplatterDecal>());
            // Half way through its 2 s lifetime: the colour curve is at 0.5.
            Assert.Equal(0.5f, renderer.material.color.a, 1);
            // The scale curve is 1.5 at that point. The bounds allow that times a size from 0.6 to
            // 0.9, with some slack on the curve.
            Assert.InRange(decal.transform.lossyScale.x, 0.6f * 1.4f, 0.9f * 1.6f);
            Assert.True(Engine.RunUntil(() => decal == null, 1.1f));
            Assert.Empty(Engine.exceptions);
        }

        // A PNG video plays its frames (Resources path + index zero-padded to the digits of
        // indexSize) one after another, a new one after at least 0.025 s, round and round.
        [Fact]
        public void PngVideoLoopsThroughItsNumberedFrames()
        {
            // A fresh folder each run, so runs never share frames. The finally block deletes it.
            string folder = "PngVideo" + System.Guid.NewGuid().ToString("N");
            string dir = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", folder);
            System.IO.Directory.CreateDirectory(dir);
            try
            {
                for (int i = 0; i < 12; i++)
                {
                    // Two-digit names, matching indexSize 10: index 3 becomes "03".
                    System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "frame_" + i.ToString("00") + ".json"), "{ \"type\": \"Texture\" }");
                }
                GameObject video = new GameObject("Video", typeof(RectTransform));
                UnityEngine.UI.RawImage image = video.AddComponent<UnityEngine.UI.RawImage>();
                UIPngVideo png = video.AddComponent<UIPngVideo>();
                png.path = folder + "/frame_";
                png.size = 12;
                png.indexSize = 10;

                string shown = "";
                for (int i = 0; i < 26; i++)
                {
                    Engine.Step();
                    // Substring(6) drops "frame_", leaving the index.
                    shown += image.texture == null ? "-" : image.texture.name.Substring(6) + " ";
                }
                // 0.02 s frames: a new picture every other one
                Assert.Equal("-01 01 02 02 03 03 04 04 05 05 06 06 07 07 08 08 09 09 10 10 11 11 00 00 01 ", shown);
                Assert.Empty(Engine.exceptions);
            }
            finally
            {
                System.IO.Directory.Delete(dir, true);
            }
        }
    }
}
