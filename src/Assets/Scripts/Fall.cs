/*
 * Kills Samuel by falling when his position is inside a box centred on this object and sized by
 * its local scale.
 */
using UnityEngine;

public class Fall : MonoBehaviour
{
    void Start()
    {
        fallBounds = new Bounds(transform.position, transform.localScale);
    }
    void Update()
    {

        if (fallBounds.Contains(Samuel.samuelTran.position) && Samuel.isAlive)
        {
            //Samuel falls in a hole and dies
            Samuel.SamDie(SamuelDeathType.FallInHole);
        }
    }

    private Bounds fallBounds;
}
