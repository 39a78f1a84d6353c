/*
 * Tests of the final fight's waves and endings, each run in a level built in code. Helper methods
 * make the scene objects and wire them into the components under test. Each [Fact] then advances
 * the engine with Engine.Run, Step or RunUntil and asserts on the state that results. Where a
 * helper adds a component whose fields must be set first, it deactivates the GameObject, wires the
 * fields, then reactivates it, so the component never starts with empty fields. The ending tests
 * share PlayEnding, which runs an ending up to the reload of the first level, and
 * AssertCreditsRoll, which checks the reloaded menu and so is called only after it. Every test
 * ends by asserting Engine.exceptions is empty.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Inked.Tests
{
    public class FinalFightTests : GameTest
    {
        /// <summary>
        /// A named object holding a Subtitle with nothing else set; End gives one to each of
        /// FinalFightEnd's three subtitle fields.
        /// </summary>
        private static Subtitle Subtitle(string name)
        {
            return new GameObject(name).AddComponent<Subtitle>();
        }

        /// <summary>
        /// An ending text object: a position plus a MeshRenderer and nothing more. End places the
        /// bad ending's two texts under one parent and the good ending's text on its own.
        /// </summary>
        private static GameObject Text(string name, Vector3 position)
        {
            GameObject text = new GameObject(name);
            text.transform.position = position;
            text.AddComponent<MeshRenderer>();
            return text;
        }

        /// <summary>
        /// The ending tests read which cutscene began from the bools on this Animator
        /// (StartBadEnding, StartGoodEnding, StartBestEnding).
        /// </summary>
        private static GameObject Cutscene(string name)
        {
            GameObject cutscene = new GameObject(name);
            cutscene.AddComponent<Animator>();
            return cutscene;
        }

        // The penhens: 20 birds and 20 perches (with colliders) under one animated parent, up in a
        // tree over the spot where Sam whistles them.
        private static FinalFightPenhens Penhens(Vector3 position)
        {
            GameObject parent = new GameObject("Penhens");
            // Inactive while the children and trigger fields are set up, so FinalFightPenhens
            // starts with them in place once the object is turned on below.
            parent.SetActive(false);
            parent.transform.position = position;
            parent.AddComponent<Animator>();
            // Twenty birds, the same count as the penhenCollected slots the best-ending test
            // marks.
            for (int i = 0; i < 20; i++)
            {
                World.Child(parent, "Penhen" + i).AddComponent<MeshRenderer>();
            }
            for (int i = 0; i < 20; i++)
            {
                // Each perch is an object named Perch plus its index, with a child named Collider
                // that holds the BoxCollider.
                World.Child(World.Child(parent, "Perch" + i), "Collider").AddComponent<BoxCollider>();
            }
            FinalFightPenhens penhens = parent.AddComponent<FinalFightPenhens>();
            // Five below the parent. The tests place the parent at y 5.5, so the 2-unit box spans
            // y -0.5 to 1.5 at ground level. From (0,5.5,0) it is centred at (0,0.5,0), over the
            // origin; from (-20,5.5,0) it is 20 units to the side.
            penhens.triggerPosition = new Vector3(0f, -5f, 0f);
            penhens.triggerDimensions = new Vector3(2f, 2f, 2f);
            parent.SetActive(true);
            return penhens;
        }

        // The secret of the last level, far from the end unless put near it.
        private static SecretReveal Secret(Vector3 position)
        {
            // Writes the icon and particle prefabs into the shared InkedPrefabs instance before
            // the secret exists. Every call replaces them with fresh prefabs.
            InkedPrefabs prefabs = InkedPrefabs.inkedPrefabs;
            prefabs.translateIconPrefab = Engine.Prefab("TranslateIcon");
            prefabs.backIconPrefab = Engine.Prefab("BackIcon");
            prefabs.secretRevealParticlePrefab = Engine.Prefab("SecretRevealParticle");
            GameObject secret = new GameObject("Secret");
            secret.SetActive(false);
            secret.transform.position = position;
            SecretReveal reveal = secret.AddComponent<SecretReveal>();
            // The secret and its translate icon both use the secret's own transform, so a single
            // position stands for both.
            reveal.secretTransform = secret.transform;
            reveal.translateIconTransform = secret.transform;
            // A radius of 2. At (1,0.5,0) the good and best ending tests find the secret collected
            // within 20 s. At (40,0.5,40) and (-40,0.5,0) it sits far from the ending's spot.
            reveal.radius = 2f;
            secret.SetActive(true);
            return reveal;
        }

        // The end of the final fight, as the last scene holds it, with its three ending cutscenes.
        private static FinalFightEnd End(SecretReveal secret, FinalFightPenhens penhens)
        {
            // Looks the arms up by name and builds them only when absent, so a level that already
            // has them does not get a second copy.
            if (GameObject.Find("Creator Arms") == null)
            {
                World.CreatorArms();
            }
            World.Apartment();
            GameObject sickness = new GameObject("CreatorSickness");
            sickness.AddComponent<AudioSource>();
            // Takes the DepthOfField effect from CameraFollow.mainCamera, so the main camera must
            // exist before End is called; otherwise this line throws a NullReferenceException.
            sickness.AddComponent<CreatorSickness>().depthOfFieldScript = CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>();

            GameObject go = new GameObject("FinalFightEnd");
            // Inactive until every field below is wired; the object is turned on just before End
            // returns.
            go.SetActive(false);
            go.transform.position = new Vector3(2f, 0.5f, 0f);
            go.AddComponent<AudioSource>();
            FinalFightEnd end = go.AddComponent<FinalFightEnd>();
            end.secretReveal = secret;
            end.finalFightPenhens = penhens;
            // One second of mono audio: 44100 samples at 44100 Hz, one channel, not streamed. The
            // good and best ending clips below are made the same way.
            end.finalChoice = AudioClip.Create("FinalChoice", 44100, 1, 44100, false);
            end.finalChoiceSubtitle = Subtitle("FinalChoice");
            end.goodEndingSubtitle = Subtitle("GoodEnding");
            end.bestEndingSubtitle = Subtitle("BestEnding");
            // The end floor sits below and behind the ending at z -20 and starts inactive.
            // PlayEnding asserts that BeginEnding turns it on with no step in between.
            end.endFloorCollider = new GameObject("EndFloor");
            end.endFloorCollider.transform.position = new Vector3(0f, -0.5f, -20f);
            end.endFloorCollider.AddComponent<BoxCollider>();
            end.endFloorCollider.SetActive(false);

            // Both bad ending texts go under one parent, at x 4 and x 6 with z 4, so they lie on
            // the +x side of the ending object at x 2.
            end.badEndingParent = new GameObject("BadEndingTexts");
            end.badEndingText1 = Text("BadEndingText1", new Vector3(4f, 0f, 4f));
            end.badEndingText1.transform.SetParent(end.badEndingParent.transform);
            end.badEndingText2 = Text("BadEndingText2", new Vector3(6f, 0f, 4f));
            end.badEndingText2.transform.SetParent(end.badEndingParent.transform);
            end.badEndingCutscene = Cutscene("BadEndingCutscene");
            end.badEndingSamuelTransform = new GameObject("BadEndingSamuel").transform;
            end.firstBlackChargeRenderer = new GameObject("FirstBlackCharge").AddComponent<MeshRenderer>();
            end.realWindEffectPrefab = Engine.Prefab("RealWindEffect");
            end.scalpel = new GameObject("Scalpel");
            end.scalpel.transform.position = new Vector3(0f, 3f, 8f);
            end.textCameraTarget = new GameObject("TextCameraTarget").transform;
            end.endCameraTarget = new GameObject("EndCameraTarget").transform;
            end.badEndingRedCharge1 = new GameObject("RedCharge1").transform;
            end.badEndingRedCharge2 = new GameObject("RedCharge2").transform;
            // The bad ending's music is an FMOD StudioEventEmitter that names its event by path.
            // The best ending's emitter below is made the same way.
            end.badEndingAudio = new GameObject("BadEndingAudio").AddComponent<FMODUnity.StudioEventEmitter>();
            end.badEndingAudio.Event = "event:/Inked/Music/Bad ending";

            end.goodEndingCutscene = Cutscene("GoodEndingCutscene");
            end.boodEndingSamuelTransform = new GameObject("GoodEndingSamuel").transform;
            end.goodEndingText = Text("GoodEndingText", new Vector3(5f, 0f, 6f));
            end.goodEndingClip = AudioClip.Create("GoodEnding", 44100, 1, 44100, false);
            // A straight ramp from 0 at time 0 to 1 at time 1.
            end.blurAnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

            end.bestEndingCutscene = Cutscene("BestEndingCutscene");
            end.bestEndingClip = AudioClip.Create("BestEnding", 44100, 1, 44100, false);
            end.bestEndingAudio = new GameObject("BestEndingAudio").AddComponent<FMODUnity.StudioEventEmitter>();
            end.bestEndingAudio.Event = "event:/Inked/Music/Best ending";
            go.SetActive(true);
            return end;
        }

        // Calls the final choice as the last wave does (Sam held still) and runs until the first
        // level is loaded; returns InkedUIMenu.turnOnCredits as the ending left it.
        private static int PlayEnding(FinalFightEnd end, bool walkAway)
        {
            // Stays -1 only if the scene builder never runs. In that case the scene-load assertion
            // below fails before this value could be returned.
            int creditsOnLoad = -1;
            // The builder reads turnOnCredits first, then builds the first level and its menu. The
            // endings leave 1, 2 or 3 here, while AssertCreditsRoll later finds 4, so a read taken
            // after the menu is built would lose the ending's value.
            Engine.sceneBuilder = scene =>
            {
                creditsOnLoad = InkedUIMenu.turnOnCredits;
                World.Level();
                World.Menu();
            };
            // Sam is held still before the choice, since the bad-ending path below checks when
            // control comes back.
            Samuel.samuelController.CanControl(false);
            end.BeginEnding();
            // BeginEnding turns the end floor on at once, without a single engine step.
            Assert.True(end.endFloorCollider.activeSelf);
            if (walkAway)
            {
                // the bad ending gives Sam back to the player until he walks off from the texts
                Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 10f));
                // Holding left moves Sam toward -x, away from the texts at x 4 and 6. The ending
                // then takes control back, which is the sign that he has walked off.
                Player.SetAxis("Move Horizontal", -1f);
                Assert.True(Engine.RunUntil(() => !Samuel.samuelController.CanControl(), 10f));
                Player.SetAxis("Move Horizontal", 0f);
            }
            // Up to 150 s of engine time for the whole ending, its cutscene and the scene load.
            Assert.True(Engine.RunUntil(() => SceneManager.loadedScenes.Count > 0, 150f));
            // Exactly one scene must have been loaded, and it must be the first of
            // inkedSceneNames.
            Assert.Equal(new[] { LoadLevelInBackground.inkedSceneNames[0] }, SceneManager.loadedScenes);
            return creditsOnLoad;
        }

        // The menu of the first level rolls the credits with the music of the ending.
        private static void AssertCreditsRoll(string music)
        {
            // One second for the rebuilt menu to start its credits.
            Engine.Run(1f);
            InkedUIMenu menu = Object.FindObjectOfType<InkedUIMenu>();
            // Whatever value the ending left (1 to 3), the menu reads 4 a second after the load.
            Assert.Equal(4, InkedUIMenu.turnOnCredits);
            Assert.Equal(1f, menu.settingsGroupCredits.alpha);
            // List Find returns null when no FMOD instance has the expected path. A missing
            // instance therefore ends the test with a NullReferenceException instead of a failed
            // assertion.
            Assert.True(FMODUnity.RuntimeManager.instances.Find(i => i.path == music).playing);
        }

        // With neither the birds nor the secret, the final choice plays the bad ending: Sam
        // walks off from the texts, the cutscene plays, then the first level rolls the credits.
        [Fact]
        public void BadEndingWithoutBirdsOrSecretThenCredits()
        {
            World.Level();
            World.Drawing(1, 1, 1);
            // A secret at (40,0.5,40) and penhens at x -20 leave Sam with neither condition for a
            // better ending.
            FinalFightEnd end = End(Secret(new Vector3(40f, 0.5f, 40f)), Penhens(new Vector3(-20f, 5.5f, 0f)));
            Engine.Run(1f);
            Animator badCutscene = end.badEndingCutscene.GetComponent<Animator>();
            Animator goodCutscene = end.goodEndingCutscene.GetComponent<Animator>();

            // The bad ending leaves 3 and returns control to Sam, so walkAway is true.
            Assert.Equal(3, PlayEnding(end, true));
            Assert.True(badCutscene.GetBool("StartBadEnding"));
            Assert.False(goodCutscene.GetBool("StartGoodEnding"));
            // The bad and good endings both expect soundClip2 on the reloaded menu; only the best
            // ending expects soundClip1.
            AssertCreditsRoll(Object.FindObjectOfType<InkedUIMenu>().soundClip2);
            Assert.Empty(Engine.exceptions);
        }

        // Sam found the secret of the last level: the good ending.
        [Fact]
        public void GoodEndingWhenTheSecretWasCollected()
        {
            World.Level();
            World.Drawing(1, 1, 1);
            SecretReveal secret = Secret(new Vector3(1f, 0.5f, 0f));
            FinalFightEnd end = End(secret, Penhens(new Vector3(-20f, 5.5f, 0f)));
            // Twenty seconds with the secret 1 unit from the origin are enough for it to be
            // collected before the choice.
            Engine.Run(20f);
            Assert.True(secret.IsDoneCollecting());
            Animator badCutscene = end.badEndingCutscene.GetComponent<Animator>();
            Animator goodCutscene = end.goodEndingCutscene.GetComponent<Animator>();
            Animator bestCutscene = end.bestEndingCutscene.GetComponent<Animator>();

            // The good ending leaves 2 and keeps Sam's control, so there is no walk-away phase.
            Assert.Equal(2, PlayEnding(end, false));
            Assert.True(goodCutscene.GetBool("StartGoodEnding"));
            Assert.False(badCutscene.GetBool("StartBadEnding"));
            Assert.False(bestCutscene.GetBool("StartBestEnding"));
            AssertCreditsRoll(Object.FindObjectOfType<InkedUIMenu>().soundClip2);
            Assert.Empty(Engine.exceptions);
        }

        // With the 20 birds collected, Sam whistles them at the penhens' perch: the best ending
        // wins over the secret, and the credits play their own music.
        [Fact]
        public void BestEndingWhenThePenhensWhistledWinsOverTheSecret()
        {
            World.Level();
            World.Drawing(1, 1, 1);
            Engine.Step();
            for (int i = 0; i < 20; i++)
            {
                // All 20 birds are marked collected, so the penhens can be whistled.
                RememberGameState.gameState.penhenCollected[i] = true;
            }
            SecretReveal secret = Secret(new Vector3(1f, 0.5f, 0f));
            // This time the penhens' trigger lies over the origin rather than 20 units off.
            FinalFightPenhens penhens = Penhens(new Vector3(0f, 5.5f, 0f));
            FinalFightEnd end = End(secret, penhens);
            Engine.Run(20f);
            Assert.True(penhens.IsWhistled());
            // Being whistled also sets FlyToBridge on the penhens' Animator.
            Assert.True(penhens.GetComponent<Animator>().GetBool("FlyToBridge"));
            Animator bestCutscene = end.bestEndingCutscene.GetComponent<Animator>();

            // Returns 1 even though the secret is also collected in this test, so the best
            // ending's check comes before the good ending's.
            Assert.Equal(1, PlayEnding(end, false));
            Assert.True(bestCutscene.GetBool("StartBestEnding"));
            AssertCreditsRoll(Object.FindObjectOfType<InkedUIMenu>().soundClip1);
            Assert.Empty(Engine.exceptions);
        }

        // The second tower (a prefab the wave instantiates): four buzzsaw doors on its sides, a
        // buzzsaw spawn point and a burner behind each, its TNTs, and the door that opens on the
        // burners once the doors are done.
        private static GameObject SecondTowerPrefab()
        {
            // The tower prefab sits at z 10, the same point as the wave object built in the test.
            GameObject tower = Engine.Prefab("SecondTower");
            tower.transform.position = new Vector3(0f, 0f, 10f);
            tower.AddComponent<Rigidbody>().isKinematic = true;
            tower.AddComponent<BoxCollider>();
            tower.AddComponent<MeshRenderer>();
            // The tower's door target is (0,-5,10). The test's check that the tower's y has gone
            // below 0 shows it sinking toward that point.
            tower.AddComponent<SwitchableDoor>().finalPosition = new Vector3(0f, -5f, 10f);
            FinalFightSecondTowerLogic logic = tower.AddComponent<FinalFightSecondTowerLogic>();
            logic.buzzsawPrefab = Engine.Prefab("Buzzsaw");
            logic.buzzsawPrefab.AddComponent<MeshRenderer>();
            logic.buzzsawPrefab.AddComponent<Buzzsaw>();
            // Side order left, right, forward, back. Index 3 is the back face, toward -z, which
            // faces Sam's start; the test calls that door the front.
            Vector3[] sides = { Vector3.left, Vector3.right, Vector3.forward, Vector3.back };
            logic.finalFightBuzzsawsDoors = new FinalFightBuzzsawsDoor[4];
            logic.buzzsawPositionsParents = new Transform[4];
            logic.burnersParents = new GameObject[4];
            logic.tnts = new Tnt[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject door = World.Child(tower, "BuzzsawsDoor" + i);
                // Each door sits 3 out from the centre. With the tower at z 10, door 3 is at z 7
                // and door 0 at x -3.
                door.transform.localPosition = 3f * sides[i];
                door.AddComponent<BoxCollider>();
                logic.finalFightBuzzsawsDoors[i] = door.AddComponent<FinalFightBuzzsawsDoor>();
                logic.buzzsawPositionsParents[i] = World.Child(tower, "BuzzsawPositions" + i).transform;
                GameObject spawn = World.Child(logic.buzzsawPositionsParents[i].gameObject, "Spawn");
                // Each spawn sits 2 up and 3 out from the centre and faces outward. For the right
                // side that is local (3,2,0), looking toward +x.
                spawn.transform.localPosition = 2f * Vector3.up + 3f * sides[i];
                spawn.transform.localRotation = Quaternion.LookRotation(sides[i]);
                logic.burnersParents[i] = World.Child(tower, "Burners" + i);
                // Every burner parent has one ParticleSystem child. The test reads the emission of
                // burner set 0 once the doors are done.
                World.Child(logic.burnersParents[i], "Burner").AddComponent<ParticleSystem>();
                logic.tnts[i] = World.Child(tower, "Tnt" + i).AddComponent<Tnt>();
            }
            // Empty gasbus arrays, so this tower has no lids, gasbus starts or cannons.
            logic.gasbusLids = new Transform[0];
            logic.gasbusStartPositions = new Transform[0];
            logic.finalFightGasbusCannons = new FinalFightGasbusCannon[0];
            logic.fireCheckRadius = 3f;
            return tower;
        }

        // A crate flung up against a buzzsaw door from outside the tower (it slides up the door).
        private static void ThrowCrateAt(FinalFightBuzzsawsDoor door)
        {
            // The outward direction runs from the tower's centre to the door, flattened and
            // normalised. For door 0 at local (-3,0,0) it is (-1,0,0).
            Vector3 outward = door.transform.position - door.transform.parent.position;
            // Zeroing y keeps the throw level even if a door sits above or below the tower's
            // centre.
            outward.y = 0f;
            outward.Normalize();
            GameObject crate = new GameObject("Crate");
            crate.transform.position = door.transform.position + 1.5f * outward;
            crate.AddComponent<BoxCollider>();
            // The crate starts 1.5 outside the door and is thrown back toward it at 5 units/s with
            // 3 units/s upward.
            crate.AddComponent<Rigidbody>().velocity = -5f * outward + 3f * Vector3.up;
        }

        // The second tower wave: its buzzsaw attack lasts while any of the four doors is open;
        // once the last is knocked shut the wave takes Sam to the burners' start and the tower
        // lights its burners and opens.
        [Fact]
        public void SecondTowerBuzzsawAttackEndsWhenAllFourDoorsAreDone()
        {
            World.Level();
            World.Drawing(1);
            GameObject go = new GameObject("FinalFightSecondTower");
            go.transform.position = new Vector3(0f, 0f, 10f);
            FinalFightSecondTower wave = go.AddComponent<FinalFightSecondTower>();
            wave.towerPrefab = SecondTowerPrefab();
            // The safe starts are offsets from the wave's object at z 10. (0,0,-8) matches the
            // asserted z between 1 and 3, and the burner start (3,0,-8) matches the later asserted
            // x between 2 and 4.
            wave.safeStartPosition = new[] { new Vector3(0f, 0f, -8f), new Vector3(0f, 0f, 30f) };
            wave.safeBurnerStartPosition = new[] { new Vector3(3f, 0f, -8f) };
            wave.scalpel = new GameObject("Scalpel");
            wave.dummyScalpel = new GameObject("DummyScalpel");
            wave.eventEmitter = go.AddComponent<FMODUnity.StudioEventEmitter>();
            // One second for the level to settle before the wave begins.
            Engine.Run(1f);

            wave.BeginWave();
            Engine.Run(1f);
            // One second in, the wave still holds Sam's control while it moves him to the safe
            // start.
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 10f));
            Assert.InRange(Samuel.samuelTran.position.z, 1f, 3f);
            FinalFightSecondTowerLogic tower = Object.FindObjectOfType<FinalFightSecondTowerLogic>();
            Assert.NotNull(tower);
            // Four seconds after the tower appears, at least one Buzzsaw exists.
            Engine.Run(4f);
            Assert.NotEmpty(Object.FindObjectsOfType<Buzzsaw>());

            // Sam running into a door does not shut it
            FinalFightBuzzsawsDoor front = tower.finalFightBuzzsawsDoors[3];
            Player.SetAxis("Move Vertical", 1f);
            Assert.True(Engine.RunUntil(() => Samuel.samuelTran.position.z > front.transform.position.z - 1f, 3f));
            Engine.Run(0.5f);
            Player.SetAxis("Move Vertical", 0f);
            // He stops between z 6 and 6.5, short of the door at z 7, and the door is still not
            // done.
            Assert.InRange(Samuel.samuelTran.position.z, 6f, 6.5f);
            Assert.False(front.IsDone());

            // Crates shut the first three doors one at a time, each within 2 s.
            for (int i = 0; i < 3; i++)
            {
                ThrowCrateAt(tower.finalFightBuzzsawsDoors[i]);
                Engine.Run(2f);
                Assert.True(tower.finalFightBuzzsawsDoors[i].IsDone());
            }
            // With one door still open the buzzsaw phase goes on and Sam keeps control.
            Assert.False(tower.IsBuzzsawDone());
            Assert.True(Samuel.samuelController.CanControl());

            ThrowCrateAt(tower.finalFightBuzzsawsDoors[3]);
            Assert.True(Engine.RunUntil(() => tower.IsBuzzsawDone(), 10f));
            // Once the last door is done, control is taken within a second and returned within
            // ten, with Sam at the burner start.
            Assert.True(Engine.RunUntil(() => !Samuel.samuelController.CanControl(), 1f));
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 10f));
            Assert.InRange(Samuel.samuelTran.position.x, 2f, 4f);
            Assert.True(tower.burnersParents[0].GetComponentInChildren<ParticleSystem>().emission.enabled);
            Assert.True(tower.transform.position.y < 0f);
            // The burners are lit and the tower is sinking, yet the tower logic is not done yet.
            Assert.False(tower.IsDone());
            Assert.Empty(Engine.exceptions);
        }
        // The cherry tree teleports Sam, standing under it, to its portal's exit only once he has
        // collected at least 10 of the birds.
        [Fact]
        public void CherryTeleportNeedsTenBirds()
        {
            World.Level();
            Engine.Step();
            // Nine birds, one short of the ten the teleport needs.
            for (int i = 0; i < 9; i++)
            {
                RememberGameState.gameState.penhenCollected[i] = true;
            }
            GameObject portalObject = new GameObject("Portal");
            portalObject.transform.position = new Vector3(30f, 0f, 0f);
            Portal portal = portalObject.AddComponent<Portal>();
            portal.portalMR = World.Child(portalObject, "PortalMesh").AddComponent<MeshRenderer>();
            portal.exitTransform = World.Child(portalObject, "Exit").transform;
            portal.exitTransform.localPosition = new Vector3(0f, 0.5f, 2f);
            GameObject cherry = new GameObject("CherryTeleport");
            cherry.transform.position = new Vector3(5f, 0f, 0f);
            FinalFightCherryTeleport teleport = cherry.AddComponent<FinalFightCherryTeleport>();
            teleport.portal = portal;
            teleport.particleSystemPrefab = Engine.Prefab("TeleportParticles");
            // The trigger is an offset from the cherry at x 5. (-5,0.5,0) puts it at world x 0,
            // where Sam is asserted to stand after 3 s.
            teleport.triggerPosition = teleport.triggerPositionEdge = new Vector3(-5f, 0.5f, 0f);
            teleport.triggerDimensions = teleport.triggerDimensionsEdge = new Vector3(2f, 3f, 2f);

            // With nine birds, 3 s inside the trigger leave Sam in control and still at x 0.
            Engine.Run(3f);
            Assert.True(Samuel.samuelController.CanControl());
            Assert.InRange(Samuel.samuelTran.position.x, -0.1f, 0.1f);

            // The tenth bird is marked while Sam is already inside the trigger; within a second
            // the teleport takes his control.
            RememberGameState.gameState.penhenCollected[9] = true;
            Engine.Run(1f);
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(Engine.RunUntil(() => Samuel.samuelTran.position.x > 25f, 10f));
            Engine.Run(2f);
            // Height is ignored in this check. Sam ends within 0.5 of x 30, z 3.5, which is 1.5
            // past the exit's local z 2 from the portal at (30,0,0).
            Assert.InRange(Vector3.Distance(Samuel.samuelTran.position, new Vector3(30f, Samuel.samuelTran.position.y, 3.5f)), 0f, 0.5f);
            Assert.True(Samuel.samuelController.CanControl());
            Assert.Empty(Engine.exceptions);
        }

        // The whistle shows only when all 20 birds are collected, and sounds only when blown
        // along its axis (the blower's quarter turns 0 or 2, counted either way).
        [Fact]
        public void WhistleSoundsOnlyBlownAlongItsAxis()
        {
            World.Level();
            Engine.Step();
            // With no birds collected, the whistle is inactive after one step.
            FinalFightWhistle hidden = new GameObject("Whistle").AddComponent<FinalFightWhistle>();
            Engine.Step();
            Assert.False(hidden.gameObject.activeSelf);

            for (int i = 0; i < 20; i++)
            {
                RememberGameState.gameState.penhenCollected[i] = true;
            }
            // A second whistle is created after all 20 birds are marked, and it stays active.
            FinalFightWhistle whistle = new GameObject("Whistle").AddComponent<FinalFightWhistle>();
            Engine.Step();
            Assert.True(whistle.gameObject.activeSelf);
            // Turns 1 and -1 are off the axis and leave it silent. Turn -2 counts like 2 and
            // sounds it.
            whistle.OnBlow(Vector3.zero, 1);
            whistle.OnBlow(Vector3.zero, -1);
            Assert.False(whistle.IsWhistled());
            whistle.OnBlow(Vector3.zero, -2);
            Assert.True(whistle.IsWhistled());
            Assert.Empty(Engine.exceptions);
        }

        // The first tower wave, at the origin, with its tower 30 ahead and Sam's safe start beside it.
        private static FinalFightFirstTower FirstTower()
        {
            FinalFightFirstTower wave = new GameObject("FinalFightFirstTower").AddComponent<FinalFightFirstTower>();
            wave.towerPrefab = FirstTowerPrefab();
            // Sam's safe start for the wave sits beside the tower, at (20,0.5,10).
            wave.safeStartPosition = new[] { new Vector3(20f, 0.5f, 10f) };
            // The laser start is just in front of the tower at z 30. The lever test asserts Sam
            // ends between z 28 and 29.
            wave.safeLaserStartPosition = new[] { new Vector3(0f, 0.5f, 28.5f) };
            // The lever test asserts the charge lands exactly at this point.
            wave.blackChargePosition = new Vector3(18f, 0f, 8f);
            // Writes the black charge into the shared InkedPrefabs instance.
            InkedPrefabs.inkedPrefabs.blackInkChargePrefab = BlackCharge();
            return wave;
        }

        // The black ink blob that the Creator throws at Sam's reach.
        private static GameObject BlackCharge()
        {
            GameObject blob = Engine.Prefab("BlackInkCharge");
            blob.AddComponent<MeshRenderer>();
            blob.AddComponent<SphereCollider>();
            blob.AddComponent<NewBlackCharge>();
            return blob;
        }

        // The first tower: a bus portal on each side (each sends its bus out 20 to a wall), the
        // lever on top that switches it off, the platform Sam stands on; it lowers as a door.
        private static GameObject FirstTowerPrefab()
        {
            GameObject tower = Engine.Prefab("FirstTower");
            tower.transform.position = new Vector3(0f, 0f, 30f);
            tower.AddComponent<Rigidbody>().isKinematic = true;
            // Lowering the tower moves it toward (0,-1,0).
            tower.AddComponent<SwitchableDoor>().finalPosition = new Vector3(0f, -1f, 0f);
            FinalFightFirstTowerLogic logic = tower.AddComponent<FinalFightFirstTowerLogic>();
            // Side order back, left, right, forward. Portal 0 is at local (0,0,-2), world
            // (0,0,28), facing Sam's side.
            Vector3[] sides = { Vector3.back, Vector3.left, Vector3.right, Vector3.forward };
            BusPortal[] portals = new BusPortal[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject portal = World.Child(tower, "BusPortal" + i);
                portal.transform.localPosition = 2f * sides[i];
                portals[i] = portal.AddComponent<BusPortal>();
                portals[i].distance = 0f;
                portals[i].startTran = World.Child(portal, "Start").transform;
                portals[i].startTran.localRotation = Quaternion.LookRotation(sides[i]);
                portals[i].finalTran = World.Child(tower, "Final" + i).transform;
                // Each bus ends 22 out from the tower's centre. For portal 0 that is world
                // (0,0,8).
                portals[i].finalTran.localPosition = 22f * sides[i];
                portals[i].gate = World.Child(portal, "Gate").transform;
                GameObject wall = World.Child(tower, "Wall" + i);
                // Each wall stands at its portal's final point, 1 up and facing outward, 8 wide
                // and 2 tall, so each bus meets a wall there; for portal 0 the wall is at (0,1,8).
                wall.transform.localPosition = 22f * sides[i] + Vector3.up;
                wall.transform.localRotation = Quaternion.LookRotation(sides[i]);
                wall.transform.localScale = new Vector3(8f, 2f, 1f);
                wall.AddComponent<BoxCollider>();
            }
            logic.busPortal1 = portals[0];
            logic.busPortal2 = portals[1];
            logic.busPortal3 = portals[2];
            logic.busPortal4 = portals[3];
            // All four laser slots share one empty array, so the lasers part has nothing to fire.
            logic.lasers1 = logic.lasers2 = logic.lasers3 = logic.lasers4 = new Laser[0];
            World.Child(tower, "Platform").AddComponent<PlatformCarryObject>();
            GameObject lever = World.Child(tower, "Lever");
            // The lever sits one unit up on the tower, with its stick as a child and a FinalStick
            // child.
            lever.transform.localPosition = Vector3.up;
            lever.AddComponent<BoxCollider>();
            GameObject stick = World.Child(lever, "Stick");
            stick.AddComponent<BoxCollider>();
            logic.switchLever = lever.AddComponent<SwitchLever>();
            logic.switchLever.stick = stick.transform;
            logic.switchLever.finalStickTran = World.Child(lever, "FinalStick").transform;
            // The lever switches the tower logic itself, so pulling it acts on
            // FinalFightFirstTowerLogic.
            logic.switchLever.switchables = new Switchable[] { logic };
            // Writes the bus prefab into the shared InkedPrefabs instance.
            InkedPrefabs.inkedPrefabs.busPrefab = BusPrefab();
            return tower;
        }

        private static GameObject BusPrefab()
        {
            GameObject bus = Engine.Prefab("Bus");
            // No gravity: the bus keeps the height it is given.
            bus.AddComponent<Rigidbody>().useGravity = false;
            // The bus is a trigger box 1 by 1 by 2, centred 0.6 up, so it runs 2 long along its
            // local z.
            BoxCollider hit = bus.AddComponent<BoxCollider>();
            hit.isTrigger = true;
            hit.size = new Vector3(1f, 1f, 2f);
            hit.center = new Vector3(0f, 0.6f, 0f);
            bus.AddComponent<MeshRenderer>();
            bus.AddComponent<Bus>();
            return bus;
        }

        // Sam walks into the arena: the Creator takes the walls away and swaps the background
        // for the arena, then gives Sam back and begins the first tower wave.
        [Fact]
        public void StartTakesTheWallsAwayAndBeginsTheFirstTower()
        {
            World.Level();
            World.Drawing(1);
            World.CreatorArms();
            GameObject go = new GameObject("FinalFightStart");
            FinalFightStart start = go.AddComponent<FinalFightStart>();
            // A 4 by 2 by 2 box at (0,0,3). Sam reaches it by walking forward from the start.
            start.triggerPosition = new Vector3(0f, 0f, 3f);
            start.triggerDimensions = new Vector3(4f, 2f, 2f);
            start.navigationArea = go.AddComponent<NavigationArea>();
            // An empty list of navigation positions.
            start.navigationArea.navigationPositions = new NavigationArea.NavigationPosition[0];
            start.cameraZoomArea1 = World.Child(go, "Zoom1").AddComponent<CameraZoomArea>();
            start.cameraZoomArea2 = World.Child(go, "Zoom2").AddComponent<CameraZoomArea>();
            // Only the first zoom area is active at the start; the test asserts the two swap.
            start.cameraZoomArea2.gameObject.SetActive(false);
            SwitchableDoor[] walls = new SwitchableDoor[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject wall = World.Child(World.Child(go, "Walls" + i), "Wall");
                // Three walls at x -3, 0 and 3, at y 1 and z 8. Each lowers 3 toward its final
                // offset, and the test asserts y below 0.5 with its collider off.
                wall.transform.position = new Vector3(-3f + 3f * i, 1f, 8f);
                wall.AddComponent<BoxCollider>();
                wall.AddComponent<Rigidbody>().isKinematic = true;
                walls[i] = wall.AddComponent<SwitchableDoor>();
                walls[i].finalPosition = new Vector3(0f, -3f, 0f);
            }
            // The walls fields take the parent objects named Walls plus index, not the
            // SwitchableDoor objects under them.
            start.walls1 = walls[0].transform.parent.gameObject;
            start.walls2 = walls[1].transform.parent.gameObject;
            start.walls3 = walls[2].transform.parent.gameObject;
            start.ssgDisappear = new[] { World.Child(go, "SSG") };
            start.ssgDisappear[0].AddComponent<MeshRenderer>();
            start.arenaAppear = new[] { World.Child(go, "Arena") };
            start.arenaAppear[0].AddComponent<MeshRenderer>();
            // The arena starts inactive; the test later asserts it is shown and its _Level is near
            // 0.
            start.arenaAppear[0].SetActive(false);
            start.finalFightFirstTower = FirstTower();
            Engine.Run(2f);
            Assert.True(walls[0].GetComponent<Collider>().enabled);
            Assert.False(start.finalFightFirstTower.IsInProgress());

            Player.SetAxis("Move Vertical", 1f);
            // Sam loses control within 2 s of walking forward, which marks the trigger entry.
            Assert.True(Engine.RunUntil(() => !Samuel.samuelController.CanControl(), 2f));
            Player.SetAxis("Move Vertical", 0f);
            // Up to 15 s for the walls, the background swap and the start of the first tower wave.
            Assert.True(Engine.RunUntil(() => start.finalFightFirstTower.IsInProgress(), 15f));
            Assert.True(Samuel.samuelController.CanControl());
            Assert.True(start.cameraZoomArea2.gameObject.activeSelf);
            Assert.False(start.cameraZoomArea1.gameObject.activeSelf);
            Assert.False(start.ssgDisappear[0].activeSelf);
            Assert.True(start.arenaAppear[0].activeSelf);
            Assert.Equal(0f, start.arenaAppear[0].GetComponent<Renderer>().material.GetFloat("_Level"), 1);
            foreach (SwitchableDoor wall in walls)
            {
                Assert.False(wall.GetComponent<Collider>().enabled);
                Assert.True(wall.transform.position.y < 0.5f);
            }
            Assert.Empty(Engine.exceptions);
        }

        // The first tower sends its buses wave by wave (one, two, then four) and waits for each to
        // be gone (crashed and taken away) before its lasers; then Sam, taken onto the tower,
        // pulls its lever: the tower is done and the Creator puts down a black charge.
        [Fact]
        public void FirstTowerWaitsForEveryBusToBeGoneThenItsLeverEndsIt()
        {
            World.Level();
            World.Drawing(1);
            World.CreatorArms();
            FinalFightFirstTower wave = FirstTower();
            Engine.Run(1f);
            wave.BeginWave();
            // The tower logic only exists once the wave has instantiated its prefab.
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<FinalFightFirstTowerLogic>() != null, 15f));
            FinalFightFirstTowerLogic tower = Object.FindObjectOfType<FinalFightFirstTowerLogic>();
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 15f));

            // Bus counts as asserted: one, then three, then portals 3 and 4 each holding a bus.
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Bus>().Length == 1, 5f));
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Bus>().Length == 3, 10f));
            Assert.True(Engine.RunUntil(() => tower.busPortal3.GetCurrentBus() != null && tower.busPortal4.GetCurrentBus() != null, 20f));
            // Every bus must crash within 10 s; four buses still exist at that moment.
            Assert.True(Engine.RunUntil(() => System.Array.TrueForAll(Object.FindObjectsOfType<Bus>(), b => b.IsCrashed()), 10f));
            Assert.Equal(4, Object.FindObjectsOfType<Bus>().Length);
            // Crashed buses that are still present keep the tower from being done with buses; it
            // is done once no Bus is left.
            Assert.False(tower.IsDoneBuses());
            Assert.True(Engine.RunUntil(() => tower.IsDoneBuses(), 10f));
            Assert.Empty(Object.FindObjectsOfType<Bus>());

            // Control is taken and given back as Sam is moved to the laser start on the tower.
            Assert.True(Engine.RunUntil(() => !Samuel.samuelController.CanControl(), 1f));
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 20f));
            Assert.InRange(Samuel.samuelTran.position.z, 28f, 29f);
            Assert.False(tower.IsDone());
            // A single-step press of Interact on the lever.
            Player.Press("Interact");
            Engine.Step();
            Player.Release("Interact");
            Assert.True(Engine.RunUntil(() => tower.IsDone(), 5f));
            Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<NewBlackCharge>() != null, 10f));
            // The charge lands exactly at the wave's blackChargePosition.
            Assert.Equal(new Vector3(18f, 0f, 8f), Object.FindObjectOfType<NewBlackCharge>().transform.position);
            Assert.True(Samuel.samuelController.CanControl());
            Assert.Empty(Engine.exceptions);
        }

        /// <summary>
        /// Press, step, release, step: the action is held for exactly one step.
        /// </summary>
        private static void Tap(string action)
        {
            Player.Press(action);
            Engine.Step();
            Player.Release(action);
            Engine.Step();
        }

        // Picks the wheel slot (1 sphere, 4 blower or real wind, 5 fire or real fire) and draws it at the point.
        private static void Draw(int slot, Vector3 world)
        {
            // Index equals slot, one direction per slot, clockwise from up. For slot 1 the mouse
            // moves from (960,540) by 100·(1,0.3) to (1060,570).
            Vector2[] directions = { Vector2.up, new Vector2(1f, 0.3f), new Vector2(1f, -0.3f), -Vector2.up, new Vector2(-1f, -0.3f), new Vector2(-1f, 0.3f) };
            // The wheel opens from the centre of a 1920 by 1080 screen.
            Input.mousePosition = new Vector3(960f, 540f, 0f);
            Player.Press("WheelOn");
            Engine.Step();
            Input.mousePosition += (Vector3)(100f * directions[slot]);
            Engine.Step();
            Player.Release("WheelOn");
            Engine.Step();
            // Puts the pointer on the screen point of the world target, seen through the main
            // camera.
            Input.mousePosition = CameraFollow.mainCamera.WorldToScreenPoint(world);
            // A short wait before drawing, then half a second after it for the drawn object to
            // act.
            Engine.Run(0.3f);
            Tap("Draw");
            Engine.Run(0.5f);
        }

        // A gasbus cannon of the second tower takes a drawn sphere only while the tower lets it
        // (after its spin): the sphere is used up, the lid is blown off and the cannon shows broken.
        [Fact]
        public void GasbusCannonIsDestroyedByASphereOnlyWhenItCanBe()
        {
            World.Level();
            World.Drawing(2);
            GameObject go = new GameObject("GasbusCannon");
            go.transform.position = new Vector3(2f, 1f, 2f);
            // The cannon is a trigger box at (2,1,2), so a sphere drawn on the ground below it can
            // reach it.
            go.AddComponent<BoxCollider>().isTrigger = true;
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            GameObject lid = World.Child(go, "Lid");
            lid.AddComponent<MeshFilter>();
            lid.AddComponent<MeshRenderer>();
            FinalFightGasbusCannon cannon = go.AddComponent<FinalFightGasbusCannon>();
            cannon.lidRigidbody = lid.AddComponent<Rigidbody>();
            cannon.lidRigidbody.isKinematic = true;
            // The destroyed material is a copy of the lid's material, renamed. The check uses
            // StartsWith because the renderer's material is an instance, which Unity names with a
            // suffix.
            cannon.destroyedMaterial = new Material(lid.GetComponent<Renderer>().material) { name = "Destroyed" };
            cannon.cannonDestroyedMesh = new Mesh();
            cannon.lidDestroyedMesh = new Mesh();
            Engine.Run(1f);

            // The first sphere lands under the cannon while it cannot yet be destroyed. It is
            // drawn, but the cannon stays whole and keeps its lid.
            Draw(1, new Vector3(2f, 0f, 2f));
            Assert.NotNull(Object.FindObjectOfType<DrawnObject>());
            Assert.False(cannon.IsDone());
            Assert.Equal(go.transform, lid.transform.parent);

            cannon.SetCanBeDestroyed(true);
            // After SetCanBeDestroyed(true), a second sphere at (2.5,0,2) finishes the cannon.
            Draw(1, new Vector3(2.5f, 0f, 2f));
            Assert.True(cannon.IsDone());
            // The lid leaves the cannon, stops being kinematic and gets a velocity, while both
            // meshes switch to their destroyed ones.
            Assert.Null(lid.transform.parent);
            Assert.False(cannon.lidRigidbody.isKinematic);
            Assert.NotEqual(Vector3.zero, cannon.lidRigidbody.velocity);
            Assert.Same(cannon.cannonDestroyedMesh, go.GetComponent<MeshFilter>().mesh);
            Assert.Same(cannon.lidDestroyedMesh, lid.GetComponent<MeshFilter>().mesh);
            Assert.StartsWith("Destroyed", go.GetComponent<Renderer>().material.name);
            Assert.Empty(Engine.exceptions);
        }

        // The memory lane: five areas in a row, then its end. Each area Sam enters brings its
        // objects in and takes others away; only coming to the end from the last area fades him
        // out in a white circle and takes him to the checkpoint beyond.
        [Fact]
        public void MemoryLaneEndsOnlyWhenReachedFromItsLastArea()
        {
            World.Level();
            GameObject go = new GameObject("MemoryLane");
            // Inactive while the scenery and triggers are wired.
            go.SetActive(false);
            FinalFightMemoryLane lane = go.AddComponent<FinalFightMemoryLane>();
            GameObject[] scenery = new GameObject[6];
            for (int i = 0; i < scenery.Length; i++)
            {
                scenery[i] = World.Child(go, "Memory" + i);
                scenery[i].AddComponent<MeshRenderer>();
                // Only scenery 0 starts with its collider on, so the colliders show which area is
                // current.
                scenery[i].AddComponent<BoxCollider>().enabled = i == 0;
            }
            // A chain: area k enables scenery k, and area k+1 disables it. Area 0 disables scenery
            // 5.
            lane.enableGO0 = lane.disableGO1 = new[] { scenery[0] };
            lane.enableGO1 = lane.disableGO2 = new[] { scenery[1] };
            lane.enableGO2 = lane.disableGO3 = new[] { scenery[2] };
            lane.enableGO3 = lane.disableGO4 = new[] { scenery[3] };
            lane.enableGO4 = new[] { scenery[4] };
            lane.disableGO0 = new[] { scenery[5] };
            // Areas 1 to 4 and the end are 6 apart along x, from 6 to 30; area 0's position is
            // left at its default.
            lane.triggerPosition1 = new Vector3(6f, 0f, 0f);
            lane.triggerPosition2 = new Vector3(12f, 0f, 0f);
            lane.triggerPosition3 = new Vector3(18f, 0f, 0f);
            lane.triggerPosition4 = new Vector3(24f, 0f, 0f);
            lane.triggerPositionEnd = new Vector3(30f, 0f, 0f);
            // Every trigger is a 4 by 2 by 4 box.
            lane.triggerDimensions0 = lane.triggerDimensions1 = lane.triggerDimensions2 = lane.triggerDimensions3 =
                lane.triggerDimensions4 = lane.triggerDimensionsEnd = new Vector3(4f, 2f, 4f);
            lane.whiteCircle = World.Child(go, "WhiteCircle").transform;
            lane.whiteCircle.gameObject.AddComponent<MeshRenderer>();
            // The white circle starts at zero scale. The test asserts it is past scale 19 and
            // fully transparent when the lane is done.
            lane.whiteCircle.localScale = Vector3.zero;
            lane.teleportCheckpoint = new GameObject("Checkpoint").AddComponent<CheckPoint>();
            lane.teleportCheckpoint.transform.position = new Vector3(40f, 0f, 0f);
            // The respawn is an offset from the checkpoint at x 40, and Sam is asserted to end
            // near (40,0.5,0).
            lane.teleportCheckpoint.respawnPosition = new Vector3(0f, 0.5f, 0f);
            // The secret is 40 units behind the lane.
            lane.secretReveal = Secret(new Vector3(-40f, 0.5f, 0f));
            go.SetActive(true);
            Engine.Run(0.5f);

            // Placing Sam in area 1 turns scenery 0's collider off and scenery 1's on within 1.5
            // s.
            Samuel.samuelTran.position = new Vector3(6f, 0f, 0f);
            Engine.Run(1.5f);
            Assert.False(scenery[0].GetComponent<Collider>().enabled);
            Assert.True(scenery[1].GetComponent<Collider>().enabled);

            // Going from area 3 straight to the end skips area 4, so Sam keeps control.
            Samuel.samuelTran.position = new Vector3(18f, 0f, 0f);
            Engine.Step();
            Samuel.samuelTran.position = new Vector3(30f, 0f, 0f);
            Engine.Run(1f);
            Assert.True(Samuel.samuelController.CanControl());

            // From area 4 the end takes Sam's control on the very next step.
            Samuel.samuelTran.position = new Vector3(24f, 0f, 0f);
            Engine.Step();
            Samuel.samuelTran.position = new Vector3(30f, 0f, 0f);
            Engine.Step();
            Assert.False(Samuel.samuelController.CanControl());
            // Up to 45 s for the fade and the move to the checkpoint.
            Assert.True(Engine.RunUntil(() => lane.IsDone(), 45f));
            Assert.True(Samuel.samuelController.CanControl());
            Assert.InRange(Vector3.Distance(Samuel.samuelTran.position, new Vector3(40f, 0.5f, 0f)), 0f, 0.6f);
            Assert.True(lane.whiteCircle.localScale.x > 19f);
            Assert.Equal(0f, lane.whiteCircle.GetComponent<Renderer>().material.color.a, 1);
            Assert.Empty(Engine.exceptions);
        }

        // The white circle of the last scene clears away in two seconds after its first and stays clear.
        [Fact]
        public void WhiteCircleEndsFullyClear()
        {
            FinalFightWhiteCircle fade = new GameObject("FinalFightWhiteCircle").AddComponent<FinalFightWhiteCircle>();
            fade.whiteCircle = new GameObject("WhiteCircle").transform;
            Renderer circle = fade.whiteCircle.gameObject.AddComponent<MeshRenderer>();
            // At 2.9 s the circle is still visible; by 3.1 s it is fully clear white, alpha 0.
            Engine.Run(2.9f);
            Assert.True(circle.material.color.a > 0f);
            Engine.Run(0.2f);
            Assert.Equal(new Color(1f, 1f, 1f, 0f), circle.material.color);
            // Two more seconds leave the colour unchanged, so the fade does not come back.
            Engine.Run(2f);
            Assert.Equal(new Color(1f, 1f, 1f, 0f), circle.material.color);
            Assert.Empty(Engine.exceptions);
        }
    }
}
