/*
 * Xunit tests for the game's music and sound components, run on a simulated engine. Each test
 * builds a level with World.Level, adds the component under test with its Unity audio source or
 * FMOD emitters, and then advances time with Engine.Run, Engine.Step or Engine.RunUntil. It then
 * checks playback, FMOD parameters and the event instances and one-shots recorded in
 * RuntimeManager. Components share state through statics such as MusicSource.audioSource and
 * MusicArea.currentMusicArea. Each test ends by asserting Engine.exceptions is empty, so an
 * exception thrown inside any component's update fails the test even when the playback checks
 * pass.
 */
using System.Linq;
using FMOD.Studio;
using UnityEngine;
using Xunit;

namespace Inked.Tests
{
    public class MusicTests : GameTest
    {
        /// <summary>
        /// Builds an area with range 5. The tests put Sam 2 units short of an area's centre, so he
        /// is near that area and 22 units from the area 20 further on.
        /// </summary>
        private static MusicArea Area(Vector3 position, AudioClip clip)
        {
            MusicArea area = new GameObject("MusicArea").AddComponent<MusicArea>();
            area.transform.position = position;
            area.range = 5f;
            area.musicClip = clip;
            // Even with startDelay at zero, the first test finds the source still silent 2.5 s
            // after Sam arrives and playing 1 s later.
            area.startDelay = 0f;
            // With stopLast set, reaching the second area ends the first. The first test checks
            // this through firstArea.isMusicAreaActive.
            area.stopLast = true;
            return area;
        }

        // Sam walks into a music area: after the pause its clip plays on the music source. Walking
        // on into the next area stops the first (fading the source out) and plays the next clip.
        [Fact]
        public void MusicAreaPlaysItsClipWhenSamComesNearAndStopsTheAreaBefore()
        {
            Samuel sam = World.Level();
            // The source object carries both an AudioSource and a MusicSource. The assertions then
            // read the playing state through the static MusicSource.audioSource, not through this
            // object.
            GameObject source = new GameObject("MusicSource");
            source.AddComponent<AudioSource>();
            source.AddComponent<MusicSource>();
            // Each clip is 44100 × 60 samples at 44100 Hz, so 60 seconds long. Neither clip ends
            // during the test, so a silent source here can only mean the music was stopped.
            AudioClip first = AudioClip.Create("First", 44100 * 60, 1, 44100, false);
            AudioClip second = AudioClip.Create("Second", 44100 * 60, 1, 44100, false);
            MusicArea firstArea = Area(new Vector3(0f, 0f, 20f), first);
            MusicArea secondArea = Area(new Vector3(0f, 0f, 40f), second);

            // For five seconds Sam stands away from both areas, and nothing may start.
            Engine.Run(5f);
            Assert.False(MusicSource.audioSource.isPlaying);

            // At z 18, Sam is 2 units from the first area's centre at z 20.
            sam.transform.position = new Vector3(0f, 0.5f, 18f);
            // This pair of runs brackets the start: the source is still silent at 2.5 s and
            // playing by 3.5 s.
            Engine.Run(2.5f);
            Assert.False(MusicSource.audioSource.isPlaying);
            Engine.Run(1f);
            Assert.True(MusicSource.audioSource.isPlaying);
            Assert.Same(first, MusicSource.audioSource.clip);
            Assert.Same(firstArea, MusicArea.currentMusicArea);

            // At z 38, Sam is 2 units from the second area and 18 from the first.
            sam.transform.position = new Vector3(0f, 0.5f, 38f);
            Engine.Run(2.5f);
            Assert.False(firstArea.isMusicAreaActive);
            Assert.Same(secondArea, MusicArea.currentMusicArea);
            // Just after the switch the source is silent, and the second clip must start within 5
            // s. The volume check shows the fade-out leaves the source at full volume for the next
            // clip.
            Assert.False(MusicSource.audioSource.isPlaying);
            Assert.True(Engine.RunUntil(() => MusicSource.audioSource.isPlaying, 5f));
            Assert.Same(second, MusicSource.audioSource.clip);
            Assert.Equal(1f, MusicSource.audioSource.volume, 3);
            Assert.Empty(Engine.exceptions);
        }

