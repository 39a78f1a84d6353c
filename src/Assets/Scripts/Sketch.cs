/*
 * Runs the placement preview for a drawn object. Each frame it casts a ray from the mouse or a
 * stick-driven simulated cursor and snaps the hit to a grid cell. It then lifts or shifts the cell
 * until the overlap boxes are free and eases the sketch toward it, showing a forbidden icon when a
 * floor, overlap or Samuel check fails. On the draw button it creates the real object under
 * DrawnObjects, spends ink through ObjectsScript, fires creation projectiles and destroys itself
 * shortly after. Cancel or the wheel discards it. The simulated cursor is static, so later
 * sketches start where it was left.
 */
using Rewired;
using System.Linq;
using UnityEngine;


public class Sketch : MonoBehaviour
{
    private bool isFloorAllowed;

    private bool isPositionAllowed;

    private bool isSamuelAbove;
    /// <summary>
    /// Tags of floors that cannot hold a drawing. IsFloorAllowed checks the first surface below
    /// each overlap box against these.
    /// </summary>
    public string[] forbiddenTags = new string[]
    {
        "Player",
        "NoDrawing",
        "RedFire",
        "Wood"

    };



    [FMODUnity.EventRef] public string drawClip = "event:/Inked/General/Object creation and absorption/Object drawing";



    //Type sketch
    public SketchType sketchType;

    //Object to create
    public GameObject toInstantiate;

    /// <summary>
    /// Counts quarter turns from Start and from rotation input. Only its remainder mod 4 is passed
    /// to blowers and turbines.
    /// </summary>
    private int sketchRotation;
    public bool allowRotation;
    //Oriented bounding boxes

    public Transform[] overlapBoxTransforms;

    //extender materials
    private System.Collections.Generic.List<Material> extenders = new System.Collections.Generic.List<Material>();
    /// <summary>
    /// Seconds the sketch must stay still before its extender parts fade back in.
    /// </summary>
    public float extendersShowDelay = 0.1f;

    public GameObject joystickCursor;
    //game object reference
    private GameObject joyCur;

    public GameObject forbiddenIcon;
    //game object reference
    private GameObject forbIcon;

    private Vector3 xzPos;

    private Vector3 lastPosition;
    private float lastMoveTime = 0f;

    /// <summary>
    /// Both alphas are shared by all extenders. startExtenderAlpha holds the alpha of the last
    /// extender found in Start.
    /// </summary>
    private float currentExtenderAlpha = 0f;
    private float startExtenderAlpha = 0f;
    /// <summary>
    /// Fallback offsets from the raycast hit, tried in order when lifting the sketch carries it out
    /// of view. They alternate one, then two, three and four cells back on z and right on x.
    /// </summary>
    Vector3[] sketchOffsets = new Vector3[]
    {
        new Vector3(0,0,-1),
        new Vector3(1,0,0),
        new Vector3(1,0,-1),
        new Vector3(0,0,-2),
        new Vector3(2,0,0),
        new Vector3(0,0,-3),
        new Vector3(3,0,0),
        new Vector3(0,0,-4),
        new Vector3(4,0,0)
    };
    private bool isDone = false;

    //Only used for joystick
    public GameObject creationProjectile;
    float controllerMouseSimMagnitude = 0;//A divider to change the speed of the mouse sim according to input (for nice fast/slowdowns)
    /// <summary>
    /// The minimum also scales raw stick input. The magnitude ramps from below this toward the
    /// maximum while the stick is held.
    /// </summary>
    const float controllerMouseSimMaxValue = 20f;
    const float controllerMouseSimMinValue = 7f;

    /// <summary>
    /// Initialised once at screen centre and kept between sketches. Start clamps it again in case
    /// the screen size changed.
    /// </summary>
    static Vector2 mouseSim = new Vector2(Screen.width / 2, Screen.height / 2);

    private static Sketch activeSketch = null;

