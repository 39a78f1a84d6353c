/*
 * Models shared water pressure across three fountains. In each fountain, child 0 is a box that
 * detects blocking objects, child 1 is a particle system whose startSpeed holds the pressure, and
 * child 2 is an area that lifts things. CheckObjects runs from Start on every fixed step and
 * pushes Samuel or BluePlank objects found in each area. Before the switch every speed is 0, so it
 * applies no force. The first OnSwitch starts the sound and CheckFountains, which every 0.2
 * seconds reads which fountains are blocked and sets new pressures through setData.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class PressurePuzzle : Switchable
{
    public GameObject fountain1;
    public GameObject fountain2;
    public GameObject fountain3;

    private ParticleSystem fountainPS1;
    private ParticleSystem fountainPS2;
    private ParticleSystem fountainPS3;

    private Transform fountainStart1;
    private Transform fountainStart2;
    private Transform fountainStart3;

    private Transform fountainArea1;
    private Transform fountainArea2;
    private Transform fountainArea3;

    /// <summary>
    /// True when that fountain's start box holds something other than Samuel or a BluePlank.
    /// CheckFountains writes these flags and CheckObjects reads them.
    /// </summary>
    private bool f1;
    private bool f2;
    private bool f3;

    private bool isOn;

    [EventRefAttribute]
    public string soundClip = "event:/Inked/Act 1/Water/Fountain (low to high pressure)";
    private EventInstance soundEvent;
    private ParameterInstance soundParam;

    void Start()
    {
        soundEvent = RuntimeManager.CreateInstance(soundClip);
        RuntimeManager.AttachInstanceToGameObject(soundEvent, transform, GetComponent<Rigidbody>());
        soundEvent.getParameter("Flow level", out soundParam);
        // The instance is created and stopped here, and OnSwitch starts it.
        soundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        fountainStart1 = fountain1.transform.GetChild(0);
        fountainStart2 = fountain2.transform.GetChild(0);
        fountainStart3 = fountain3.transform.GetChild(0);

        fountainPS1 = fountain1.transform.GetChild(1).GetComponent<ParticleSystem>();
        fountainPS2 = fountain2.transform.GetChild(1).GetComponent<ParticleSystem>();
        fountainPS3 = fountain3.transform.GetChild(1).GetComponent<ParticleSystem>();

        fountainArea1 = fountain1.transform.GetChild(2);
        fountainArea2 = fountain2.transform.GetChild(2);
        fountainArea3 = fountain3.transform.GetChild(2);

        // Zero speed keeps every fountain inert until the switch.
        fountainPS1.startSpeed = 0f;
        fountainPS2.startSpeed = 0f;
        fountainPS3.startSpeed = 0f;

        StartCoroutine(CheckObjects());
    }

    public override void OnSwitch(Switch newSwitch)
    {
        if (!isOn)
        {
            isOn = true;
            soundEvent.start();
            StartCoroutine(CheckFountains());
        }
    }

    private IEnumerator CheckFountains()
    {
        while (true)
        {
            // The flags are cleared and rebuilt without yielding, so CheckObjects never sees a
            // half-updated set.
            f1 = f2 = f3 = false;

            // OverlapBox takes half extents, so halving localScale gives an axis-aligned box the
            // size of the child's own scale.
            Collider[] colliders = Physics.OverlapBox(fountainStart1.position, fountainStart1.localScale / 2);

            foreach (Collider c in colliders)
            {
                if (!c.gameObject.Equals(Samuel.samuel) && !c.gameObject.tag.Equals("BluePlank"))
                {
                    f1 = true;
                }
            }

            colliders = Physics.OverlapBox(fountainStart2.position, fountainStart2.localScale / 2);

            foreach (Collider c in colliders)
            {
                if (!c.gameObject.Equals(Samuel.samuel) && !c.gameObject.tag.Equals("BluePlank"))
                {
                    f2 = true;
                }
            }

            colliders = Physics.OverlapBox(fountainStart3.position, fountainStart3.localScale / 2);

            foreach (Collider c in colliders)
            {
                if (!c.gameObject.Equals(Samuel.samuel) && !c.gameObject.tag.Equals("BluePlank"))
                {
                    f3 = true;
                }
            }

            // The branches cover all eight flag combinations, and the speeds always sum to 25. A
            // blocked fountain gets 5 and the rest goes to open ones. Example: only fountain 1
            // blocked gives 5, 10, 10, while fountains 1 and 3 blocked send 15 to fountain 2. The
            // first and last branches ignore f3.
            if (!f1 && !f2)
            {
                // Each area's height follows its speed. Speed 5 gives local y -0.25 and height 0.5
                // (top at 0), 10 gives y 0.5 and height 2 (top at 1.5), and 15 gives y 1 and
                // height 3 (top at 2.5).
                setData(10f, 10f, 5f, new Vector3(0f, 0.5f, 0f), new Vector3(1f, 2f, 1f), new Vector3(0f, 0.5f, 0f), new Vector3(1f, 2f, 1f), new Vector3(0f, -0.25f, 0f), new Vector3(1f,0.5f,1f));
            }
            else if (f1 && !f2 && !f3)
            {
                setData(5f, 10f, 10f, new Vector3(0f, -0.25f, 0f), new Vector3(1f, 0.5f, 1f), new Vector3(0f, 0.5f, 0f), new Vector3(1f, 2f, 1f), new Vector3(0f, 0.5f, 0f), new Vector3(1f, 2f, 1f));
            }
            else if (f1 && !f2 && f3)
            {
                setData(5f, 15f, 5f, new Vector3(0f, -0.25f, 0f), new Vector3(1f, 0.5f, 1f), new Vector3(0f, 1f, 0f), new Vector3(1f, 3f, 1f), new Vector3(0f, -0.25f, 0f), new Vector3(1f, 0.5f, 1f));
            }
            else if (!f1 && f2 && !f3)
            {
                setData(10f, 5f, 10f, new Vector3(0f, 0.5f, 0f), new Vector3(1f, 2f, 1f), new Vector3(0f, -0.25f, 0f), new Vector3(1f, 0.5f, 1f), new Vector3(0f, 0.5f, 0f), new Vector3(1f, 2f, 1f));
            }
            else if (!f1 && f2 && f3)
            {
                setData(15f, 5f, 5f, new Vector3(0f, 1f, 0f), new Vector3(1f, 3f, 1f), new Vector3(0f, -0.25f, 0f), new Vector3(1f, 0.5f, 1f), new Vector3(0f, -0.25f, 0f), new Vector3(1f, 0.5f, 1f));
            }
            else if (f1 && f2)
            {
                setData(5f, 5f, 15f, new Vector3(0f, -0.25f, 0f), new Vector3(1f, 0.5f, 1f), new Vector3(0f, -0.25f, 0f), new Vector3(1f, 0.5f, 1f), new Vector3(0f, 1f, 0f), new Vector3(1f, 3f, 1f));
            }

            yield return new WaitForSeconds(0.2f);
        }
    }

    private void setData(float s1, float s2, float s3, Vector3 p1, Vector3 sc1, Vector3 p2, Vector3 sc2, Vector3 p3, Vector3 sc3)
    {

        fountainPS1.startSpeed = s1;
        fountainPS2.startSpeed = s2;
        fountainPS3.startSpeed = s3;

        fountainArea1.localPosition = p1;
        fountainArea1.localScale = sc1;
        fountainArea2.localPosition = p2;
        fountainArea2.localScale = sc2;
        fountainArea3.localPosition = p3;
        fountainArea3.localScale = sc3;

        // Flow level is 1 only when some fountain is at the full pressure of 15.
        if (s1 == 15f || s2 == 15f || s3 == 15)
        {
            soundParam.setValue(1f);
        }
        else
        {
            soundParam.setValue(0f);
        }

    }

    private IEnumerator CheckObjects()
    {
        while (true)
        {

            Collider[] colliders = Physics.OverlapBox(fountainArea1.position, fountainArea1.localScale / 2);

            foreach (Collider c in colliders)
            {
                if (c.gameObject.Equals(Samuel.samuel) || c.gameObject.tag.Equals("BluePlank"))
                {
                    // A blocked fountain does not lift, but a plank in its area still gets torque.
                    if (!f1)
                    {
                        // VelocityChange is applied again on every fixed step while an object
                        // stays in the area, so a speed of 10 adds 20 units/s upward each step.
                        // Samuel also gets the speed along world forward. Every such object needs
                        // a Rigidbody.
                        c.GetComponent<Rigidbody>().AddForce((fountainPS1.startSpeed * 2) * Vector3.up, ForceMode.VelocityChange);
                        if (c.gameObject.Equals(Samuel.samuel))
                            c.GetComponent<Rigidbody>().AddForce(fountainPS1.startSpeed * Vector3.forward, ForceMode.VelocityChange);
                    }

                    if (c.gameObject.tag.Equals("BluePlank"))
                    {
                        // Torque scales with pressure as 5 × startSpeed about world forward, which
                        // is 25 at speed 5.
                        c.GetComponent<Rigidbody>().AddTorque(fountainPS1.startSpeed * 5 * Vector3.forward);
                    }
                }
            }

            colliders = Physics.OverlapBox(fountainArea2.position, fountainArea2.localScale / 2);

            foreach (Collider c in colliders)
            {
                if (c.gameObject.Equals(Samuel.samuel) || c.gameObject.tag.Equals("BluePlank"))
                {
                    if (!f2)
                    {
                        c.GetComponent<Rigidbody>().AddForce((fountainPS2.startSpeed * 2) * Vector3.up, ForceMode.VelocityChange);
                        if (c.gameObject.Equals(Samuel.samuel))
                            c.GetComponent<Rigidbody>().AddForce(fountainPS2.startSpeed * Vector3.forward, ForceMode.VelocityChange);
                    }

                    if (c.gameObject.tag.Equals("BluePlank"))
                    {
                        c.GetComponent<Rigidbody>().AddTorque(fountainPS2.startSpeed * 5 * Vector3.forward);
                    }
                }
            }

            colliders = Physics.OverlapBox(fountainArea3.position, fountainArea3.localScale / 2);

            foreach (Collider c in colliders)
            {
                if (c.gameObject.Equals(Samuel.samuel) || c.gameObject.tag.Equals("BluePlank"))
                {
                    if (!f3)
                    {
                        c.GetComponent<Rigidbody>().AddForce((fountainPS3.startSpeed * 2) * Vector3.up, ForceMode.VelocityChange);
                        if (c.gameObject.Equals(Samuel.samuel))
                            c.GetComponent<Rigidbody>().AddForce(fountainPS3.startSpeed * Vector3.forward, ForceMode.VelocityChange);
                    }

                    if (c.gameObject.tag.Equals("BluePlank"))
                    {
                        c.GetComponent<Rigidbody>().AddTorque(fountainPS3.startSpeed * 5 * Vector3.forward);
                    }
                }
            }

            yield return new WaitForFixedUpdate();
        }
    }

    void OnDestroy()
    {
        if (soundEvent != null)
        {
            soundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            soundEvent.release();
        }
    }
}