        // A clip that does not loop ends while Sam stays in its area: the area plays it again.
        [Fact]
        public void MusicAreaPlaysItsClipAgainWhenSamStaysAfterItEnds()
        {
            Samuel sam = World.Level();
            GameObject source = new GameObject("MusicSource");
            source.AddComponent<AudioSource>();
            source.AddComponent<MusicSource>();
            // 44100 samples at 44100 Hz make a one-second clip, so it ends while Sam is still in
            // the area.
            AudioClip clip = AudioClip.Create("Short", 44100, 1, 44100, false);
            MusicArea area = Area(new Vector3(0f, 0f, 20f), clip);

            sam.transform.position = new Vector3(0f, 0.5f, 18f);
            // The three waits are the first start, the end of the one-second clip within 2 s, and
            // the replay within 8 s. The replay must also come at full volume and keep this area
            // current.
            Assert.True(Engine.RunUntil(() => MusicSource.audioSource.isPlaying, 5f));
            Assert.True(Engine.RunUntil(() => !MusicSource.audioSource.isPlaying, 2f));
            Assert.True(Engine.RunUntil(() => MusicSource.audioSource.isPlaying, 8f));
            Assert.Same(area, MusicArea.currentMusicArea);
            Assert.Equal(1f, MusicSource.audioSource.volume, 3);
            Assert.Empty(Engine.exceptions);
        }