    private void Start()
    {
        // The most recently started sketch becomes the one ActiveSketch returns.
        activeSketch = this;
        if (!InkedInput.IsKeyboard())
        {
            // A visible cursor is only needed when aiming with a controller.
            joyCur = Instantiate(joystickCursor);

        }
        forbIcon = Instantiate(forbiddenIcon);
        forbIcon.SetActive(false);
        // Initial yaw matches sketchRotation: Ramp 90° = 1 quarter, Plank 270° = 3, Blower and
        // Turbine 180° = 2.
        if (sketchType == SketchType.Ramp)
        {
            sketchRotation = 1;
            transform.Rotate(new Vector3(0, 90, 0));
        }
        else if (sketchType == SketchType.Plank)
        {
            sketchRotation = 3;
            transform.Rotate(new Vector3(0, 270, 0));
        }
        else if (sketchType == SketchType.Blower || sketchType == SketchType.Turbine)
        {
            sketchRotation = 2;
            transform.Rotate(new Vector3(0, 180, 0));
        }

        // Extenders are found by renderer name. Reading material gives each renderer its own
        // material instance, so hiding them here does not touch shared assets.
        foreach (Renderer c in GetComponentsInChildren<Renderer>())
        {
            if (c.name.Contains("extender"))
            {
                extenders.Add(c.material);
                startExtenderAlpha = c.material.color.a;
                Color tempc = c.material.color;
                tempc.a = 0f;
                c.material.color = tempc;
            }
        }

        currentExtenderAlpha = startExtenderAlpha;
        // Keeps the saved cursor in the central 80% of the screen. On a 1920-wide screen x stays
        // within 192..1728.
        if (mouseSim.x < Screen.width / 10) mouseSim.x = Screen.width / 10;
        if (mouseSim.x > Screen.width * 9 / 10) mouseSim.x = Screen.width * 9 / 10;
        if (mouseSim.y < Screen.height / 10) mouseSim.y = Screen.height / 10;
        if (mouseSim.y > Screen.height * 9 / 10) mouseSim.y = Screen.height * 9 / 10;
    }

