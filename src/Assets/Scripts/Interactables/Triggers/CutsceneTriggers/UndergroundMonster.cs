using UnityEngine;

/// <summary>
/// The underground monster: it crawls ahead at speed, its animation playing at that speed
/// unless a cutscene overrides the animation speed (0 ends the override).
/// </summary>
public class UndergroundMonster : MonoBehaviour
{
    public float speed = 1f;

    private Animator myAnimator;
    private float animatorSpeedOverride;

    void Awake()
    {
        myAnimator = GetComponent<Animator>();
    }

    void Update()
    {
        transform.position += speed * transform.forward * Time.deltaTime;

        if (myAnimator != null)
        {
            myAnimator.speed = animatorSpeedOverride > 0f ? animatorSpeedOverride : speed;
        }
    }

    public void OverrideAnimatorSpeed(float newAnimatorSpeed)
    {
        animatorSpeedOverride = newAnimatorSpeed;
    }
}
