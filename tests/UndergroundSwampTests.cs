/*
 * Scenes for the underground swamp puzzles are built from new GameObjects through the small
 * factory helpers, and then driven by moving Samuel.samuelTran, tapping or holding input through
 * World and Player, and advancing time with Engine.Run, Engine.Step or Engine.RunUntil. The
 * assertions read the components' state between those steps. Every test starts with World.Level()
 * before making any objects. Several helpers build their object inactive and activate it only once
 * its fields are set. The static state that the tests touch (Samuel, Physics.gravity, MusicSource,
 * Engine.exceptions) is read after the run, so the order of the steps is part of what each test
 * checks.
 */
using Rewired;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    /// <summary>
    /// Each test ends by asserting that Engine.exceptions is empty, so an exception thrown by any
    /// component during the run fails the test even when every other assertion holds.
    /// </summary>
    public class UndergroundSwampTests : GameTest
    {
        // A floor plate that lights when Sam steps on it: its mesh (child 0) and its light's mask.
        private static Lightplate Plate(Vector3 position)
        {
            GameObject plate = new GameObject("Lightplate");
            // While the object is inactive, Unity holds back Awake and OnEnable of the components
            // added next, so Lightplate and UndergroundLight only start once their fields are
            // filled in at the SetActive(true) below.
            plate.SetActive(false);
            plate.transform.position = position;
            // The collider is 0.1 high around y 0.45, so its top is at y 0.5, the height StepOn
            // puts Sam at.
            plate.AddComponent<BoxCollider>().size = new Vector3(1.5f, 0.1f, 1.5f);
            // The "Mesh" child is created before Light adds its "LightMask" child, which keeps the
            // mesh at child index 0 where the first test reads its material.
            MeshRenderer mesh = World.Child(plate, "Mesh").AddComponent<MeshRenderer>();
            Light(plate, 2f);
            Lightplate lightplate = plate.AddComponent<Lightplate>();
            // materialOn is a copy turned black, so the lit state shows as a black renderer
            // colour, while materialOff keeps the mesh's own colour.
            lightplate.materialOn = new Material(mesh.material);
            lightplate.materialOn.color = Color.black;
            lightplate.materialOff = new Material(mesh.material);
            plate.SetActive(true);
            return lightplate;
        }

        private static void StepOn(Lightplate plate)
        {
            // Sam is placed 0.05 above the plate's centre, at y 0.5, and one second is run so the
            // plate has time to register him before the next step.
            Samuel.samuelTran.position = plate.transform.position + new Vector3(0f, 0.05f, 0f);
            Engine.Run(1f);
        }

        // Lighting the plates in the puzzle's order opens its door; a wrong plate locks the
        // puzzle (the right order no longer counts) until its lever puts the plates out.
        [Fact]
        public void LightplatesInOrderOpenTheDoorAndAWrongPlateLocksUntilTheLever()
        {
            World.Level();
            Lightplate[] plates = { Plate(new Vector3(4f, 0.45f, 5f)), Plate(new Vector3(6f, 0.45f, 5f)), Plate(new Vector3(8f, 0.45f, 5f)) };
            SwitchableDoor door = World.Door(new Vector3(0f, 1f, 10f), new Vector3(0f, 3f, 0f));
            SwitchableLightplatePuzzle puzzle = new GameObject("LightplatePuzzle").AddComponent<SwitchableLightplatePuzzle>();
            puzzle.lightplates = plates;
            // With the order {2, 0, 1}, the plates must be lit as plates[2], then plates[0], then
            // plates[1].
            puzzle.patternIndexes = new[] { 2, 0, 1 };
            puzzle.switchables = new Switchable[] { door };
            // The lever at (1, 0, 0) switches the puzzle; Sam is later put at (0, 0.5, 0) beside
            // it before tapping Interact.
            World.Lever(new Vector3(1f, 0f, 0f), puzzle);
            Engine.Run(1f);

            // Stepping on plates[1] first breaks the order, since the pattern starts with index 2.
            // All three plates still light, but the door must stay shut.
            StepOn(plates[1]);
            StepOn(plates[2]);
            StepOn(plates[0]);
            Assert.True(plates[0].IsLighted() && plates[1].IsLighted() && plates[2].IsLighted());
            Assert.Equal(Color.black, plates[1].transform.GetChild(0).GetComponent<Renderer>().material.color);
            Engine.Run(2f);
            Assert.True(door.IsAtStart());

            Samuel.samuelTran.position = new Vector3(0f, 0.5f, 0f);
            Engine.Run(1f);
            World.Tap("Interact");
            Engine.Run(5f);
            // The lever puts every plate out; the position check shows that resetting leaves the
            // plates where they stand.
            Assert.False(plates[0].IsLighted() || plates[1].IsLighted() || plates[2].IsLighted());
            Assert.Equal(new Vector3(4f, 0.45f, 5f), plates[0].transform.position);

            StepOn(plates[2]);
            StepOn(plates[0]);
            // After two correct plates the door is still shut; only the third plate, plates[1],
            // completes the pattern.
            Assert.True(door.IsAtStart());
            StepOn(plates[1]);
            Engine.Run(2f);
            Assert.True(door.IsOpen());
            Assert.Empty(Engine.exceptions);
        }

        private static GlowstoneLock Lock(Vector3 position)
        {
            GlowstoneLock glowstoneLock = new GameObject("GlowstoneLock").AddComponent<GlowstoneLock>();
            glowstoneLock.transform.position = position;
            // Each stone in the final puzzle is made at y 0.55 and ends at its lock's x and z with
            // that height kept.
            glowstoneLock.triggerPosition = new Vector3(0f, 0.5f, 0f);
            return glowstoneLock;
        }

        // A glowing stone that Sam pushes within its move bounds.
        private static SnapOnGlowstone Glowstone(SnapOnGlowstone.GlowstoneType type, Vector3 position, Vector3 boundsPosition, Vector3 boundsDimensions)
        {
            GameObject stone = new GameObject("Glowstone");
            stone.SetActive(false);
            stone.transform.position = position;
            // A kinematic body keeps gravity and collisions from moving the stone, so only the
            // code's own moves and snaps change its position.
            stone.AddComponent<Rigidbody>().isKinematic = true;
            stone.AddComponent<BoxCollider>();
            SnapOnGlowstone glowstone = stone.AddComponent<SnapOnGlowstone>();
            glowstone.glowstoneType = type;
            // A single active bounds box is given; the bridge test swaps in a two-entry array on
            // one stone.
            glowstone.moveBounds = new[] { new SnapOnGlowstone.MoveBounds { boundsPosition = boundsPosition, boundsDimensions = boundsDimensions, isActive = true } };
            Light(stone, 2f);
            stone.SetActive(true);
            return glowstone;
        }

        // The underground's last door opens (slides, turns, switches its switchable) once every
        // lock holds a glowstone of its type; a glowstone of another type does not count.
        [Fact]
        public void LockingEveryGlowstoneOfTheFinalPuzzlesTypeOpensItsDoor()
        {
            World.Level();
            GlowstoneLock[] locks = { Lock(new Vector3(5f, 0f, 5f)), Lock(new Vector3(8f, 0f, 5f)) };
            GameObject door = new GameObject("FinalDoor");
            door.transform.position = new Vector3(6.5f, 1f, 8f);
            door.AddComponent<MeshRenderer>();
            UndegroundFinalPuzzle puzzle = door.AddComponent<UndegroundFinalPuzzle>();
            puzzle.glowstoneLocks = locks;
            // Only Magenta counts, so of the three stones made below, only first and pushed can
            // open the door.
            puzzle.glowType = SnapOnGlowstone.GlowstoneType.Magenta;
            puzzle.maskRenderer = new GameObject("Mask").AddComponent<MeshRenderer>();
            SwitchableDoor gate = World.Door(new Vector3(6.5f, 1f, 20f), new Vector3(0f, 3f, 0f));
            puzzle.switchable = gate;
            SnapOnGlowstone first = Glowstone(SnapOnGlowstone.GlowstoneType.Magenta, new Vector3(-5f, 0.55f, -5f), Vector3.zero, Vector3.one);
            SnapOnGlowstone cyan = Glowstone(SnapOnGlowstone.GlowstoneType.Cyan, new Vector3(-8f, 0.55f, -5f), Vector3.zero, Vector3.one);
            // The pushed stone starts at z 2 in front of the lock at (8, 0, 5) and is given move
            // bounds that let Sam push it past z 4.6, close enough for the lock to take it.
            SnapOnGlowstone pushed = Glowstone(SnapOnGlowstone.GlowstoneType.Magenta, new Vector3(8f, 0.55f, 2f), new Vector3(0f, 0f, 1.5f), new Vector3(1.2f, 1f, 4.5f));
            Engine.Run(1f);

            // The stone is put 0.2 and 0.1 off the lock's centre; after the run it is expected
            // exactly at (5, 0.55, 5), showing the lock pulls it onto its own x and z.
            first.transform.position = new Vector3(5.2f, 0.55f, 5.1f);
            // Cyan in the second lock makes both locks report locked, yet the door must not move,
            // because the puzzle counts only locks holding its glowType.
            cyan.transform.position = new Vector3(8f, 0.55f, 5f);
            Engine.Run(8f);
            Assert.True(locks[0].IsLocked() && locks[1].IsLocked());
            Assert.Equal(new Vector3(5f, 0.55f, 5f), first.transform.position);
            Assert.Equal(new Vector3(6.5f, 1f, 8f), door.transform.position);

            // Taking the cyan stone back out frees the second lock for the magenta stone that Sam
            // pushes in.
            cyan.transform.position = new Vector3(-8f, 0.55f, -5f);
            Engine.Run(2f);
            Assert.False(locks[1].IsLocked());
            // Sam stands at z 1, just behind the stone at z 2, so Interact snaps him onto it and a
            // forward vertical axis pushes it toward the lock.
            Samuel.samuelTran.position = new Vector3(8f, 0.5f, 1f);
            Engine.Run(1f);
            World.Tap("Interact");
            Assert.True(pushed.IsSnappedOn());
            Player.SetAxis("Move Vertical", 1f);
            Assert.True(Engine.RunUntil(() => pushed.transform.position.z > 4.6f, 5f));
            // The axis is released once the stone is past z 4.6, and the lock is then expected to
            // catch it within two seconds on its own.
            Player.SetAxis("Move Vertical", 0f);
            Assert.True(Engine.RunUntil(locks[1].IsLocked, 2f));
            Engine.Run(8f);

            // The door has moved from z 8 to about z 15, within 0.1, and the gate it switches is
            // open.
            Assert.True(Vector3.Distance(new Vector3(6.5f, 1f, 15f), door.transform.position) < 0.1f);
            Assert.True(gate.IsOpen());
            Assert.Empty(Engine.exceptions);
        }

        private static PrologueRain Rain()
        {
            GameObject rain = new GameObject("Rain");
            // Inactive until rainParticle is set, so PrologueRain first runs with its particle
            // system in place.
            rain.SetActive(false);
            PrologueRain prologueRain = rain.AddComponent<PrologueRain>();
            prologueRain.rainParticle = World.Child(rain, "RainParticle").AddComponent<ParticleSystem>();
            rain.SetActive(true);
            return prologueRain;
        }

        private static FMODUnity.StudioEventEmitter Emitter(string path)
        {
            // The emitter's GameObject is named after the event path, and Event is set to the same
            // path.
            FMODUnity.StudioEventEmitter emitter = new GameObject(path).AddComponent<FMODUnity.StudioEventEmitter>();
            emitter.Event = path;
            return emitter;
        }

        // Sam walking into the swamp's bounds: the rain starts, the Creator smashes the table,
        // the rain sound and then the music play, and the water rises to its middle height (the
        // puzzle is done), then on, slower, to its top. A checkpoint load from before it makes it
        // not done again.
        [Fact]
        public void SamEnteringSwampCreatorRainStartsTheRainAndRaisesTheWaterInTwoStages()
        {
            World.Level();
            CreatorArms arms = World.CreatorArms();
            GameObject water = new GameObject("Water");
            water.transform.position = new Vector3(0f, -2f, 20f);
            SwampCreatorRain swamp = new GameObject("SwampCreatorRain").AddComponent<SwampCreatorRain>();
            swamp.transform.position = new Vector3(0f, 0f, 10f);
            // Two rain objects are given, and the test checks that both start emitting.
            swamp.rain = new[] { Rain(), Rain() };
            swamp.waterTranform = water.transform;
            // The trigger box is 4 x 2 x 4 around (0, 0, 10); Sam at (1, 0.5, 10) is inside it.
            swamp.triggerDimensions = new Vector3(4f, 2f, 4f);
            // The asserts read these heights as offsets from the water's start: it starts at y -2,
            // stops first at -2 + 1 = -1 and ends at -2 + 3 = 1.
            swamp.middleY = 1f;
            swamp.topY = 3f;
            swamp.skipEndTriggerPosition = new Vector3(0f, 0f, 50f);
            swamp.rainEvent = Emitter("event:/Rain");
            swamp.musicEvent = Emitter("event:/Music");
            Engine.Run(2f);
            Assert.False(swamp.rain[0].rainParticle.emission.enabled);
            Assert.Equal(-2f, water.transform.position.y);
            // Before Sam enters, no rain sound instance exists, no rain is emitted and the water
            // stays at -2.
            Assert.Null(swamp.rainEvent.instance);

            Samuel.samuelTran.position = new Vector3(1f, 0.5f, 10f);
            Engine.Run(0.5f);
            Assert.True(swamp.rain[0].rainParticle.emission.enabled && swamp.rain[1].rainParticle.emission.enabled);
            Assert.True(arms.GetComponent<Animator>().GetBool("SmashTable"));
            Assert.True(swamp.rainEvent.instance.playing);
            // Half a second after entering, the rain sound plays but the music has not started; it
            // starts only once the first stage is reached.
            Assert.Null(swamp.musicEvent.instance);
            // The water is partway between -2 and -1 here, showing the first rise is gradual
            // rather than a jump.
            Assert.InRange(water.transform.position.y, -1.9f, -1.1f);

            // The puzzle reports done within three seconds, at y -1, and by then the music is
            // playing.
            Assert.True(Engine.RunUntil(swamp.IsDone, 3f));
            Assert.Equal(-1f, water.transform.position.y, 1);
            Assert.True(swamp.musicEvent.instance.playing);
            Engine.Run(2f);
            // The second stage is slower: two seconds past the middle, the water is still below
            // 0.9, and it reaches 1 about four seconds later.
            Assert.InRange(water.transform.position.y, -0.9f, 0.9f);
            Engine.Run(4f);
            Assert.Equal(1f, water.transform.position.y, 1);

            // A checkpoint reset drops the water straight back to -2 and clears the done state.
            swamp.ResetPuzzle(false);
            Assert.False(swamp.IsDone());
            Assert.Equal(-2f, water.transform.position.y);
            Assert.Empty(Engine.exceptions);
        }

        // Two rows of plates, each with its order: the first row done opens the first door (a
        // lever pull then shuts it and puts the plates out); both rows done open the second
        // door, free the glowstone and switch the music.
        [Fact]
        public void DoubleLightplatePuzzleOpensTheFirstDoorForOneRowAndTheSecondForBoth()
        {
            World.Level();
            Lightplate[] row1 = { Plate(new Vector3(4f, 0.45f, 5f)), Plate(new Vector3(6f, 0.45f, 5f)) };
            Lightplate[] row2 = { Plate(new Vector3(4f, 0.45f, 8f)), Plate(new Vector3(6f, 0.45f, 8f)) };
            SwitchableDoubleLightplatePuzzle puzzle = DoublePuzzle(row1, row2);
            // The casts hold because DoublePuzzle fills all three switchables with doors made by
            // World.Door.
            SwitchableDoor first = (SwitchableDoor)puzzle.switchable1, second = (SwitchableDoor)puzzle.switchable2, music = (SwitchableDoor)puzzle.switchableMusicSwitch;
            World.Lever(new Vector3(1f, 0f, 0f), puzzle);
            Engine.Run(1f);

            // Row one's order {1, 0} means row1[1] first, then row1[0].
            StepOn(row1[1]);
            StepOn(row1[0]);
            Engine.Run(2f);
            Assert.True(first.IsOpen());
            Samuel.samuelTran.position = new Vector3(0f, 0.5f, 0f);
            Engine.Run(1f);
            World.Tap("Interact");
            // Six seconds after the lever pull, the first door is back at its start and row one's
            // plates are out.
            Engine.Run(6f);
            Assert.True(first.IsAtStart());
            Assert.False(row1[0].IsLighted() || row1[1].IsLighted());

            // Row one is solved again, then row two in its order {0, 1}; only the last plate,
            // row2[1], completes both rows.
            StepOn(row1[1]);
            StepOn(row1[0]);
            StepOn(row2[0]);
            // While only one row is done, the first door stays open, the second stays shut and the
            // glowstone still can't snap on.
            Assert.True(first.IsOpen());
            Assert.True(second.IsAtStart());
            Assert.False(puzzle.glowstone.canSnapOn);
            StepOn(row2[1]);
            Engine.Run(3f);
            Assert.True(first.IsOpen());
            Assert.True(second.IsOpen());
            Assert.True(music.IsOpen());
            Assert.True(puzzle.glowstone.canSnapOn);
            Assert.Empty(Engine.exceptions);
        }

        private static SwitchableDoubleLightplatePuzzle DoublePuzzle(Lightplate[] row1, Lightplate[] row2)
        {
            SwitchableDoubleLightplatePuzzle puzzle = new GameObject("DoubleLightplatePuzzle").AddComponent<SwitchableDoubleLightplatePuzzle>();
            puzzle.lightplates1 = row1;
            puzzle.lightplates2 = row2;
            puzzle.patternIndexes1 = new[] { 1, 0 };
            puzzle.patternIndexes2 = new[] { 0, 1 };
            puzzle.switchable1 = World.Door(new Vector3(0f, 1f, 12f), new Vector3(0f, 3f, 0f));
            puzzle.switchable2 = World.Door(new Vector3(4f, 1f, 12f), new Vector3(0f, 3f, 0f));
            puzzle.switchableMusicSwitch = World.Door(new Vector3(8f, 1f, 12f), new Vector3(0f, 3f, 0f));
            puzzle.glowstone = Glowstone(SnapOnGlowstone.GlowstoneType.Cyan, new Vector3(-5f, 0.55f, -5f), Vector3.zero, Vector3.one);
            // The glowstone starts locked out; solving both rows is what sets canSnapOn back to
            // true.
            puzzle.glowstone.canSnapOn = false;
            return puzzle;
        }

        private static UndergroundLight Light(GameObject parent, float range)
        {
            // The light is added to the parent itself; only its mask is a new child named
            // "LightMask".
            UndergroundLight light = parent.AddComponent<UndergroundLight>();
            light.lightRange = range;
            light.lightMaskTransform = World.Child(parent, "LightMask").transform;
            return light;
        }

        // A glowbridge lit by a locked glowstone of its type: only then can Sam push a glowstone
        // out onto it; when the lock is emptied the bridge fades away and the glowstone on it
        // goes back to where it started.
        [Fact]
        public void GlowbridgeStandsWhileItsLockHoldsAGlowstoneAndSendsBackTheStoneOnIt()
        {
            World.Level();
            GlowstoneLock glowLock = Lock(new Vector3(-5f, 0f, 5f));
            GameObject bridge = new GameObject("Glowbridge");
            bridge.SetActive(false);
            bridge.transform.position = new Vector3(10f, 0f, 4f);
            bridge.AddComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 5f);
            bridge.AddComponent<MeshRenderer>();
            // The bridge's light sits on a "Light" child; its range reads 0 while the bridge is
            // down and 3 while it stands.
            UndergroundLight bridgeLight = Light(World.Child(bridge, "Light"), 3f);
            GlowstoneLockableBridge lockable = bridge.AddComponent<GlowstoneLockableBridge>();
            lockable.glowstoneLocks = new[] { glowLock };
            lockable.glowType = SnapOnGlowstone.GlowstoneType.Yellow;
            // An empty crystal array, so the bridge has no crystals to light or dim.
            lockable.glowbridgeCrystals = new UndergroundLight[0];
            bridge.SetActive(true);
            SnapOnGlowstone pushed = Glowstone(SnapOnGlowstone.GlowstoneType.Cyan, new Vector3(10f, 0.55f, 0f), Vector3.zero, new Vector3(1.2f, 1f, 3f));
            // A second bounds entry, stretching toward the bridge, is added without isActive set;
            // bridgingGlowstonesBoundsIndex 1 ties it to the bridge.
            pushed.moveBounds = new[] { pushed.moveBounds[0], new SnapOnGlowstone.MoveBounds { boundsPosition = new Vector3(0f, 0f, 3.5f), boundsDimensions = new Vector3(1.2f, 1f, 6f) } };
            lockable.bridgingGlowstones = new[] { pushed };
            lockable.bridgingGlowstonesBoundsIndex = new[] { 1 };
            SnapOnGlowstone key = Glowstone(SnapOnGlowstone.GlowstoneType.Yellow, new Vector3(-5f, 0.55f, 0f), Vector3.zero, Vector3.one);
            Engine.Run(1f);
            Assert.False(bridge.GetComponent<Collider>().enabled);
            Assert.Equal(0f, bridgeLight.lightRange);

            Samuel.samuelTran.position = new Vector3(10f, 0.5f, -1f);
            Engine.Run(0.5f);
            World.Tap("Interact");
            World.HoldAxis("Move Vertical", 1f, 3f);
            // With the bridge down, three seconds of pushing stop the stone near z 1, the edge of
            // its first bounds (3 deep around its start).
            Assert.InRange(pushed.transform.position.z, 0.9f, 1.1f);

            // The yellow key is moved into the lock at (-5, 0, 5), matching the bridge's glowType,
            // so the bridge's collider and light come on.
            key.transform.position = new Vector3(-5f, 0.55f, 5f);
            Engine.Run(3f);
            Assert.True(bridge.GetComponent<Collider>().enabled);
            Assert.Equal(3f, bridgeLight.lightRange);
            World.HoldAxis("Move Vertical", 1f, 3f);
            World.Tap("Interact");
            // With the bridge up, the stone goes past z 4, onto the bridge, whose 5-long collider
            // is centred at z 4.
            Assert.True(pushed.transform.position.z > 4f);

            // Moving the key out empties the lock: the bridge goes down and the stone standing on
            // it returns exactly to its start at (10, 0.55, 0).
            key.transform.position = new Vector3(-5f, 0.55f, 0f);
            Engine.Run(4f);
            Assert.False(bridge.GetComponent<Collider>().enabled);
            Assert.Equal(0f, bridgeLight.lightRange);
            Assert.Equal(new Vector3(10f, 0.55f, 0f), pushed.transform.position);
            Assert.Empty(Engine.exceptions);
        }

        // The pill dispenser: Sam interacts at it, the Creator falls sick (the camera effects
        // run, Sam loses control while the Creator's head bobs), the area loses its gravity and
        // after five seconds the pills float free.
        [Fact]
        public void PillDispenseryMakesTheCreatorSickAndSetsThePillsFloating()
        {
            Samuel sam = World.Level();
            CreatorArms arms = World.CreatorArms();
            World.Apartment();
            GameObject music = new GameObject("MusicSource");
            music.AddComponent<AudioSource>().volume = 1f;
            music.AddComponent<MusicSource>();
            GameObject sick = new GameObject("CreatorSickness");
            sick.SetActive(false);
            CreatorSickness sickness = sick.AddComponent<CreatorSickness>();
            // One curve rising 0 to 1 to 0 drives every effect and the sound, so each effect is
            // back at its rest value once the sickness ends.
            AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
            sickness.chromaticAbberationCurve = sickness.depthOfFieldCurve = sickness.fisheyeCurveX = sickness.fisheyeCurveY = curve;
            sickness.soundVolume = sickness.soundPitch = curve;
            sickness.chromaticAberrationScript = CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
            sickness.depthOfFieldScript = CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
            sickness.fisheyeScript = CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.Fisheye>();
            sickness.audioSource = sick.AddComponent<AudioSource>();
            sick.SetActive(true);
            // The 20 x 4 x 20 area around the origin covers both Sam and the pills.
            LowGravityArea area = new GameObject("LowGravityArea").AddComponent<LowGravityArea>();
            area.triggerDimensions = new Vector3(20f, 4f, 20f);
            GameObject pills = new GameObject("Pills");
            for (int i = 0; i < 3; i++)
            {
                GameObject pill = World.Child(pills, "Pill" + i);
                pill.transform.position = new Vector3(i, 2f, 6f);
                // The pills start kinematic at y 2, so they hang still until the dispenser frees
                // them.
                pill.AddComponent<Rigidbody>().isKinematic = true;
            }
            PillDispensery dispenser = new GameObject("PillDispensery").AddComponent<PillDispensery>();
            dispenser.transform.position = new Vector3(0f, 0f, 5f);
            dispenser.triggerDimensions = new Vector3(2f, 2f, 2f);
            dispenser.chapterSkipTriggerPosition = new Vector3(0f, 0f, 50f);
            dispenser.lowGravityArea = area;
            dispenser.pillsParent = pills;
            Engine.Run(1f);
            // Gravity starts at its usual -9.81 and is set to zero within half a second of the
            // interaction.
            Assert.Equal(-9.81f, Physics.gravity.y, 2);

            sam.transform.position = new Vector3(0f, 0.5f, 5f);
            Engine.Run(0.5f);
            World.Tap("Interact");
            Engine.Run(0.5f);
            Assert.True(sickness.fisheyeScript.strengthY > 0.05f);
            Assert.True(arms.GetComponent<Animator>().GetBool("Sickness"));
            Assert.Equal(Vector3.zero, Physics.gravity);
            Engine.Run(1.5f);
            // Two seconds in, Sam has no control and the pills are still held; they are freed only
            // when the dispenser reports done, within four more seconds.
            Assert.False(sam.GetComponent<SamuelController>().CanControl());
            Assert.True(pills.transform.GetChild(0).GetComponent<Rigidbody>().isKinematic);
            Assert.True(Engine.RunUntil(dispenser.IsDone, 4f));
            // Once freed, every pill is non-kinematic and already moving upward in the zero
            // gravity.
            Assert.All(pills.GetComponentsInChildren<Rigidbody>(), p => Assert.True(!p.isKinematic && p.velocity.y > 0f));
            Engine.Run(3f);
            Assert.True(sam.GetComponent<SamuelController>().CanControl());
            // Three seconds later Sam has control back, the fisheye is at 0.05 and the music
            // volume is back at 1.
            Assert.Equal(0.05f, sickness.fisheyeScript.strengthY, 3);
            Assert.Equal(1f, MusicSource.audioSource.volume, 3);
            Assert.Empty(Engine.exceptions);
        }
    }
}
