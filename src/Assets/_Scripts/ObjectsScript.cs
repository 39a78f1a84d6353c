/*
 * Manages the player's drawable objects: four charge pools, six wheel slots, and the input paths
 * that draw, highlight and absorb those objects. Each frame, Update first runs
 * HandleObjectCreation, which handles mouse-hover glow, click or cancel deletion and gamepad
 * cycling through the children of DrawnObjects. It then runs HandleWheel, which drives a
 * time-freezing selection wheel and the number-key shortcuts. Every drawing path goes through
 * TryInstObject, which checks CanInst and the isAdding flag before InstObject spawns a prefab from
 * instObjects. Absorbing an object returns a charge through ChargePlus, and the charge and wheel
 * UIs are refreshed after each change.
 */
using UnityEngine;

public class ObjectsScript : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recent instance; the static ChargesLeft and outside callers read
    /// through it, so a second instance would replace the first.
    /// </summary>
    public static ObjectsScript objectsScript;

    /// <summary>
    /// Indexed by InstObject: 0 to 3 draw from the blue pool, 4 is the blower, 5 fire, 6 turbine,
    /// and 7 and 8 are the prefabs picked for fire and turbine while black charges remain, so at
    /// least nine entries are used.
    /// </summary>
    public GameObject[] instObjects; //Комбинирование всех объектов, для удобства вызова данных

    /// <summary>
    /// Unlock flags for the six wheel slots: 0 to 3 share the blue pool, 4 is the blower or turbine
    /// slot, 5 is fire.
    /// </summary>
    bool[] wheelObjectsActive = new bool[6];

    /// <summary>
    /// When true, slot 4 spawns prefab 6 instead of prefab 4.
    /// </summary>
    bool isBlowerTurbine = false;

    /// <summary>
    /// Charge pools by colour: 0 blue, 1 green, 2 red, 3 black. ChargeMinus never takes a pool
    /// below 0 and ChargePlus never raises it above chargesMax.
    /// </summary>
    int[] chargesLeft = new int[4];
    int[] chargesMax = new int[4];

    /// <summary>
    /// Wheel slot currently under the virtual pointer, or -1 for none; it is drawn when the wheel
    /// closes.
    /// </summary>
    int lastHoverIndex = -1;
    /// <summary>
    /// Index last passed to InstObject (6 for the turbine, not 4), reused when the draw button
    /// redraws; it stays -1 until the first draw, and CanInst rejects -1.
    /// </summary>
    int lastDrawnIndex = -1;

    /// <summary>
    /// Starts true, so the first frame without wheel input runs the close branch and resets time
    /// scale, cursor and audio. Keyboard single-object clicks are also ignored until then.
    /// </summary>
    bool isWheelActive = true;

    /// <summary>
    /// Virtual pointer for wheel selection; it trails the real mouse and never stays more than 50
    /// pixels from it.
    /// </summary>
    Vector3 wheelMousePosition = new Vector3();

    private float lastClick;
    /// <summary>
    /// True from InstObject until a CancelAdding request is processed; while set, it blocks hover,
    /// deletion and any further drawing.
    /// </summary>
    private bool isAdding;
    /// <summary>
    /// Deferred request from CancelAdding, cleared together with isAdding at the end of
    /// HandleObjectCreation.
    /// </summary>
    private bool cancelAdding;
    bool isBlackRunning;

    /// <summary>
    /// Time scale saved when the wheel opens and restored when it closes.
    /// </summary>
    float lastTimeScale;

    /// <summary>
    /// Inspector settings that Start reads once to unlock slots and fill pools; haveTurbine also
    /// unlocks the green slot.
    /// </summary>
    public bool haveBlueObjects;
    public int haveBlueCharges = 3;
    public bool haveBlower;
    public bool haveTurbine;
    public bool haveFire;

    public int haveGreenCharges;
    public int haveRedCharges;
    public int haveBlackCharges;

    /// <summary>
    /// Set by OnCherryLoad; if it is set before Start runs, Start skips the whole inspector setup.
    /// </summary>
    bool cherryLoaded;

    public SamMorph.SamTextureType samTextureType;

    /// <summary>
    /// Drawn object currently glowing or selected; its tag decides whether BlueObject or Blower
    /// receives HoverEffect.
    /// </summary>
    GameObject lastHoveredDrawnObject;
    /// <summary>
    /// Position among the children of DrawnObjects, used by gamepad cycling.
    /// </summary>
    int lastHoveredDrawnObjectIndex = 0;

    /// <summary>
    /// Ducking sound started when the wheel opens; its cue is triggered when the wheel closes.
    /// </summary>
    private FMOD.Studio.EventInstance wheelPauseSoundEvent;

    [FMODUnity.EventRef]
    public string wheelSelectClip = "event:/Inked/General/Object creation and absorption/Wheel popup and select known object";

    [FMODUnity.EventRef]
    public string wheelSelectDisabledClip = "event:/Inked/General/Object creation and absorption/Wheel select unknown object";

    [FMODUnity.EventRef]
    public string wheelPauseSoundClip = "event:/Inked/General/Menu/Wheel ducking";

    [FMODUnity.EventRef]
    public string objectDeleteClip = "event:/Inked/General/Object creation and absorption/Object undrawing";

    [FMODUnity.EventRef]
    public string wheelCloseClip = "event:/Inked/General/Object creation and absorption/Wheel close";

    /// <summary>
    /// Buses paused while the wheel is open and resumed when it closes.
    /// </summary>
    string[] wheelPauseBuses = {
        "bus:/Creator sounds",
        "bus:/Cues",
        "bus:/SFX/Created objects",
        "bus:/SFX/Footsteps",
        "bus:/SFX/Misc",
        "bus:/SFX/Misc loud",
        "bus:/SFX/Limiter SFX",
        "bus:/VO"
    };

    void Awake()
    {
        lastTimeScale = 1f;
        // Unity runs Awake before any Start, so the singleton is already set when other scripts'
        // Start methods use it.
        objectsScript = this;
    }

    void Start()
    {
        // After OnCherryLoad nothing here runs, not even the texture call or the UI refresh.
        if (cherryLoaded)
            return;

        SamMorph.samMorph.SetTex(samTextureType);

        // Blue unlocks slots 0 to 3 at once. They share pool 0, so haveBlueCharges = 3 allows
        // three blue objects of any shape in total.
        if (haveBlueObjects)
        {
            chargesLeft[0] = haveBlueCharges;
            chargesMax[0] = haveBlueCharges;

            wheelObjectsActive[0] = true;
            wheelObjectsActive[1] = true;
            wheelObjectsActive[2] = true;
            wheelObjectsActive[3] = true;

            InkedUICharges.Refresh(chargesLeft, 0.0f);
        }
        // Either blower or turbine unlocks slot 4 with pool 1; a turbine also switches that slot
        // to spawn index 6.
        if (haveBlower || haveTurbine)
        {
            chargesLeft[1] = haveGreenCharges;
            chargesMax[1] = haveGreenCharges;

            wheelObjectsActive[4] = true;

            InkedUICharges.Refresh(chargesLeft, 0.0f);
        }

        if(haveTurbine)
            isBlowerTurbine = true;

        if (haveFire)
        {
            chargesLeft[2] = haveRedCharges;
            chargesMax[2] = haveRedCharges;

            wheelObjectsActive[5] = true;

            InkedUICharges.Refresh(chargesLeft, 0.0f);
        }

        // Black charges are set unconditionally and have no wheel slot; pool 3 only changes which
        // prefab InstObject picks for fire and turbine.
        chargesLeft[3] = haveBlackCharges;
        chargesMax[3] = haveBlackCharges;

        InkedUICharges.Refresh(chargesLeft, 0.0f);

        InkedUIWheel.Refresh(wheelObjectsActive, isBlowerTurbine);
    }

    void Update()
    {
        //check hover functionality
        HandleObjectCreation();

        HandleWheel();
    }

    void HandleObjectCreation()
    {
        // Nothing is highlighted, deleted or drawn while Samuel cannot draw, the menu is paused or
        // Samuel is dead.
        if (!Samuel.samuelController.CanDraw() || InkedUIMenu.IsPaused() || !Samuel.isAlive)
            return;

        // Set when a single object is absorbed, so the same cancel press does not also delete
        // everything below.
        bool interacted = false;

        //delete or highlight objects on mouse hover functionality
        if ((InkedInput.IsKeyboard() && !isAdding) && !InkedInput.CancelButtonDown())
        {
            // Keyboard hover is skipped on a cancel press. The mask excludes the SamuelCollision
            // and Ignore Raycast layers, so colliders on those layers do not stop the ray.
            Ray ray = CameraFollow.mainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 9999.0f, ~(1 << LayerMask.NameToLayer("SamuelCollision") | 1 << LayerMask.NameToLayer("Ignore Raycast"))))
            {
                // Red objects are accepted as hover targets but get no HoverEffect call; only blue
                // and green objects glow.
                if (IsBlue(hit.collider.tag) || IsRed(hit.collider.tag) || IsGreen(hit.collider.tag))
                {
                    //destroy the previous objects glow
                    if (!hit.collider.gameObject.Equals(lastHoveredDrawnObject))
                    {
                        // The previous object's glow is turned off before the new one is tracked,
                        // so only one object glows at a time.
                        if (lastHoveredDrawnObject != null)
                        {
                            if (IsBlue(lastHoveredDrawnObject.tag))
                                lastHoveredDrawnObject.GetComponent<BlueObject>().HoverEffect(false);
                            else if (IsGreen(lastHoveredDrawnObject.tag))
                                lastHoveredDrawnObject.GetComponent<Blower>().HoverEffect(false);
                        }

                        lastHoveredDrawnObject = hit.collider.gameObject;
                    }

                    // Glow is re-enabled on every frame the cursor stays on the object.
                    if (IsBlue(hit.collider.tag))
                        hit.collider.transform.GetComponent<BlueObject>().HoverEffect(true);
                    else if (IsGreen(hit.collider.tag))
                        lastHoveredDrawnObject.GetComponent<Blower>().HoverEffect(true);
                }
                else
                {
                    //destroy the previous objects glow
                    if (lastHoveredDrawnObject != null)
                    {
                        // The glow is turned off, but lastHoveredDrawnObject keeps its reference.
                        if (IsBlue(lastHoveredDrawnObject.tag))
                            lastHoveredDrawnObject.GetComponent<BlueObject>().HoverEffect(false);
                        else if (IsGreen(lastHoveredDrawnObject.tag))
                            lastHoveredDrawnObject.GetComponent<Blower>().HoverEffect(false);
                    }
                }
            }
            else
            {
                //destroy the previous objects glow
                if (lastHoveredDrawnObject != null)
                {
                    if (IsBlue(lastHoveredDrawnObject.tag))
                        lastHoveredDrawnObject.GetComponent<BlueObject>().HoverEffect(false);
                    else if (IsGreen(lastHoveredDrawnObject.tag))
                        lastHoveredDrawnObject.GetComponent<Blower>().HoverEffect(false);
                }
            }
        }


        //delete or create a single object functionality
        if (InkedInput.IsKeyboard() && !isWheelActive && !isAdding)
        {
            // The draw button or right mouse button acts on the object under the cursor. On empty
            // space, right click does nothing and the draw button redraws the last kind.
            if (InkedInput.DrawButtonDown() || Input.GetMouseButtonDown(1))
            {
                Ray ray = CameraFollow.mainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 9999.0f, ~(1 << LayerMask.NameToLayer("SamuelCollision") | 1 << LayerMask.NameToLayer("Ignore Raycast"))))
                {
                    if (IsBlue(hit.collider.tag))
                    {
                        ObjectCreationProjectile.CreateProjectile(0, hit.collider.gameObject.transform.position);
                        hit.collider.gameObject.GetComponent<BlueObject>().Disapear();
                        hit.collider.gameObject.GetComponent<BlueObject>().SetIsDestroying();
                        // Untagging at once hides the object from IsBlue and
                        // FindGameObjectsWithTag during the 0.5 second delay before Destroy, so it
                        // cannot be absorbed twice and credit a second charge.
                        hit.collider.gameObject.tag = "Untagged";
                        Destroy(hit.collider.gameObject, 0.5f);
                        // Returns one charge to pool 0, capped at chargesMax[0].
                        ChargePlus(0);

                        FMODUnity.RuntimeManager.PlayOneShot(objectDeleteClip);
                        Samuel.AbsorbObject();

                        interacted = true;
                    }
                    else if (IsGreen(hit.collider.tag))
                    {
                        ObjectCreationProjectile.CreateProjectile(1, hit.collider.gameObject.transform.position);
                        hit.collider.gameObject.GetComponent<Blower>().Disapear();
                        hit.collider.gameObject.GetComponent<Blower>().SetIsDestroying();
                        hit.collider.gameObject.tag = "Untagged";
                        Destroy(hit.collider.gameObject, 0.5f);
                        ChargePlus(1);

                        FMODUnity.RuntimeManager.PlayOneShot(objectDeleteClip);
                        Samuel.AbsorbObject();

                        interacted = true;
                    }
                    else if (IsRed(hit.collider.tag))
                    {
                        ObjectCreationProjectile.CreateProjectile(2, hit.collider.gameObject.transform.position);
                        // Fire is destroyed immediately, with no fade-out and no untagging.
                        Destroy(hit.collider.gameObject);
                        ChargePlus(2);

                        FMODUnity.RuntimeManager.PlayOneShot(objectDeleteClip);
                        Samuel.AbsorbObject();

                        interacted = true;
                    }
                    else if (InkedInput.DrawButtonDown())
                    {
                        // Before the first draw lastDrawnIndex is -1, which CanInst rejects, so
                        // this does nothing.
                        TryInstObject(lastDrawnIndex);
                    }
                }
            }
        }

        //object creation functionality
        if (!InkedInput.IsKeyboard() && !isAdding)
        {
            //switch between all objects on spot
            if(InkedInput.CycleDirection() != 0 && DrawnObjects.drawnObjects.transform.childCount > 0)
            {
                // Cycling passes through a no-selection state at the ends. With 3 children,
                // forward presses go none, 0, 1, 2, none, and backward presses go none, 2, 1, 0,
                // none.
                bool skipIfZero = false;

                //destroy the previous objects glow
                if (lastHoveredDrawnObject != null)
                {
                    if (IsBlue(lastHoveredDrawnObject.tag))
                        lastHoveredDrawnObject.GetComponent<BlueObject>().HoverEffect(false);
                    else if (IsGreen(lastHoveredDrawnObject.tag))
                        lastHoveredDrawnObject.GetComponent<Blower>().HoverEffect(false);

                    if(InkedInput.CycleDirection() == 1)
                    {
                        // Wrapping to 0 means the last child was passed, so the selection is
                        // cleared instead of child 0 being selected.
                        lastHoveredDrawnObjectIndex = (lastHoveredDrawnObjectIndex + 1) % DrawnObjects.drawnObjects.transform.childCount;
                        if (lastHoveredDrawnObjectIndex == 0)
                        {
                            lastHoveredDrawnObject = null;
                            skipIfZero = true;
                        }
                    }   
                    else
                    {
                        if (lastHoveredDrawnObjectIndex == 0)
                        {
                            lastHoveredDrawnObject = null;
                            skipIfZero = true;
                        }

                        // childCount is added before subtracting 1 because C# % keeps the sign of
                        // the dividend; from 0 with 3 children this gives (0 + 3 - 1) % 3 = 2
                        // rather than -1.
                        lastHoveredDrawnObjectIndex = (lastHoveredDrawnObjectIndex + DrawnObjects.drawnObjects.transform.childCount - 1) % DrawnObjects.drawnObjects.transform.childCount;
                    }
                }
                else
                {
                    if (InkedInput.CycleDirection() == 1)
                        lastHoveredDrawnObjectIndex = 0;
                    else
                        lastHoveredDrawnObjectIndex = DrawnObjects.drawnObjects.transform.childCount - 1;
                }

                if(!skipIfZero)
                {
                    lastHoveredDrawnObject = DrawnObjects.drawnObjects.transform.GetChild(lastHoveredDrawnObjectIndex).gameObject;

                    if (IsBlue(lastHoveredDrawnObject.tag))
                        lastHoveredDrawnObject.GetComponent<BlueObject>().HoverEffect(true);
                    else if (IsGreen(lastHoveredDrawnObject.tag))
                        lastHoveredDrawnObject.GetComponent<Blower>().HoverEffect(true);
                }
            }
            else
            {
                // Gamepad cancel absorbs only the selected object and returns its charge;
                // interacted then stops the delete-all block from also firing.
                if (InkedInput.CancelButtonDown() && lastHoveredDrawnObject != null)
                {
                    if (IsBlue(lastHoveredDrawnObject.tag))
                    {
                        ObjectCreationProjectile.CreateProjectile(0, lastHoveredDrawnObject.transform.position);
                        lastHoveredDrawnObject.gameObject.GetComponent<BlueObject>().Disapear();
                        lastHoveredDrawnObject.tag = "Untagged";
                        ChargePlus(0);
                        Destroy(lastHoveredDrawnObject, 0.5f);
                    }
                    else if (IsGreen(lastHoveredDrawnObject.tag))
                    {
                        ObjectCreationProjectile.CreateProjectile(1, lastHoveredDrawnObject.transform.position);
                        lastHoveredDrawnObject.gameObject.GetComponent<Blower>().Disapear();
                        lastHoveredDrawnObject.gameObject.GetComponent<Blower>().SetIsDestroying();
                        lastHoveredDrawnObject.tag = "Untagged";
                        ChargePlus(1);
                        Destroy(lastHoveredDrawnObject, 0.5f);
                    }
                    else if (IsRed(lastHoveredDrawnObject.tag))
                    {
                        ObjectCreationProjectile.CreateProjectile(2, lastHoveredDrawnObject.transform.position);
                        ChargePlus(2);
                        Destroy(lastHoveredDrawnObject);
                    }

                    FMODUnity.RuntimeManager.PlayOneShot(objectDeleteClip);
                    Samuel.AbsorbObject();

                    interacted = true;
                }
                else if (InkedInput.DrawButtonDown() && !InkedInput.interactedThisFrame)
                {
                    TryInstObject(lastDrawnIndex);
                }

                // Glow is reapplied every frame while an object is selected; an object untagged
                // above no longer matches either colour.
                if (lastHoveredDrawnObject != null)
                {
                    if(IsBlue(lastHoveredDrawnObject.tag))
                        lastHoveredDrawnObject.GetComponent<BlueObject>().HoverEffect(true);
                    else if(IsGreen(lastHoveredDrawnObject.tag))
                        lastHoveredDrawnObject.GetComponent<Blower>().HoverEffect(true);
                }
            }
        }


        //delete all objects functionality 
        if (!interacted && !isAdding)
        {
            if (InkedInput.CancelButtonDown())
            {
                // On keyboard, any unused cancel press absorbs every drawn object. On gamepad this
                // happens only when nothing is selected, because cancel with a selection deletes
                // just that object.
                if(InkedInput.IsKeyboard() || (!InkedInput.IsKeyboard() && lastHoveredDrawnObject == null))
                {
                    DeleteAllBlue();
                    DeleteAllRed();
                    DeleteAllGreen();
                }
            }
        }

        // isAdding drops only here, after this frame's hover, delete and draw checks have all run
        // with it still set.
        if (cancelAdding)
        {
            isAdding = false;
            cancelAdding = false;
        }
    }


    /// <summary>
    /// While the wheel input is held, the wheel opens on the first frame and then tracks the
    /// hovered slot; releasing it closes the wheel and draws that slot. On keyboard, number keys
    /// draw directly.
    /// </summary>
    void HandleWheel()
    {
        //obj creation with wheel 
        if (InkedInput.WheelActive())
        {
            // The wheel cannot open while drawing is unavailable. If it is already open, this
            // return only skips hover tracking and the wheel stays open.
            if (!Samuel.samuelController.CanDraw() || InkedUIMenu.IsPaused() || !Samuel.isAlive)
                return;

            if (!isWheelActive)
            {
                isWheelActive = true;
                InkedUIWheel.ToggleWheel(true);
                // The current scale is saved before time is frozen, so closing restores the
                // previous value.
                lastTimeScale = Time.timeScale;
                Time.timeScale = 0.0f;
                if (Input.mousePresent)
                {
                    // The virtual pointer starts 5 pixels below the real mouse, and the system
                    // cursor is hidden.
                    wheelMousePosition = Input.mousePosition + new Vector3(0, -5.0f);
                    Cursor.visible = false;
                }

                // The camera's AudioSource and the listed FMOD buses pause while time is frozen,
                // and the ducking event plays meanwhile.
                CameraFollow.mainCamera.GetComponent<AudioSource>().Pause();

                foreach (string bus in wheelPauseBuses)
                    FMODUnity.RuntimeManager.GetBus(bus).setPaused(true);

                wheelPauseSoundEvent = FMODUnity.RuntimeManager.CreateInstance(wheelPauseSoundClip);
                wheelPauseSoundEvent.start();
            }

            //bind the outer wheel position
            if (Input.mousePresent && Vector3.Distance(wheelMousePosition, Input.mousePosition) > 50.0f)
            {
                // The virtual pointer is dragged so it ends exactly 50 pixels from the mouse. If
                // the mouse is 80 pixels away, the pointer moves 30 pixels toward it. The slot is
                // read from this pointer, not from the raw mouse.
                wheelMousePosition = Vector3.MoveTowards(wheelMousePosition, Input.mousePosition, Vector3.Distance(wheelMousePosition, Input.mousePosition) - 50.0f);
            }

            //get current hover
            int tempIndex = InkedInput.hoverIndex(wheelMousePosition);

            // A result of -2 leaves the hover unchanged; -1 means no slot.
            if (lastHoverIndex != tempIndex && tempIndex != -2)
            {
                if (lastHoverIndex != -1)
                {
                    //take last hover down
                    InkedUIWheel.Refresh(wheelObjectsActive, isBlowerTurbine, -1);
                }

                if (tempIndex != -1)
                {
                    //take new hover up
                    InkedUIWheel.Refresh(wheelObjectsActive, isBlowerTurbine, tempIndex);
                    lastHoverIndex = tempIndex;

                    // Plays the normal select sound or the disabled one, depending on whether the
                    // slot can be drawn right now.
                    if (CanInst(lastHoverIndex))
                        FMODUnity.RuntimeManager.PlayOneShot(wheelSelectClip);
                    else
                        FMODUnity.RuntimeManager.PlayOneShot(wheelSelectDisabledClip);
                }
                else
                {
                    //new hover will be -1
                    lastHoverIndex = -1;
                }
            }
        }
        else
        {
            // Also runs once on the first frame after load, because isWheelActive starts true.
            if (isWheelActive)
            {
                isWheelActive = false;
                InkedUIWheel.ToggleWheel(false);
                // Time stays frozen while the pause menu is open. A saved scale of 0 would leave
                // the game stopped after closing, so 1 is used instead.
                if (!InkedUIMenu.IsPaused())
                {
                    if (lastTimeScale != 0.0f)
                        Time.timeScale = lastTimeScale;
                    else
                        Time.timeScale = 1.0f;
                }

                Cursor.visible = true;
                // The close sound is skipped in the first second, which covers the start-up close
                // run.
                if(Time.timeSinceLevelLoad > 1.0f)
                    FMODUnity.RuntimeManager.PlayOneShot(wheelCloseClip);

                CameraFollow.mainCamera.GetComponent<AudioSource>().UnPause();

                foreach (string bus in wheelPauseBuses)
                    FMODUnity.RuntimeManager.GetBus(bus).setPaused(false);

                if (wheelPauseSoundEvent != null)
                    wheelPauseSoundEvent.triggerCue();
            }

            // Releasing over a slot draws it through TryInstObject, which ignores locked or empty
            // slots and ignores the request while an object is already being added.
            if (lastHoverIndex != -1)
            {
                //take last hover down
                InkedUIWheel.Refresh(wheelObjectsActive, isBlowerTurbine);

                //finally instantiate!
                TryInstObject(lastHoverIndex);
            }

            lastHoverIndex = -1;
        }

        //speed instant objects creation
        if (!InkedInput.WheelActive() && InkedInput.IsKeyboard())
        {
            // Keys 1 to 6 pick slots 0 to 5. Any sketch in progress is cancelled and isAdding is
            // cleared first, so the new key press replaces the current drawing instead of being
            // blocked by TryInstObject.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                Sketch.CancelSketch();
                isAdding = false;
                cancelAdding = false;
                TryInstObject(0);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                Sketch.CancelSketch();
                isAdding = false;
                cancelAdding = false;
                TryInstObject(1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                Sketch.CancelSketch();
                isAdding = false;
                cancelAdding = false;
                TryInstObject(2);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                Sketch.CancelSketch();
                isAdding = false;
                cancelAdding = false;
                TryInstObject(3);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                Sketch.CancelSketch();
                isAdding = false;
                cancelAdding = false;
                TryInstObject(4);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                Sketch.CancelSketch();
                isAdding = false;
                cancelAdding = false;
                TryInstObject(5);
            }
        }
    }

    /// <summary>
    /// Index 6, the turbine value stored in lastDrawnIndex, is checked as slot 4. Slots 0 to 3 use
    /// pool 0, slot 4 pool 1 and slot 5 pool 2; black pool 3 never enables drawing by itself. For
    /// example, slot 2 unlocked with chargesLeft[0] = 0 returns false.
    /// </summary>
    public bool CanInst(int index)
    {
        if(index == -1)
            return false;

        if(index == 6)
            index = 4;

        if (!WheelObjectsActive(index))
            return false;

        if (index < 4 && chargesLeft[0] > 0)
            return true;

        if (index == 4 && chargesLeft[1] > 0)
            return true;

        if (index == 5 && chargesLeft[2] > 0)
            return true;

        return false;
    }

    /// <summary>
    /// Drawing also requires that no object is currently being added.
    /// </summary>
    public void TryInstObject(int index)
    {
        if (CanInst(index))
        {
            if (!isAdding)
            {
                InstObject(index);
            }
        }
    }

    /// <summary>
    /// Slot 4 becomes the turbine index 6 when it is active. While any black charge remains, fire 5
    /// is swapped for prefab 7 and turbine 6 for prefab 8; the blower has no black variant. Charges
    /// are not spent here. lastDrawnIndex keeps the unswapped 5 or 6, so a redraw uses the black
    /// prefab again only if black charges still remain.
    /// </summary>
    public void InstObject(int index)
    {
        if (index == 4 && isBlowerTurbine)
            index = 6;

        int instIndex = index;

        if (index == 5 && ChargesLeft(3) > 0)
            instIndex = 7;
        else if (index == 6 && ChargesLeft(3) > 0)
            instIndex = 8;

        //if nothing is added further - instantiate and draw the object 
        Instantiate(instObjects[instIndex]);
        lastDrawnIndex = index;

        InkedUICharges.SetCurrentObject(index);

        // isAdding now blocks further drawing and hovering until a CancelAdding request is
        // processed.
        isAdding = true;
        Samuel.ReleaseObjects();
    }

    /// <summary>
    /// Unlocks a wheel slot and saves; the pool's charges are not changed.
    /// </summary>
    public void ActivateObject(int index)
    {
        wheelObjectsActive[index] = true;
        InkedUIWheel.Refresh(wheelObjectsActive, isBlowerTurbine);
        InkedSaveLoad.SaveLocal();
    }

    public void ActivateTurbine(bool isTurbineActive=true)
    {
        isBlowerTurbine = isTurbineActive;
        InkedUIWheel.Refresh(wheelObjectsActive, isBlowerTurbine);
        InkedSaveLoad.SaveLocal();
    }

    /// <summary>
    /// Same as ActivateTurbine, but without saving.
    /// </summary>
    public void ActivateTurbineCheats(bool isTurbineActive = true)
    {
        isBlowerTurbine = isTurbineActive;
        InkedUIWheel.Refresh(wheelObjectsActive, isBlowerTurbine);
    }

    /// <summary>
    /// Every object with one of these tags is absorbed: it fades out, is untagged, returns one
    /// charge, is destroyed after 0.5 seconds and plays its own delete sound.
    /// </summary>
    public void DeleteAllBlue()
    {
        string[] objectString = { "BlueSphere", "BlueCube", "BlueRamp", "BluePlank" };

        for (int i = 0; i < objectString.Length; i++)
        {
            GameObject[] objects = GameObject.FindGameObjectsWithTag(objectString[i]);

            for (int j = 0; j < objects.Length; j++)
            {
                ObjectCreationProjectile.CreateProjectile(0, objects[j].transform.position);
                objects[j].GetComponent<BlueObject>().Disapear();
                objects[j].tag = "Untagged";
                ChargePlus(0);
                Destroy(objects[j], 0.5f);

                FMODUnity.RuntimeManager.PlayOneShot(objectDeleteClip);
                Samuel.AbsorbObject();
            }
        }
    }

    /// <summary>
    /// Same as DeleteAllBlue, but Blower objects are also marked as destroying and charges go to
    /// pool 1.
    /// </summary>
    public void DeleteAllGreen()
    {
        GameObject[] objects;
        string[] objectString = { "GreenBlower" };

        for (int i = 0; i < objectString.Length; i++)
        {
            objects = GameObject.FindGameObjectsWithTag(objectString[i]);
            for (int j = 0; j < objects.Length; j++)
            {
                ObjectCreationProjectile.CreateProjectile(1, objects[j].transform.position);
                objects[j].GetComponent<Blower>().Disapear();
                objects[j].GetComponent<Blower>().SetIsDestroying();
                objects[j].tag = "Untagged";
                ChargePlus(1);
                Destroy(objects[j], 0.5f);

                FMODUnity.RuntimeManager.PlayOneShot(objectDeleteClip);
                Samuel.AbsorbObject();
            }
        }
    }

    /// <summary>
    /// Fire objects are destroyed immediately; each one returns a charge to pool 2.
    /// </summary>
    public void DeleteAllRed()
    {
        GameObject[] objects;
        string[] objectString = { "RedFire" };

        for (int i = 0; i < objectString.Length; i++)
        {
            objects = GameObject.FindGameObjectsWithTag(objectString[i]);
            for (int j = 0; j < objects.Length; j++)
            {
                ObjectCreationProjectile.CreateProjectile(2, objects[j].transform.position);
                ChargePlus(2);
                Destroy(objects[j]);

                FMODUnity.RuntimeManager.PlayOneShot(objectDeleteClip);
                Samuel.AbsorbObject();
            }
        }
    }

    /// <summary>
    /// Takes one charge from a pool, stopping at 0, then refreshes both UIs.
    /// </summary>
    public void ChargeMinus(int index)
    {
        if (chargesLeft[index] > 0)
            chargesLeft[index]--;

        InkedUICharges.Refresh(chargesLeft, 0.0f);
        InkedUIWheel.Refresh(wheelObjectsActive, isBlowerTurbine);
        Samuel.ReleaseObjects();
    }

    /// <summary>
    /// Returns one charge, capped at chargesMax; passes 0.5f to the charges UI where the other
    /// refreshes pass 0.0f.
    /// </summary>
    public void ChargePlus(int index)
    {
        if (chargesLeft[index] < chargesMax[index])
            chargesLeft[index]++;

        InkedUICharges.Refresh(chargesLeft, 0.5f);

        InkedUIWheel.Refresh(wheelObjectsActive, isBlowerTurbine);

        Samuel.ReleaseObjects();
    }

    /// <summary>
    /// Same as ChargePlus, but passes 0.0f to the UI and does not call Samuel.ReleaseObjects.
    /// </summary>
    public void ChargePlusInstant(int index)
    {
        if (chargesLeft[index] < chargesMax[index])
            chargesLeft[index]++;

        InkedUICharges.Refresh(chargesLeft, 0.0f);

        InkedUIWheel.Refresh(wheelObjectsActive, isBlowerTurbine);
    }

    /// <summary>
    /// Changes only the maximum; chargesLeft and the UI are not updated, so a raised maximum is
    /// filled only by later ChargePlus calls.
    /// </summary>
    public void AddCharge(int index)
    {
        chargesMax[index]++;
    }

    /// <summary>
    /// Lowering the maximum does not clamp chargesLeft or refresh the UI.
    /// </summary>
    public void RemoveCharge(int index)
    {
        chargesMax[index]--;
    }

    /// <summary>
    /// Prefix test that needs at least one character after the prefix: "BlueCube" counts as blue, a
    /// bare "Blue" tag does not. IsRed and IsGreen follow the same rule.
    /// </summary>
    public static bool IsBlue(string tag)
    {
        if (tag.Length > 4 && tag.Substring(0, 4).Equals("Blue"))
        {
            return true;
        }
        return false;
    }

    public static bool IsRed(string tag)
    {
        if (tag.Length > 3 && tag.Substring(0, 3).Equals("Red"))
        {
            return true;
        }
        return false;
    }

    public static bool IsGreen(string tag)
    {
        if (tag.Length > 5 && tag.Substring(0, 5).Equals("Green"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only requests the end of adding; isAdding is cleared at the end of the next
    /// HandleObjectCreation.
    /// </summary>
    public void CancelAdding()
    {
        cancelAdding = true;
    }

    public bool IsAdding()
    {
        return isAdding;
    }

    public int LastDrawnIndex()
    {
        return lastDrawnIndex;
    }

    public int ChargesMax(int i)
    {
        return chargesMax[i];
    }

    public bool WheelObjectsActive(int i)
    {
        return wheelObjectsActive[i];
    }

    public bool IsBlowerTurbine()
    {
        return isBlowerTurbine;
    }

    /// <summary>
    /// Each of the first three pools gets both left and max set to the saved remaining count, so a
    /// pool saved at 2 of 3 loads as 2 of 2. Black charges reset to 0, and every drawn object is
    /// destroyed, last child first.
    /// </summary>
    public void LoadObjectsScript(int[] chargesLeft_, bool[] wheelObjectsActive_, bool newIsBlowerTurbine)
    {
        for (int i = 0; i < 3; i++)
        {
            chargesLeft[i] = chargesLeft_[i];
            chargesMax[i] = chargesLeft_[i];
        }
        chargesLeft[3] = 0;
        chargesMax[3] = 0;

        for (int i = 0; i < 6; i++)
        {
            wheelObjectsActive[i] = wheelObjectsActive_[i];
        }
        isBlowerTurbine = newIsBlowerTurbine;

        InkedUICharges.Refresh(chargesLeft, 0.0f);
        InkedUIWheel.Refresh(wheelObjectsActive, isBlowerTurbine);

        int childCount = DrawnObjects.drawnObjects.transform.childCount;

        for (int i = childCount - 1; i >= 0; i--)
            Destroy(DrawnObjects.drawnObjects.transform.GetChild(i).gameObject);
    }

    public static int ChargesLeft(int index)
    {
        return objectsScript.chargesLeft[index];
    }

    /// <summary>
    /// Must be called before Start runs for Start's early return to take effect.
    /// </summary>
    public void OnCherryLoad()
    {
        cherryLoaded = true;
    }
}
