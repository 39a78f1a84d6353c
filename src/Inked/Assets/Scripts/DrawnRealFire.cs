using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drawn fire that lights a real fire and burns the table, then returns one red charge after
/// lifetime.
/// </summary>
public class DrawnRealFire : MonoBehaviour
{
    public Renderer table; //set by the DrawnRealObject script on this

    public GameObject realFireParent; //set by the DrawnRealObject script on this

    public float lifetime = 7f;

    private bool isActionDone; //set by the Action
    private bool isUsed; //set by the DrawnRealObject script on this

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(RealFireAction());
    }

    /// <summary>
    /// After 1s the fire shows and the action counts as done. The charge returns lifetime seconds
    /// later (8s from start by default), and the table burn starts 1s after the fire.
    /// </summary>
    private IEnumerator RealFireAction()
    {
        yield return new WaitForSeconds(1);

        realFireParent.SetActive(true);

        isActionDone = true;

        StartCoroutine(ReturnCharge());
        StartCoroutine(BurnAppear());
    }

    private IEnumerator ReturnCharge()
    {
        yield return new WaitForSeconds(lifetime);

        ObjectCreationProjectile.CreateProjectile(Colour.RedColour, transform.position, false);//projectile
        ObjectsScript.objectsScript.ChargePlus(2);
        // Removes only this component. The game object, the fire and the table stay.
        Destroy(this);
    }

    private IEnumerator BurnAppear() {
        yield return new WaitForSeconds(1f);

        table.enabled = true;
        float i = 0;
        while (i < 1f)
        {
            table.material.SetFloat("_Level", 1 - i);
            yield return null;
            // 0.2 per second, so the burn takes about 5s after its 1s delay.
            i += 0.2f * Time.deltaTime;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.Equals(Samuel.samuel))
        {
            Samuel.SamDie(SamuelDeathType.Heat);
        }
    }

    public bool IsActionDone() {
        return isActionDone;
    }

    public bool IsUsed() {
        return isUsed;
    }

    public void SetIsUsed() {
        isUsed = true;
    }

}