        // Sam's foot touching the ground leaves a footprint and plays the footstep sound with the
        // parameter of the ground's surface tag (none known: the regular one).
        [Fact]
        public void FootstepsPlayTheSurfaceOfTheGroundAndLeaveFootprints()
        {
            Samuel sam = World.Level();
            // The wood floor sits at x 10, 0.01 above the level's floor and apart from where Sam
            // starts. Until he is moved there, his steps land on ground with no known surface tag.
            GameObject wood = World.Floor(new Vector3(10f, 0.01f, 0f), new Vector3(4f, 1f, 4f));
            wood.tag = "FootstepWood";
            GameObject foot = World.Child(sam.gameObject, "Foot");
            // The foot is a 0.1 cube trigger centred 0.05 above Sam's origin, so its bottom face
            // is level with his feet and touches the ground he stands on.
            foot.transform.localPosition = new Vector3(0f, 0.05f, 0f);
            BoxCollider footCollider = foot.AddComponent<BoxCollider>();
            footCollider.isTrigger = true;
            footCollider.size = new Vector3(0.1f, 0.1f, 0.1f);
            Footsteps footsteps = foot.AddComponent<Footsteps>();
            // Footprints are counted by the "Footprint" name prefix of the objects spawned from
            // this prefab.
            footsteps.footstep = Engine.Prefab("Footprint");

            Engine.Run(1f);
            // Single requires exactly one event instance for the footstep path. Each step restarts
            // that same instance, so its startCount counts the steps.
            EventInstance sound = FMODUnity.RuntimeManager.instances.Single(i => i.path == footsteps.footstepClip);
            int starts = sound.startCount;
            int prints = Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Footprint"));
            Assert.True(starts > 0);
            Assert.Equal(1f, sound.parameters["Regular"]);
            Assert.Equal(0f, sound.parameters["Wood"]);
            // At least one footprint exists for each start of the footstep sound.
            Assert.True(prints >= starts);

            sam.transform.position = new Vector3(10f, 0.5f, 0f);
            Engine.Run(0.5f);
            // The controller reports the wood tag, and the parameters flip: Regular goes from 1 to
            // 0 and Wood from 0 to 1.
            Assert.Equal("FootstepWood", Samuel.samuelController.LastFootstepTag());
            Assert.True(sound.startCount > starts);
            Assert.Equal(0f, sound.parameters["Regular"]);
            Assert.Equal(1f, sound.parameters["Wood"]);
            Assert.True(Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Footprint")) > prints);
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// Every emitter built here gets an event path under "event:/Inked/Music/". The skating
        /// test counts instances by that prefix.
        /// </summary>
        private static FMODUnity.StudioEventEmitter Emitter(string name)
        {
            FMODUnity.StudioEventEmitter emitter = new GameObject(name).AddComponent<FMODUnity.StudioEventEmitter>();
            emitter.Event = "event:/Inked/Music/" + name;
            return emitter;
        }

        // Sam skating into the trigger starts the first music, and the second after its length;
        // only once.
        [Fact]
        public void IceSkatingMusicPlaysBothPartsOnceWhenSamEnters()
        {
            Samuel sam = World.Level();
            FrostlandIceSkatingMusic music = new GameObject("IceSkatingMusic").AddComponent<FrostlandIceSkatingMusic>();
            music.transform.position = new Vector3(0f, 0f, 10f);
            // The trigger is a 4-unit cube at z 10, and duration1 sets the 3 s gap before the
            // second part.
            music.triggerDimensions = new Vector3(4f, 4f, 4f);
            music.eventEmitter1 = Emitter("Skating1");
            music.eventEmitter2 = Emitter("Skating2");
            music.duration1 = 3f;

            // No instance exists before Sam enters, so the emitters are only played from the
            // trigger.
            Engine.Run(1f);
            Assert.Null(music.eventEmitter1.instance);
            sam.transform.position = new Vector3(0f, 0.5f, 10f);
            // At 2.9 s only the first part plays. By 3.1 s the second has started, matching
            // duration1 of 3 s.
            Engine.Run(2.9f);
            Assert.True(music.eventEmitter1.instance.playing);
            Assert.Null(music.eventEmitter2.instance);
            Engine.Run(0.2f);
            Assert.True(music.eventEmitter2.instance.playing);

            // Sam leaves and re-enters, and then 4 s pass. Still only two music instances exist,
            // so entering again starts nothing new.
            sam.transform.position = Vector3.zero;
            Engine.Run(0.5f);
            sam.transform.position = new Vector3(0f, 0.5f, 10f);
            Engine.Run(4f);
            Assert.Equal(2, FMODUnity.RuntimeManager.instances.Count(i => i.path.StartsWith("event:/Inked/Music/")));
            Assert.Empty(Engine.exceptions);
        }

        // The first key switched ends the first music and, two seconds on, starts the second; the
        // second key strips the second music down.
        [Fact]
        public void UndergroundKeysEndTheFirstMusicThenStripTheSecond()
        {
            World.Level();
            UndergroundKeyMusicSwitch music = new GameObject("KeyMusic").AddComponent<UndergroundKeyMusicSwitch>();
            music.eventEmitter1 = Emitter("Underground1");
            music.eventEmitter2 = Emitter("Underground2");
            // The first music is played here by hand, so that the first key has a running instance
            // to end.
            music.eventEmitter1.Play();
            // Two levers, 10 units apart, both switch the same music component.
            SwitchLever first = World.Lever(new Vector3(5f, 0f, 0f), music);
            SwitchLever second = World.Lever(new Vector3(-5f, 0f, 0f), music);
            Engine.Run(0.5f);

            // The first key sets the first instance's "End" parameter to 5 in the same call.
            first.OnSwitch();
            Assert.Equal(5f, music.eventEmitter1.instance.parameters["End"]);
            // After 1.9 s there is no second instance; by 2.1 s it plays, so it starts about two
            // seconds after the first key.
            Engine.Run(1.9f);
            Assert.Null(music.eventEmitter2.instance);
            Engine.Run(0.2f);
            Assert.True(music.eventEmitter2.instance.playing);
            // "Strip" is absent until the second key is switched.
            Assert.False(music.eventEmitter2.instance.parameters.ContainsKey("Strip"));

            second.OnSwitch();
            // The second key sets "Strip" to 5 on the running instance without restarting it, so
            // startCount stays at 1.
            Assert.Equal(5f, music.eventEmitter2.instance.parameters["Strip"]);
            Assert.Equal(1, music.eventEmitter2.instance.startCount);
            Assert.Empty(Engine.exceptions);
        }

        // The bridge falls under Sam: the fall music starts, lives through the load of the next
        // level, and there turns to its fall part after 4.5 s and stops and goes 10 s later.
        [Fact]
        public void BridgeFallMusicLivesThroughTheSceneLoadAndEndsThere()
        {
            Samuel sam = World.Level();
            GameObject cutscene = new GameObject("ShortcutBridgeFall");
            // The cutscene is kept inactive while its references are filled in. Its Awake and
            // OnEnable then run only at SetActive(true), with every field already set.
            cutscene.SetActive(false);
            ShortcutBridgeFall fall = cutscene.AddComponent<ShortcutBridgeFall>();
            fall.triggerPosition = new Vector3(0f, 0f, 10f);
            fall.triggerDimensions = new Vector3(4f, 4f, 4f);
            fall.fallParticles = World.Child(cutscene, "FallParticles").AddComponent<ParticleSystem>();
            fall.bridge = World.Child(cutscene, "Bridge");
            fall.bridge.AddComponent<MeshRenderer>();
            fall.loadLevelInBackground = World.Child(cutscene, "LevelExit").AddComponent<LoadLevelInBackground>();
            // With the exit's own trigger off, the scene load awaited below is left to the fall
            // cutscene.
            fall.loadLevelInBackground.isTriggerActive = false;
            fall.loadLevelInBackground.transform.position = new Vector3(0f, 0f, 10f);
            fall.sbfm = World.Child(cutscene, "Music").AddComponent<ShortcutBridgeFallMusic>();
            fall.sbfm.eventEmitter = World.Child(fall.sbfm.gameObject, "Emitter").AddComponent<FMODUnity.StudioEventEmitter>();
            fall.sbfm.eventEmitter.Event = "event:/Inked/Music/Bridge fall";
            cutscene.SetActive(true);
            FMODUnity.StudioEventEmitter emitter = fall.sbfm.eventEmitter;
            ShortcutBridgeFallMusic music = fall.sbfm;
            // Any scene the game loads is built as a fresh level by World.Level.
            Engine.sceneBuilder = name => World.Level();

            Engine.Run(1f);
            Assert.Null(emitter.instance);
            sam.transform.position = new Vector3(0f, 0.5f, 10f);
            // One step after Sam enters the trigger, the emitter already has a playing instance.
            Engine.Step();
            FMOD.Studio.EventInstance sound = emitter.instance;
            Assert.True(sound.playing);
            // Once the next scene is loaded, the cutscene object is gone. The music object, its
            // emitter and the playing instance all remain.
            Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.loadedScenes.Count == 1, 8f));
            Assert.True(cutscene == null);
            Assert.True(music != null && emitter != null);
            Assert.True(sound.playing);

            // "Fall" appears between 4.4 and 4.6 s after the load.
            Engine.Run(4.4f);
            Assert.False(sound.parameters.ContainsKey("Fall"));
            Engine.Run(0.2f);
            Assert.Equal(1f, sound.parameters["Fall"]);
            // The sound still plays at 14.2 s and has stopped by 14.6 s, about 10 s after "Fall"
            // was set. By then the music object is destroyed too.
            Engine.Run(9.6f);
            Assert.True(sound.playing);
            Engine.Run(0.4f);
            Assert.False(sound.playing);
            Assert.True(music == null);
            Assert.Empty(Engine.exceptions);
        }

