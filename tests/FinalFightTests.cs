using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Inked.Tests
{
    public class FinalFightTests : GameTest
    {
        private static Subtitle Subtitle(string name)
        {
            return new GameObject(name).AddComponent<Subtitle>();
        }

        private static GameObject Text(string name, Vector3 position)
        {
            GameObject text = new GameObject(name);
            text.transform.position = position;
            text.AddComponent<MeshRenderer>();
            return text;
        }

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
            parent.SetActive(false);
            parent.transform.position = position;
            parent.AddComponent<Animator>();
            for (int i = 0; i < 20; i++)
            {
                World.Child(parent, "Penhen" + i).AddComponent<MeshRenderer>();
            }
            for (int i = 0; i < 20; i++)
            {
                World.Child(World.Child(parent, "Perch" + i), "Collider").AddComponent<BoxCollider>();
            }
            FinalFightPenhens penhens = parent.AddComponent<FinalFightPenhens>();
            penhens.triggerPosition = new Vector3(0f, -5f, 0f);
            penhens.triggerDimensions = new Vector3(2f, 2f, 2f);
            parent.SetActive(true);
            return penhens;
        }

        // The secret of the last level, far from the end unless put near it.
        private static SecretReveal Secret(Vector3 position)
        {
            InkedPrefabs prefabs = InkedPrefabs.inkedPrefabs;
            prefabs.translateIconPrefab = Engine.Prefab("TranslateIcon");
            prefabs.backIconPrefab = Engine.Prefab("BackIcon");
            prefabs.secretRevealParticlePrefab = Engine.Prefab("SecretRevealParticle");
            GameObject secret = new GameObject("Secret");
            secret.SetActive(false);
            secret.transform.position = position;
            SecretReveal reveal = secret.AddComponent<SecretReveal>();
            reveal.secretTransform = secret.transform;
            reveal.translateIconTransform = secret.transform;
            reveal.radius = 2f;
            secret.SetActive(true);
            return reveal;
        }

        // The end of the final fight, as the last scene holds it, with its three ending cutscenes.
        private static FinalFightEnd End(SecretReveal secret, FinalFightPenhens penhens)
        {
            World.CreatorArms();
            World.Apartment();
            GameObject sickness = new GameObject("CreatorSickness");
            sickness.AddComponent<AudioSource>();
            sickness.AddComponent<CreatorSickness>().depthOfFieldScript = CameraFollow.mainCamera.GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>();

            GameObject go = new GameObject("FinalFightEnd");
            go.SetActive(false);
            go.transform.position = new Vector3(2f, 0.5f, 0f);
            go.AddComponent<AudioSource>();
            FinalFightEnd end = go.AddComponent<FinalFightEnd>();
            end.secretReveal = secret;
            end.finalFightPenhens = penhens;
            end.finalChoice = AudioClip.Create("FinalChoice", 44100, 1, 44100, false);
            end.finalChoiceSubtitle = Subtitle("FinalChoice");
            end.goodEndingSubtitle = Subtitle("GoodEnding");
            end.bestEndingSubtitle = Subtitle("BestEnding");
            end.endFloorCollider = new GameObject("EndFloor");
            end.endFloorCollider.transform.position = new Vector3(0f, -0.5f, -20f);
            end.endFloorCollider.AddComponent<BoxCollider>();
            end.endFloorCollider.SetActive(false);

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
            end.badEndingAudio = new GameObject("BadEndingAudio").AddComponent<FMODUnity.StudioEventEmitter>();
            end.badEndingAudio.Event = "event:/Inked/Music/Bad ending";

            end.goodEndingCutscene = Cutscene("GoodEndingCutscene");
            end.boodEndingSamuelTransform = new GameObject("GoodEndingSamuel").transform;
            end.goodEndingText = Text("GoodEndingText", new Vector3(5f, 0f, 6f));
            end.goodEndingClip = AudioClip.Create("GoodEnding", 44100, 1, 44100, false);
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
            int creditsOnLoad = -1;
            Engine.sceneBuilder = scene =>
            {
                creditsOnLoad = InkedUIMenu.turnOnCredits;
                World.Level();
                World.Menu();
            };
            Samuel.samuelController.CanControl(false);
            end.BeginEnding();
            Assert.True(end.endFloorCollider.activeSelf);
            if (walkAway)
            {
                // the bad ending gives Sam back to the player until he walks off from the texts
                Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 10f));
                Player.SetAxis("Move Horizontal", -1f);
                Assert.True(Engine.RunUntil(() => !Samuel.samuelController.CanControl(), 10f));
                Player.SetAxis("Move Horizontal", 0f);
            }
            Assert.True(Engine.RunUntil(() => SceneManager.loadedScenes.Count > 0, 150f));
            Assert.Equal(new[] { LoadLevelInBackground.inkedSceneNames[0] }, SceneManager.loadedScenes);
            return creditsOnLoad;
        }

        // The menu of the first level rolls the credits with the music of the ending.
        private static void AssertCreditsRoll(string music)
        {
            Engine.Run(1f);
            InkedUIMenu menu = Object.FindObjectOfType<InkedUIMenu>();
            Assert.Equal(4, InkedUIMenu.turnOnCredits);
            Assert.Equal(1f, menu.settingsGroupCredits.alpha);
            Assert.True(FMODUnity.RuntimeManager.instances.Find(i => i.path == music).playing);
        }

        // With neither the birds nor the secret, the final choice plays the bad ending: Sam
        // walks off from the texts, the cutscene plays, then the first level rolls the credits.
        [Fact]
        public void BadEndingWithoutBirdsOrSecretThenCredits()
        {
            World.Level();
            World.Drawing(1, 1, 1);
            FinalFightEnd end = End(Secret(new Vector3(40f, 0.5f, 40f)), Penhens(new Vector3(-20f, 5.5f, 0f)));
            Engine.Run(1f);
            Animator badCutscene = end.badEndingCutscene.GetComponent<Animator>();
            Animator goodCutscene = end.goodEndingCutscene.GetComponent<Animator>();

            Assert.Equal(3, PlayEnding(end, true));
            Assert.True(badCutscene.GetBool("StartBadEnding"));
            Assert.False(goodCutscene.GetBool("StartGoodEnding"));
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
            Engine.Run(20f);
            Assert.True(secret.IsDoneCollecting());
            Animator badCutscene = end.badEndingCutscene.GetComponent<Animator>();
            Animator goodCutscene = end.goodEndingCutscene.GetComponent<Animator>();
            Animator bestCutscene = end.bestEndingCutscene.GetComponent<Animator>();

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
                RememberGameState.gameState.penhenCollected[i] = true;
            }
            SecretReveal secret = Secret(new Vector3(1f, 0.5f, 0f));
            FinalFightPenhens penhens = Penhens(new Vector3(0f, 5.5f, 0f));
            FinalFightEnd end = End(secret, penhens);
            Engine.Run(20f);
            Assert.True(penhens.IsWhistled());
            Assert.True(penhens.GetComponent<Animator>().GetBool("FlyToBridge"));
            Animator bestCutscene = end.bestEndingCutscene.GetComponent<Animator>();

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
            GameObject tower = Engine.Prefab("SecondTower");
            tower.transform.position = new Vector3(0f, 0f, 10f);
            tower.AddComponent<Rigidbody>().isKinematic = true;
            tower.AddComponent<BoxCollider>();
            tower.AddComponent<MeshRenderer>();
            tower.AddComponent<SwitchableDoor>().finalPosition = new Vector3(0f, -5f, 10f);
            FinalFightSecondTowerLogic logic = tower.AddComponent<FinalFightSecondTowerLogic>();
            logic.buzzsawPrefab = Engine.Prefab("Buzzsaw");
            logic.buzzsawPrefab.AddComponent<MeshRenderer>();
            logic.buzzsawPrefab.AddComponent<Buzzsaw>();
            Vector3[] sides = { Vector3.left, Vector3.right, Vector3.forward, Vector3.back };
            logic.finalFightBuzzsawsDoors = new FinalFightBuzzsawsDoor[4];
            logic.buzzsawPositionsParents = new Transform[4];
            logic.burnersParents = new GameObject[4];
            logic.tnts = new Tnt[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject door = World.Child(tower, "BuzzsawsDoor" + i);
                door.transform.localPosition = 3f * sides[i];
                door.AddComponent<BoxCollider>();
                logic.finalFightBuzzsawsDoors[i] = door.AddComponent<FinalFightBuzzsawsDoor>();
                logic.buzzsawPositionsParents[i] = World.Child(tower, "BuzzsawPositions" + i).transform;
                GameObject spawn = World.Child(logic.buzzsawPositionsParents[i].gameObject, "Spawn");
                spawn.transform.localPosition = 2f * Vector3.up + 3f * sides[i];
                spawn.transform.localRotation = Quaternion.LookRotation(sides[i]);
                logic.burnersParents[i] = World.Child(tower, "Burners" + i);
                World.Child(logic.burnersParents[i], "Burner").AddComponent<ParticleSystem>();
                logic.tnts[i] = World.Child(tower, "Tnt" + i).AddComponent<Tnt>();
            }
            logic.gasbusLids = new Transform[0];
            logic.gasbusStartPositions = new Transform[0];
            logic.finalFightGasbusCannons = new FinalFightGasbusCannon[0];
            logic.fireCheckRadius = 3f;
            return tower;
        }

        // A crate flung up against a buzzsaw door from outside the tower (it slides up the door).
        private static void ThrowCrateAt(FinalFightBuzzsawsDoor door)
        {
            Vector3 outward = door.transform.position - door.transform.parent.position;
            outward.y = 0f;
            outward.Normalize();
            GameObject crate = new GameObject("Crate");
            crate.transform.position = door.transform.position + 1.5f * outward;
            crate.AddComponent<BoxCollider>();
            crate.AddComponent<Rigidbody>().velocity = -5f * outward + Vector3.up;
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
            wave.safeStartPosition = new[] { new Vector3(0f, 0f, -8f), new Vector3(0f, 0f, 30f) };
            wave.safeBurnerStartPosition = new[] { new Vector3(3f, 0f, -8f) };
            wave.scalpel = new GameObject("Scalpel");
            wave.dummyScalpel = new GameObject("DummyScalpel");
            wave.eventEmitter = go.AddComponent<FMODUnity.StudioEventEmitter>();
            Engine.Run(1f);

            wave.BeginWave();
            Engine.Run(1f);
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 10f));
            Assert.InRange(Samuel.samuelTran.position.z, 1f, 3f);
            FinalFightSecondTowerLogic tower = Object.FindObjectOfType<FinalFightSecondTowerLogic>();
            Assert.NotNull(tower);
            Engine.Run(4f);
            Assert.NotEmpty(Object.FindObjectsOfType<Buzzsaw>());

            // Sam running into a door does not shut it
            FinalFightBuzzsawsDoor front = tower.finalFightBuzzsawsDoors[3];
            Player.SetAxis("Move Vertical", 1f);
            Assert.True(Engine.RunUntil(() => Samuel.samuelTran.position.z > front.transform.position.z - 1f, 3f));
            Engine.Run(0.5f);
            Player.SetAxis("Move Vertical", 0f);
            Assert.InRange(Samuel.samuelTran.position.z, 6f, 6.5f);
            Assert.False(front.IsDone());

            for (int i = 0; i < 3; i++)
            {
                ThrowCrateAt(tower.finalFightBuzzsawsDoors[i]);
                Engine.Run(2f);
                Assert.True(tower.finalFightBuzzsawsDoors[i].IsDone());
            }
            Assert.False(tower.IsBuzzsawDone());
            Assert.True(Samuel.samuelController.CanControl());

            ThrowCrateAt(tower.finalFightBuzzsawsDoors[3]);
            Assert.True(Engine.RunUntil(() => tower.IsBuzzsawDone(), 10f));
            Assert.True(Engine.RunUntil(() => !Samuel.samuelController.CanControl(), 1f));
            Assert.True(Engine.RunUntil(() => Samuel.samuelController.CanControl(), 10f));
            Assert.InRange(Samuel.samuelTran.position.x, 2f, 4f);
            Assert.True(tower.burnersParents[0].GetComponentInChildren<ParticleSystem>().emission.enabled);
            Assert.True(tower.transform.position.y < 0f);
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
            teleport.triggerPosition = teleport.triggerPositionEdge = new Vector3(-5f, 0.5f, 0f);
            teleport.triggerDimensions = teleport.triggerDimensionsEdge = new Vector3(2f, 3f, 2f);

            Engine.Run(3f);
            Assert.True(Samuel.samuelController.CanControl());
            Assert.InRange(Samuel.samuelTran.position.x, -0.1f, 0.1f);

            RememberGameState.gameState.penhenCollected[9] = true;
            Engine.Run(1f);
            Assert.False(Samuel.samuelController.CanControl());
            Assert.True(Engine.RunUntil(() => Samuel.samuelTran.position.x > 25f, 10f));
            Engine.Run(2f);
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
            FinalFightWhistle hidden = new GameObject("Whistle").AddComponent<FinalFightWhistle>();
            Engine.Step();
            Assert.False(hidden.gameObject.activeSelf);

            for (int i = 0; i < 20; i++)
            {
                RememberGameState.gameState.penhenCollected[i] = true;
            }
            FinalFightWhistle whistle = new GameObject("Whistle").AddComponent<FinalFightWhistle>();
            Engine.Step();
            Assert.True(whistle.gameObject.activeSelf);
            whistle.OnBlow(Vector3.zero, 1);
            whistle.OnBlow(Vector3.zero, -1);
            Assert.False(whistle.IsWhistled());
            whistle.OnBlow(Vector3.zero, -2);
            Assert.True(whistle.IsWhistled());
            Assert.Empty(Engine.exceptions);
        }
    }
}