    void Update()
    {
        // After placement the sketch only waits for its delayed destruction, so input is ignored.
        if (isDone || InkedUIMenu.IsPaused()) { return; }
        //You can rotate the object
        if (allowRotation && InkedInput.RotateDirection() != 0)
        {
            // RotateDirection may be negative, turning the sketch 90° the other way and lowering
            // the count.
            sketchRotation += (int)InkedInput.RotateDirection();
            transform.Rotate(new Vector3(0, 90 * InkedInput.RotateDirection(), 0));
        }
        //Check the extenders
        if (Vector3.Distance(transform.position, lastPosition) > 0.1f)
        {
            // A move of more than 0.1 restarts the still timer that controls the extenders.
            lastPosition = transform.position;
            lastMoveTime = Time.time;
        }
        // When still, extenders fade in at 1 alpha per second. While moving, they fade out ten
        // times faster, so they vanish quickly and return slowly.
        if (Time.time - lastMoveTime > extendersShowDelay)
        {
            if (currentExtenderAlpha == startExtenderAlpha) { }
            else
            {
                currentExtenderAlpha = Mathf.MoveTowards(currentExtenderAlpha, startExtenderAlpha, Time.deltaTime);
                foreach (Material m in extenders)
                {
                    Color c = m.color;
                    c.a = currentExtenderAlpha;
                    m.color = c;
                }
            }
        }
        else
        {
            if (currentExtenderAlpha == 0f) { }
            else
            {
                currentExtenderAlpha = Mathf.MoveTowards(currentExtenderAlpha, 0f, Time.deltaTime * 10f);
                foreach (Material m in extenders)
                {
                    Color c = m.color;
                    c.a = currentExtenderAlpha;
                    m.color = c;
                }
            }
        }

        //Validation of the object
        if (InkedInput.DrawButtonDown())
        {
            // These flags come from the placement pass of the previous frame, and the object is
            // created at that frame's snapped cell.
            if (isFloorAllowed && isPositionAllowed && !isSamuelAbove)
            {
                InkedInput.interactedThisFrame = true;
                GameObject createdObject = (GameObject)Instantiate(toInstantiate, xzPos, transform.rotation);
                createdObject.transform.SetParent(DrawnObjects.drawnObjects.transform);

                // The sketch becomes a child of the new object so it follows it until the sketch
                // is destroyed.
                transform.SetParent(createdObject.transform);

                //Sound
                FMODUnity.RuntimeManager.PlayOneShot(drawClip);

                Samuel.CreateObject();
                if (sketchType == SketchType.Blower)
                {
                    // Blower and Turbine both pass the quarter-turn count mod 4 to the same Blower
                    // component.
                    createdObject.GetComponent<Blower>().setBlowerRotation(sketchRotation % 4);
                }
                else if (sketchType == SketchType.Turbine)
                {
                    createdObject.GetComponent<Blower>().setBlowerRotation(sketchRotation % 4);
                }
                else if (sketchType == SketchType.Plank)
                {
                    // A plank is shifted 0.5 down and 1.5 forward in its own axes after creation.
                    createdObject.transform.Translate(0, -0.5f, 1.5f, Space.Self);
                }
                // + 0, + 1 ou +2

                int charge = TypeCode(sketchType);

                //The number removed from the inkspot's charge depends on the object drawn
                ObjectsScript.objectsScript.ChargeMinus(charge);
                // The pending add is cleared after the charge is spent.
                ObjectsScript.objectsScript.CancelAdding();

                if (sketchType == SketchType.Ramp)
                {
                    // The ramp's projectile starts slightly to its right and 0.2 below its centre.
                    ObjectCreationProjectile.CreateProjectile(charge, createdObject.transform.position + createdObject.transform.right * 0.1f + Vector3.down * 0.2f, true, 0f);
                }
                else if (sketchType == SketchType.Plank)
                {
                    ObjectCreationProjectile.CreateProjectile(charge, createdObject.transform.position, true, 0f);
                }
                else
                {
                    ObjectCreationProjectile.CreateProjectile(charge, createdObject.transform.position, true, 0f);
                }

                //Object that consumes 3 charge is fire or wind from a spot of fire
                if (sketchType == SketchType.RealFire || sketchType == SketchType.RealWind)
                {
                    // Real fire or wind also spends 3 on top of its type code. For example,
                    // RealFire spends 2 and then 3, each with its own projectile.
                    ObjectsScript.objectsScript.ChargeMinus(3);
                    ObjectCreationProjectile.CreateProjectile(3, createdObject.transform.position, true, 0f);
                }

                //This object needs the indicator effect to be removed
                if (sketchType == SketchType.RealWind)
                {
                    // Emission stops, and the existing particles move to the created object and
                    // are destroyed after 5 s so they fade out rather than vanish.
                    foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
                    {
                        ParticleSystem.EmissionModule em = ps.emission;
                        em.enabled = false;
                    }
                    // Children are walked from the end because SetParent removes each one from
                    // this transform, which would shift lower indices.
                    for (int i = transform.childCount - 1; i >= 0; i--)
                    {
                        Destroy(transform.GetChild(i).gameObject, 5f);
                        transform.GetChild(i).SetParent(createdObject.transform);
                    }
                }
                else if (sketchType == SketchType.RealFire)
                {
                    for (int i = transform.childCount - 1; i >= 0; i--)
                    {
                        Destroy(transform.GetChild(i).gameObject, 1f);
                        transform.GetChild(i).SetParent(createdObject.transform);
                    }
                }

                // The short delay keeps the sketch visible briefly. isDone blocks Update
                // meanwhile.
                Destroy(gameObject, 0.4f);
                isDone = true;
                transform.position = xzPos;

            }
        }
        else if (InkedInput.WheelActive() || InkedInput.CancelButtonDown())
        {
            ObjectsScript.objectsScript.CancelAdding();



            // Only the third child's particles are detached and kept for 5 s before destruction,
            // so the wind effect fades after a cancel.
            if (sketchType == SketchType.RealWind)
            {
                ParticleSystem.EmissionModule em = transform.GetChild(2).GetComponent<ParticleSystem>().emission;
                em.enabled = false;
                Destroy(transform.GetChild(2).gameObject, 5f);
                transform.GetChild(2).SetParent(null);
            }
            Destroy(gameObject);
        }
        else
        {
            //Make the object follow the mouse

            Vector2 rayCastDir = new Vector2();
            if (InkedInput.IsKeyboard())
                rayCastDir = Input.mousePosition;
            else
            {
                //Mouse* is simulated mouse
                float dirX = controllerMouseSimMinValue * InkedInput.GetWheelHorizotal() * Screen.width / 1920;
                // Stick input is scaled from a 1920×1080 reference. A full deflection on a
                // 1920-wide screen gives 7 pixels on x.
                float dirY = controllerMouseSimMinValue * InkedInput.GetWheelVertical() * Screen.height / 1080;

                // Small input from rest sets the magnitude to 0.6 × input. Otherwise it grows by 2
                // × input per second up to about 20, and releasing the stick resets it to 0.
                if (controllerMouseSimMagnitude < controllerMouseSimMinValue && new Vector2(dirX, dirY).magnitude < 5f)
                {
                    controllerMouseSimMagnitude = 0.6f * new Vector2(dirX, dirY).magnitude;//Scales linearly instead of 0 -> magnitude within a frame
                }
                else if (controllerMouseSimMagnitude < controllerMouseSimMaxValue)
                {
                    controllerMouseSimMagnitude += new Vector2(dirX, dirY).magnitude * 2 * Time.deltaTime;
                }
                if (dirX == 0f && dirY == 0f)
                    controllerMouseSimMagnitude = 0f;
                // The cursor moves magnitude pixels per frame along the stick direction, then is
                // clamped to the central 80% of the screen.
                mouseSim += new Vector2(dirX, dirY).normalized * controllerMouseSimMagnitude;
                mouseSim.x = Mathf.Clamp(mouseSim.x, Screen.width / 10, Screen.width * 9 / 10);
                mouseSim.y = Mathf.Clamp(mouseSim.y, Screen.height / 10, Screen.height * 9 / 10);
                rayCastDir = mouseSim;

            }

            Ray ray = CameraFollow.mainCamera.ScreenPointToRay(rayCastDir);
            RaycastHit hit = new RaycastHit();
            // Hits are sorted nearest first because RaycastAll returns them in no set order.
            RaycastHit[] hits = Physics.RaycastAll(ray).OrderBy(h => h.distance).ToArray();
            bool hasHit = hits.Length != 0;
            if (hits.Length != 0)
            {
                int hitsToIgnore = 0;
                hit = hits[0];

                // Fire can be drawn inside some burnables, so those hits are skipped to reach what
                // lies behind them.
                if (sketchType == SketchType.Fire)
                {
                    while (hit.collider.GetComponent<IBurnable>() != null && hit.collider.GetComponent<IBurnable>().CanDrawFireInsideObject())
                    {
                        hitsToIgnore++;
                        if (hitsToIgnore < (int)hits.Length)
                        {
                            hit = hits[hitsToIgnore];
                        }
                        else
                        {
                            hasHit = false;
                            break;
                        }
                    }
                }

                // Samuel's own collision layer is skipped. If every hit is skipped, hasHit is
                // false and the sketch does not move this frame.
                while (hit.collider.gameObject.layer == LayerMask.NameToLayer("SamuelCollision"))
                {
                    hitsToIgnore++;
                    if (hitsToIgnore < (int)hits.Length)
                    {
                        hit = hits[hitsToIgnore];
                    }
                    else
                    {
                        hasHit = false;
                        break;
                    }
                }
            }
            

            if (hasHit)
            {

                //Setting the joystick cursor's position
                if (joyCur != null ){
                    // The controller cursor sits 10 units toward the camera from the hit so it is
                    // drawn in front of the surface.
                    joyCur.transform.position = hit.point + CameraFollow.TowardsCamera(hit.point) * 10;

                }
                

                // Snapping: hit (2.6, 0.4, −1.5) becomes (3, 0, −1) through floor(x+0.49),
                // floor(y+0.5) and floor(z+0.51).
                xzPos = hit.point;
                //Get xzPos with a small offset to stop edge cases
                xzPos = new Vector3(Mathf.FloorToInt(xzPos.x + 0.49f), Mathf.FloorToInt(xzPos.y + .50f), Mathf.FloorToInt(xzPos.z + 0.51f));
                if (sketchType != SketchType.Fire)
                {
                    int safetyCounter = 0;
                    // Lifts the cell 0.1 at a time until no overlap box touches anything. If the
                    // lifted point leaves the viewport or goes behind the camera, the next
                    // fallback offset is tried. That point is snapped and lowered while still free
                    // (at most 1000 steps) to rest on what is below. Once the offsets run out,
                    // only lifting continues.
                    while (!IsPositionAllowed(xzPos))
                    {
                        xzPos += 0.1f * Vector3.up;
                        Vector3 tempVector3 = CameraFollow.mainCamera.WorldToViewportPoint(xzPos);
                        if (safetyCounter < sketchOffsets.Length && (tempVector3.x < 0.0f || tempVector3.x > 1.0f || tempVector3.y < 0.0f || tempVector3.y > 1.0f || tempVector3.z < 0.0f))
                        {
                            xzPos = hit.point + sketchOffsets[safetyCounter];
                            xzPos = new Vector3(Mathf.FloorToInt(xzPos.x + 0.49f), Mathf.FloorToInt(xzPos.y + .50f), Mathf.FloorToInt(xzPos.z + 0.51f));
                            for (int i = 0; IsPositionAllowed(xzPos) && i < 1000; i++)
                            {
                                xzPos += 0.1f * Vector3.down;
                            }
                            safetyCounter++;
                        }
                    }
                }
                else
                {
                    while (true)
                    {
                        // Fire only needs its own cell clear. Colliders that allow fire inside
                        // them or sit on the Ignore Raycast layer do not count, and anything else
                        // lifts the cell 0.1.
                        Collider[] inSketch = Physics.OverlapBox(xzPos, 0.45f * Vector3.one);
                        bool notcontinue = false;
                        foreach (var iterator in inSketch)
                        {
                            if ((iterator.GetComponent<IBurnable>() != null && iterator.GetComponent<IBurnable>().CanDrawFireInsideObject()) || iterator.gameObject.layer == LayerMask.NameToLayer("Ignore Raycast"))
                            {
                                continue;
                            }
                            notcontinue = true;
                        }
                        if (notcontinue)
                        {
                            xzPos += 0.1f * Vector3.up;
                            if (sketchType == SketchType.Plank) xzPos += 0.1f * Vector3.up;
                        }
                        else
                        {
                            break;
                        }
                    }
                }


                float distanceToTeleport = Vector3.Distance(transform.position, xzPos);
                if (distanceToTeleport > 20)
                {
                    // A target more than 20 units away is reached in one jump.
                    transform.position = Vector3.MoveTowards(transform.position, xzPos, distanceToTeleport);
                }

                // The sketch otherwise closes the gap at 20 times its length per second. At 60 fps
                // that is a third of the remaining distance per frame.
                transform.position = Vector3.MoveTowards(transform.position, xzPos, distanceToTeleport * 20 * Time.deltaTime);




                //Restrictions check
                isFloorAllowed = IsFloorAllowed(xzPos);
                isPositionAllowed = IsPositionAllowed(xzPos);
                isSamuelAbove = IsSamuelAbove(xzPos);
                if (isFloorAllowed && isPositionAllowed && !isSamuelAbove)
                {
                    forbIcon.SetActive(false);
                }
                else
                {
                    forbIcon.SetActive(true);

                    // This local shadows the field of the same name and holds the icon's previous
                    // position.
                    Vector3 lastPosition = forbIcon.transform.position;
                    forbIcon.transform.position = transform.position + CameraFollow.TowardsCamera(transform.position) * 2;

                    if (sketchType == SketchType.Plank)
                    {
                        // For a plank, the icon follows its first child instead of the sketch's
                        // origin.
                        forbIcon.transform.position = transform.GetChild(0).position + CameraFollow.TowardsCamera(transform.GetChild(0).position) * 2;
                    }


                    if (Vector3.Distance(lastPosition, forbIcon.transform.position) > 0.1f)
                    {
                        // The icon's material only changes when it has moved more than 0.1.
                        forbIcon.GetComponent<forbidden>().ChangeMaterial();
                    }
                }


            }
        }
    }