        // The template sound: started at once with its parameter set and a cue, plus two one-shots;
        // stopped at once and released when its object goes.
        [Fact]
        public void FmodSoundTemplatePlaysItsEventAndStopsItWhenDestroyed()
        {
            World.Level();
            FmodSoundTemplate template = new GameObject("Sound").AddComponent<FmodSoundTemplate>();
            // A single step is enough for the template to start its instance, attach it to its own
            // transform, set "parameterName" to 1, hit one cue and fire two one-shots on the same
            // path.
            Engine.Step();
            EventInstance sound = FMODUnity.RuntimeManager.instances.Single(i => i.path == template.soundClip);
            Assert.True(sound.playing);
            Assert.Same(template.transform, sound.attachedTransform);
            Assert.Equal(1f, sound.parameters["parameterName"]);
            Assert.Equal(1, sound.cueCount);
            Assert.Equal(2, FMODUnity.RuntimeManager.oneShots.Count(s => s.path == template.soundClip));

            // Destroying the object stops the instance with STOP_MODE.IMMEDIATE and releases it,
            // both within one step.
            Object.Destroy(template.gameObject);
            Engine.Step();
            Assert.False(sound.playing);
            Assert.Equal(STOP_MODE.IMMEDIATE, sound.stopMode);
            Assert.True(sound.released);
            Assert.Empty(Engine.exceptions);
        }

        // A croc cage on the swamp, with its door up and its floor off as the level holds it.
        private static CrocCage Cage(Vector3 position)
        {
            GameObject go = new GameObject("CrocCage");
            // Like the cutscene, the cage is filled in while inactive. Its door starts 2 units up,
            // and its floor collider starts off.
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<BoxCollider>();
            CrocCage cage = go.AddComponent<CrocCage>();
            cage.handleLeft = World.Child(go, "HandleLeft").transform;
            cage.handleRight = World.Child(go, "HandleRight").transform;
            cage.cageDoor = World.Child(go, "Door").transform;
            cage.cageDoor.localPosition = new Vector3(0f, 2f, 0f);
            cage.cageDoor.gameObject.AddComponent<BoxCollider>();
            cage.floor = World.Child(go, "Floor").AddComponent<BoxCollider>();
            cage.floor.enabled = false;
            go.SetActive(true);
            return cage;
        }

