/*
 * Drives the legacy Animation component of a unit model. Awake caches the root's UnitInit, which
 * the coroutines read and whose bCanAttack they write. Start makes every clip play once on layer
 * 1, loops walk and idle for mobile units, loops "scared", and lifts "shot" and "weapon" to layer
 * 2. AnimSeePlayer and AnimLostPlayer play "up" and "down" only for stationary units and hold
 * attacks until the clip ends. StateChanged rescales speeds and then maps a state number to walk,
 * idle or scared.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Animator : MonoBehaviour
{
    private Transform myUnit;
    public float animSpeedCoeff = 1.2f;
    public float timeScale;

    private UnitInit uS;

    public void OnStart()
    {
        animation.Play("idle");
    }

    public void OnHideUnit(bool _hide)
    {
        // Find searches direct children only; if there is no "jRoot", the next line throws.
        Transform _jRoot = transform.Find("jRoot");
        _jRoot.gameObject.SetActiveRecursively(!_hide);
    }

    public IEnumerator AnimLostPlayer()
    {
        // Attacks are blocked at once, even for mobile units, and only AnimSeePlayer turns them
        // back on.
        uS.bCanAttack = false;
        if (!uS.bMobile)
        {
            yield return new WaitForSeconds(0.5f);
            animation.CrossFade("down");
            yield return new WaitForSeconds(animation["down"].clip.length);
        }
    }


    public IEnumerator AnimSeePlayer()
    {
        // A zero timeToFire skips the delay entirely.
        if (uS.timeToFire != 0)
            yield return new WaitForSeconds(uS.timeToFire);

        if (!uS.bMobile)
        {
            // A stationary unit cannot attack while the "up" clip plays, but a mobile unit can
            // attack straight after the delay.
            uS.bCanAttack = false;
            animation.CrossFade("up");
            yield return new WaitForSeconds(animation["up"].clip.length);
        }
        uS.bCanAttack = true;
    }

    //override speed values by coeff * timeScale
    public void CorrectSpeed()
    {
        foreach (AnimationState state in animation)
        {
            // For example, timeScale 1 and coefficient 1.2 give every state speed 1.2.
            state.speed = timeScale * animSpeedCoeff;
        }
        // Walk also scales with the unit's top speed, so mySpeed_max 2 gives 2 × 1.2 × 1 = 2.4.
        // The check skips units that have no walk clip.
        if (animation["walk"]) animation["walk"].speed = uS.mySpeed_max * animSpeedCoeff * timeScale;
    }

    //dedicated to transition walk/idle/alert
    public void StateChanged(int newState)
    {
        // Running this before every transition makes a changed timeScale take effect, and it
        // overwrites the fixed "scared" speed that Start set.
        CorrectSpeed();

        // State 2 is scared, state 1 is walk, and any other value is idle.
        if (newState == 2)
            animation.CrossFade("scared");
        else if (newState == 1)
            animation.CrossFade("walk");
        else
            animation.CrossFade("idle");
    }

    public void OnWeaponChange()
    {
        if (!animation["weapon"]) return;
        // Rewinding makes the clip restart even if it is still playing.
        animation["weapon"].time = 0;
        animation.CrossFade("weapon", 0.1f);
    }

    public void OnAttack()
    {
        animation["shot"].time = 0;
        animation.CrossFade("shot", 0.1f);
    }

    public void Awake()
    {
        // transform.root is the topmost ancestor, so this component can sit anywhere inside the
        // unit's hierarchy.
        myUnit = transform.root;
        uS = myUnit.GetComponent<UnitInit>();

    }

    public void Start()
    {
        float _timeScale = Common.tool.gameTimeScale;

        foreach (AnimationState _state in animation)
        {
            _state.wrapMode = WrapMode.Once;
        }

        if (uS.bMobile)
        {
            animation["walk"].wrapMode = WrapMode.Loop;
            animation["idle"].wrapMode = WrapMode.Loop;
            // This uses Common.tool.gameTimeScale, while CorrectSpeed later uses the timeScale
            // field.
            animation["walk"].speed = uS.mySpeed_max * animSpeedCoeff * _timeScale;
        }

        if (animation["scared"])
        {
            animation["scared"].wrapMode = WrapMode.Loop;
            animation["scared"].speed = 2;
        }

        foreach (AnimationState _state in animation)
        {
            // All clips share layer 1, and the next two lines raise shot and weapon to layer 2 so
            // they take precedence over layer-1 motion.
            _state.layer = 1;
        }

        animation["shot"].layer = 2;
        if (animation["weapon"]) animation["weapon"].layer = 2;
    }
}
