using UnityEngine;
using UnityEngine.UI;

namespace Inked.Tests
{
    // Builds the objects that every level scene holds, as the scene would, with their public
    // fields set as the inspector would: the managers, the HUD canvas, the main camera and Sam.
    public static class World
    {
        public static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static GameObject UIChild(GameObject parent, string name)
        {
            GameObject child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static Transform Slots(GameObject parent, string name, int count)
        {
            GameObject slots = UIChild(parent, name);
            for (int i = 0; i < count; i++)
            {
                UIChild(slots, name + i).AddComponent<Image>();
            }
            return slots.transform;
        }

        // A whole level: managers, HUD, camera and Sam standing on a floor at the origin.
        public static Samuel Level()
        {
            Floor(Vector3.zero, new Vector3(100f, 1f, 100f));
            Managers();
            Hud();
            Camera();
            return Sam(new Vector3(0f, 0.5f, 0f));
        }

        public static GameObject Floor(Vector3 center, Vector3 size)
        {
            GameObject floor = new GameObject("Floor");
            floor.tag = "Floor";
            floor.transform.position = center - new Vector3(0f, size.y * 0.5f, 0f);
            floor.transform.localScale = size;
            floor.AddComponent<BoxCollider>();
            return floor;
        }

        // The managers: input, the save system with the game state and settings, the prefabs,
        // the fonts and the drawing of objects.
        public static GameObject Managers()
        {
            GameObject managers = new GameObject("Managers");
            managers.AddComponent<InkedInput>();
            InkedPrefabs prefabs = managers.AddComponent<InkedPrefabs>();
            prefabs.creationProjectilePrefab = Engine.Prefab("CreationProjectile");
            prefabs.creationProjectilePrefab.AddComponent<ObjectCreationProjectile>();
            prefabs.splatterParticlePrefab = Engine.Prefab("SplatterParticle");
            prefabs.inkChargePickupParticlePrefab = Engine.Prefab("InkChargePickupParticle");
            prefabs.inkChargePickupLoopParticlePrefab = Engine.Prefab("InkChargePickupLoopParticle");
            prefabs.footstepSplatterPrefab = Engine.Prefab("FootstepSplatter");
            prefabs.interactIconPrefab = Engine.Prefab("InteractIcon");
            prefabs.samuelPhysicsMaterial = new PhysicMaterial();
            prefabs.zerofrictionPhysicsMaterial = new PhysicMaterial();
            prefabs.maxfrictionPhysicsMaterial = new PhysicMaterial();
            managers.AddComponent<InkedFonts>();
            RememberGameState state = managers.AddComponent<RememberGameState>();
            state.isGlobal = true;
            state.id = 1;
            RememberGameSettings settings = managers.AddComponent<RememberGameSettings>();
            settings.isGlobal = true;
            settings.id = 2;
            managers.AddComponent<InkedSaveLoad>();
            managers.AddComponent<ObjectsScript>().instObjects = new GameObject[9];
            return managers;
        }

        // The HUD canvas, whose parts the game finds by name or child index.
        public static InkedUI Hud()
        {
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.SetActive(false);
            foreach (string image in new[] { "savingIcon", "BrightnessWhite", "BrightnessBlack", "ContrastHigh", "ContrastLow",
                "SamHurt", "SamHurtSwamp", "CutsceneFade", "WhiteFade" })
            {
                UIChild(canvas, image).AddComponent<Image>();
            }
            Slots(canvas, "SamHurtDesert", 3);
            Slots(canvas, "SamHurtFrostland", 3);
            Child(canvas, "white fade").AddComponent<MeshRenderer>();

            InkedUI ui = canvas.AddComponent<InkedUI>();
            ui.subtitleBackground = UIChild(canvas, "SubtitleBackground");
            UIChild(ui.subtitleBackground, "Subtitle").AddComponent<Text>();
            ui.secretBackground = UIChild(canvas, "SecretBackground");
            GameObject secret = UIChild(ui.secretBackground, "Secret");
            for (int i = 0; i < 4; i++)
            {
                UIChild(secret, "SecretText" + i).AddComponent<Text>();
            }

            EyeBlink eyes = UIChild(canvas, "EyeBlink").AddComponent<EyeBlink>();
            eyes.top = (RectTransform)UIChild(eyes.gameObject, "Top").AddComponent<Image>().transform;
            eyes.bottom = (RectTransform)UIChild(eyes.gameObject, "Bottom").AddComponent<Image>().transform;
            eyes.canvas = (RectTransform)canvas.transform;
            eyes.startWithEyesOpen = true;

            GameObject charges = UIChild(canvas, "Charges");
            for (int i = 0; i < 6; i++)
            {
                UIChild(charges, "Charge" + i).AddComponent<Image>();
            }
            UIChild(charges, "CurrentObject").AddComponent<Image>();
            charges.AddComponent<InkedUICharges>().currentObjectSprites = new Sprite[9];

            GameObject wheel = UIChild(canvas, "Wheel");
            InkedUIWheel inkedWheel = wheel.AddComponent<InkedUIWheel>();
            inkedWheel.wheelBase = UIChild(wheel, "WheelBase").AddComponent<Image>();
            inkedWheel.unknownNormal = Slots(wheel, "UnknownNormal", 6);
            inkedWheel.unknownZoom = Slots(wheel, "UnknownZoom", 6);
            inkedWheel.inactiveNormal = Slots(wheel, "InactiveNormal", 9);
            inkedWheel.inactiveZoom = Slots(wheel, "InactiveZoom", 9);
            inkedWheel.activeNormal = Slots(wheel, "ActiveNormal", 9);
            inkedWheel.activeZoom = Slots(wheel, "ActiveZoom", 9);

            UIChild(canvas, "SecretsCounter").AddComponent<InkedUISecretsCounter>();
            canvas.SetActive(true);
            return ui;
        }

        // The main camera under its CameraFollow rig.
        public static CameraFollow Camera()
        {
            GameObject rig = new GameObject("CameraRig");
            rig.SetActive(false);
            GameObject camera = Child(rig, "Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioSource>();
            camera.transform.localPosition = new Vector3(0f, 10f, -10f);
            camera.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
            CameraFollow follow = rig.AddComponent<CameraFollow>();
            follow.followSpeedCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(3f, 1f));
            rig.SetActive(true);
            return follow;
        }

        // Sam: the Samuel character with his controller, body, hat, pen, shadow projector and
        // the texture morphing of his lines.
        public static Samuel Sam(Vector3 position)
        {
            GameObject sam = new GameObject("Samuel");
            sam.SetActive(false);
            sam.tag = "Player";
            sam.layer = LayerMask.NameToLayer("SamuelCollision");
            sam.transform.position = position;
            sam.AddComponent<Rigidbody>();
            CapsuleCollider capsule = sam.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 0.5f, 0f);
            capsule.height = 1f;
            capsule.radius = 0.25f;
            sam.AddComponent<Animator>();
            sam.AddComponent<SamuelController>();
            sam.AddComponent<BlowableObject>();
            Child(sam, "Shadow").AddComponent<Projector>();
            Samuel samuel = sam.AddComponent<Samuel>();
            samuel.samHat = Child(sam, "Hat");
            samuel.samHat.AddComponent<MeshRenderer>();
            samuel.samPen = Child(sam, "Pen");
            samuel.samPen.AddComponent<MeshRenderer>();
            samuel.samRightHand = Child(sam, "RightHand");
            samuel.deathSplatterPrefab = Engine.Prefab("DeathSplatter");
            GameObject body = Child(sam, "Body");
            body.AddComponent<SkinnedMeshRenderer>();

            SamMorph morph = sam.AddComponent<SamMorph>();
            morph.samBody = body;
            morph.samHat = samuel.samHat;
            morph.samPen = samuel.samPen;
            foreach (System.Reflection.FieldInfo textures in typeof(SamMorph).GetFields())
            {
                if (textures.FieldType == typeof(Texture[]))
                {
                    textures.SetValue(morph, new Texture[] { new RenderTexture(16, 16, 0) });
                }
            }
            sam.SetActive(true);
            return samuel;
        }
    }
}