        // The final swamp puzzle's music turns to its second part when either of its two cages
        // traps a crocodile, to its third when both have, and ends when the three caged crocodiles
        // on the elevator unplug the swamp (the slider at its start).
        [Fact]
        public void SwampFinalMusicFollowsTheCagedCrocodilesAndEndsWithThePuzzle()
        {
            World.Level();
            GameObject puzzleGo = new GameObject("SwampFinalPuzzle");
            puzzleGo.SetActive(false);
            SwampFinalPuzzle puzzle = puzzleGo.AddComponent<SwampFinalPuzzle>();
            System.Func<string, Transform> part = name => World.Child(puzzleGo, name).transform;
            puzzle.slider = part("Slider");
            puzzle.sliderEndOffset = new Vector3(10f, 0f, 0f);
            puzzle.rain1 = part("Rain1").gameObject;
            puzzle.rain2 = part("Rain2").gameObject;
            puzzle.rain3 = part("Rain3").gameObject;
            puzzle.water = part("Water");
            puzzle.elevatorPlatform = part("Elevator");
            // The cages at x 26, 30 and 34 lie within 4 units of the elevator at x 30, inside its
            // 12-unit trigger width.
            puzzle.elevatorPlatform.position = new Vector3(30f, 0f, 0f);
            puzzle.elevatorTriggerDimensions = new Vector3(12f, 4f, 4f);
            puzzle.sliderPlatform = part("SliderPlatform");
            puzzle.logs = part("Logs");
            puzzle.plug = part("Plug");
            puzzle.plugElevator = part("PlugElevator");
            puzzle.extraChainOn = part("ExtraChainOn").gameObject;
            puzzle.extraChainOff = part("ExtraChainOff").gameObject;
            puzzle.walls = part("Walls").gameObject;
            puzzle.rainEvent = part("Rain").gameObject.AddComponent<FMODUnity.StudioEventEmitter>();
            puzzle.swampBoat = part("SwampBoat");
            // The rowboat's player spot is the boat's own transform.
            puzzle.swampBoat.gameObject.AddComponent<SwampBoatRowboat>().playerSpotTran = puzzle.swampBoat;
            puzzleGo.SetActive(true);

            SwampFinalPuzzleMusic music = new GameObject("SwampFinalPuzzleMusic").AddComponent<SwampFinalPuzzleMusic>();
            music.cage1 = Cage(new Vector3(26f, 0.5f, 0f));
            music.cage2 = Cage(new Vector3(30f, 0.5f, 0f));
            // The third cage is not given to the music component. Its croc affects the music only
            // through the puzzle's end.
            CrocCage cage3 = Cage(new Vector3(34f, 0.5f, 0f));
            music.eventEmitter = Emitter("SwampFinal");
            music.swampFinalPuzzle = puzzle;
            music.eventEmitter.Play();
            EventInstance sound = music.eventEmitter.instance;
            Engine.Run(0.5f);
            // No parameter is set before any crocodile is caught.
            Assert.Empty(sound.parameters);

            string[] parameters = { "Part 2", "Part 3", "End" };
            // cage2 is filled first, to show that either of the music's cages sets "Part 2". After
            // the i-th croc, the keys must be exactly the first i+1 names, in that order.
            CrocCage[] cages = { music.cage2, music.cage1, cage3 };
            for (int i = 0; i < cages.Length; i++)
            {
                CrocCage cage = cages[i];
                // A crocodile is spawned at the cage's position and given half a second to be
                // caught.
                World.Crocodile(cage.transform.position);
                Engine.Run(0.5f);
                Assert.True(cage.IsCrocCaught());
                Assert.Equal(parameters.Take(i + 1), sound.parameters.Keys);
            }
            // The third croc completes the puzzle, and the music's "End" parameter is then set to
            // 5.
            Assert.True(puzzle.IsDone());
            Assert.Equal(5f, sound.parameters["End"]);
            Assert.Empty(Engine.exceptions);
        }
    }
}