    /// <summary>
    /// Returns false if the position is a forbidden floor
    /// </summary>
    private bool IsFloorAllowed(Vector3 futurePos)
    {
        foreach (Transform box in overlapBoxTransforms)
        {
            // Each box keeps its offset from the sketch but moves to futurePos. Half extents of
            // 0.45 × scale shrink it slightly, and the cast is axis-aligned. Only the first
            // surface below is checked, and no hit counts as allowed.
            if (Physics.BoxCast(box.position + futurePos - transform.position, box.localScale * 0.45f, Vector3.down, out RaycastHit hit))
            {
                string tag = hit.collider.tag;
                foreach (string s in forbiddenTags)
                {
                    if (tag.Equals(s))
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Return false if a sketch overlap another object
    /// </summary>
    private bool IsPositionAllowed(Vector3 futurePos)
    {
        // Fire placement is checked by the overlap loop in Update instead.
        if (sketchType == SketchType.Fire) return true;
        foreach (Transform box in overlapBoxTransforms)
        {
            // Any collider inside any shrunken box makes the cell occupied.
            if (Physics.CheckBox(box.position - transform.position + futurePos, box.localScale * 0.45f))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Return true if Samuel is directly above a plank sketch
    /// </summary>
    private bool IsSamuelAbove(Vector3 futurePos)
    {
        if (sketchType != SketchType.Plank) return false;
        else
        {
            foreach (Transform box in overlapBoxTransforms)
            {
                // Casts 2 units upward from each plank box. The Player tag or an object named
                // footstepPlaceholder counts as Samuel.
                if (Physics.BoxCast(box.position - transform.position + futurePos, box.localScale * 0.45f, Vector3.up, out RaycastHit hit, Quaternion.identity, 2))
                {
                    if (hit.collider.tag == "Player" || hit.collider.name == "footstepPlaceholder")
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Returns the type code from the type of the sketch
    /// </summary>
    private int TypeCode(SketchType st)
    {
        // Returns the charge type an object consumes: 0 for plain shapes, 1 for wind objects, 2
        // for fire. Any other value falls back to 0.
        if (st == SketchType.Cube || st == SketchType.Sphere || st == SketchType.Ramp || st == SketchType.Plank) return 0;

        if (st == SketchType.Blower || st == SketchType.Turbine || st == SketchType.RealWind) return 1;

        if (st == SketchType.Fire || st == SketchType.RealFire) return 2;

        return 0;
    }

    /// <summary>
    /// Cancels the current sketch
    /// </summary>
    public static void CancelSketch()
    {
        // Acts on whichever Sketch the scene search finds, which need not be the one ActiveSketch
        // returns.
        if (FindObjectOfType<Sketch>() != null)
        {
            ObjectsScript.objectsScript.CancelAdding();
            Destroy(FindObjectOfType<Sketch>().gameObject);
        }
    }

    public static Sketch ActiveSketch()
    {
        return activeSketch;
    }

    public bool IsDone()
    {
        return isDone;
    }
    public void OnDestroy()
    {
        // Removes the cursor and icon this sketch instantiated, which are not its children.
        if(joyCur != null)
        Destroy(joyCur);
        Destroy(forbIcon);

    }

    /// <summary>
    /// All sketch types
    /// </summary>
    #region SketchType

    public enum SketchType
    {
        Cube,
        Sphere,
        Plank,
        Ramp,
        Blower,
        Fire,
        Turbine,
        RealFire,
        RealWind
    };
    #endregion
}
