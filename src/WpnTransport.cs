/*
 * Moves a fired shot, optionally homing on its owner's target, and when its flight ends spawns a
 * detonator and a death effect. OnCreate and NoShotFx must run before Start, which reads uS,
 * playerWeapon and noShotFx. Start sets the velocity, trail, mesh offset, rage scaling and muzzle
 * or wave effects, then launches LifeTime. LifeTime advances the shot each scaled frame and steers
 * it while homing. For non-wave shots it also calls Tracer, whose raycast hit ends flight early.
 * After flight the shot is tagged Corpse, may detonate, shows its hit effect and destroys itself.
 * OnTriggerEnter spawns extra detonators without ending flight.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class WpnTransport : MonoBehaviour
{
    public GameObject fxPrefab;

    /// <summary>
    /// Passed unchanged to WpnDetonator.SetDamage by both detonation paths.
    /// </summary>
    public float freezeMod;

    /// <summary>
    /// Wave shots pass x, y, z to ObjectScale. Muzzle effects pass x, z, y to MeshFlashAndKill, in
    /// that order. x+y+z−0.1 is also the last ObjectScale argument for the death effect.
    /// </summary>
    public Vector3 vFlashParams;

    /// <summary>
    /// Only y is read, and zero skips the death effect's ObjectScale call.
    /// </summary>
    public Vector3 vHitParams;

    /// <summary>
    /// Multiplied by 0.125 with y negated before going to MeshCustom, so (2, 3) becomes (0.25,
    /// -0.375).
    /// </summary>
    public Vector2 vOffset;

    /// <summary>
    /// Same 0.125 scaling and y negation, applied to the muzzle and death effects.
    /// </summary>
    public Vector2 vFxOffset;

    /// <summary>
    /// Used only on player shots while Global.use.rage_cur is non-zero. It replaces vFlashParams on
    /// wave shots and the local scale on all others.
    /// </summary>
    public Vector3 vRageScale;

    public bool homing;

    public float agility;

    public BoltStyle trailStyle;

    public float trailScale;

    public bool wave;

    public bool billboardFx;

    /// <summary>
    /// Flight length in scaled seconds: LifeTime loops until lifetime_cur reaches it.
    /// </summary>
    public float lifetime;

    /// <summary>
    /// Steering stops once lifetime_cur reaches this.
    /// </summary>
    public float homingTime;

    public float start_speed;

    private bool noShotFx;

    /// <summary>
    /// Kept from the latest Tracer raycast so that LifeTime can place the death effect at the hit
    /// point.
    /// </summary>
    private RaycastHit hit;

    private float lifetime_cur;

    private Vector3 vVelocity;

    private UnitInit uS;

    private Transform myTransform;

    private Transform myTarget;

    private bool playerWeapon;

    private int l;

    public WpnTransport()
    {
        agility = 1f;
        trailStyle = BoltStyle.None;
        trailScale = 1f;
        billboardFx = true;
        lifetime = 1f;
        homingTime = 1f;
        start_speed = 5f;
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        l = other.gameObject.layer;
        // A collider on layer 9, 13 or 14 gets a detonator aimed at it, while the shot keeps
        // flying.
        if ((l == 9 || l == 13) || l == 14)
        {
            GameObject detonator = (GameObject)UnityEngine.Object.Instantiate(uS.detonatorPrefab, myTransform.position, Quaternion.LookRotation(Common.@object._camera.position));
            WpnDetonator wpnDetonator = (WpnDetonator)detonator.GetComponent(typeof(WpnDetonator));
            wpnDetonator.playerWeapon = playerWeapon;
            wpnDetonator.myTarget = other.transform;
            wpnDetonator.SetDamage(uS.cS.level, uS.damageMultiplier, freezeMod);
            return;
        }
    }

    public virtual void NoShotFx()
    {
        noShotFx = true;
    }

    public virtual void OnCreate(Transform owner)
    {
        uS = (UnitInit)owner.gameObject.GetComponent(typeof(UnitInit));
        // Player shots get start_speed scaled by 1 + mod_charge, so 5 with mod_charge 0.2 becomes
        // 6.
        if (owner.root.name == "unit_player")
        {
            playerWeapon = true;
            start_speed = start_speed + (start_speed * Common.perks.mod_charge);
            return;
        }
    }

    public virtual void Awake()
    {
        myTransform = transform;
        lifetime_cur = 0f;
    }

    public virtual void Start()
    {
        if (trailStyle != BoltStyle.None)
        {
            Common.tesla.InitTrail(trailStyle, myTransform, trailScale);
        }
        // Velocity takes the facing at spawn, before the rotation below changes it.
        vVelocity = myTransform.forward * start_speed;
        myTransform.parent = Global.use._charges.transform;
        Common.tool.MeshCustom(myTransform, new Vector2(vOffset.x * 0.125f, (-vOffset.y) * 0.125f));
        if (billboardFx)
        {
            myTransform.LookAt(Common.@object._camera);
        }
        else
        {
            // Non-billboard shots face along their velocity, with the camera direction as the up
            // hint.
            myTransform.rotation = Quaternion.LookRotation(vVelocity, Common.@object._camera.position - myTransform.position);
        }
        if (playerWeapon && Global.use.rage_cur != 0)
        {
            if (wave)
            {
                vFlashParams = vRageScale;
            }
            else
            {
                myTransform.localScale = vRageScale;
            }
        }
        if (wave)
        {
            Common.tool.StartCoroutine_Auto(Common.tool.ObjectScale(myTransform, vFlashParams.x, vFlashParams.y, vFlashParams.z));
            Common.tool.StartCoroutine_Auto(Common.tool.MeshFlash(myTransform, Color.white, 0.1f, lifetime * 0.4f, lifetime * 0.4f));
        }
        else if (fxPrefab && !noShotFx)
        {
            GameObject muzzleFx = (GameObject)UnityEngine.Object.Instantiate(fxPrefab, uS.cS.locatorGun.position + (uS.cS.locatorGun.forward * uS.cS.fireOffset), Common.@object._camera.rotation);
            muzzleFx.transform.parent = uS.cS.locatorGun;
            Common.tool.MeshCustom(muzzleFx.transform, new Vector2(vFxOffset.x * 0.125f, (-vFxOffset.y) * 0.125f));
            Common.tool.StartCoroutine_Auto(Common.tool.MeshFlashAndKill(muzzleFx.transform, Color.white, vFlashParams.x, vFlashParams.z, vFlashParams.y));
        }
        StartCoroutine_Auto(LifeTime());
    }

    public virtual void Detonate(Transform _target)
    {
        GameObject detonator = (GameObject)UnityEngine.Object.Instantiate(uS.detonatorPrefab, myTransform.position, Quaternion.LookRotation(Common.@object._camera.position));
        WpnDetonator wpnDetonator = (WpnDetonator)detonator.GetComponent(typeof(WpnDetonator));
        wpnDetonator.playerWeapon = playerWeapon;
        // With a null target, the detonator's myTarget is left as instantiated.
        if ((bool)_target)
        {
            wpnDetonator.myTarget = _target;
        }
        wpnDetonator.SetDamage(uS.cS.level, uS.damageMultiplier, freezeMod);
    }

    public virtual void Tracer()
    {
        // The ray spans twice one frame's unscaled travel, needs uS set, and ignores colliders
        // tagged Portal, Sensor, Charge, Bonus or Magnet.
        if ((Physics.Raycast(myTransform.position, vVelocity, out hit, (2 * vVelocity.magnitude) * Time.deltaTime) && (bool)uS) && hit.collider.tag != "Portal" && hit.collider.tag != "Sensor" && hit.collider.tag != "Charge" && hit.collider.tag != "Bonus" && hit.collider.tag != "Magnet")
        {
            // Only hits on layers 9 or 13 that are not tagged Corpse become myTarget. Any other
            // accepted hit still ends flight.
            if (hit.transform.gameObject.layer == 9 || hit.transform.gameObject.layer == 13)
            {
                if (!hit.transform.CompareTag("Corpse"))
                {
                    myTarget = hit.transform;
                }
            }
            // Setting lifetime_cur to lifetime makes the LifeTime loop exit at its next check.
            lifetime_cur = lifetime;
            return;
        }
    }

    public virtual System.Collections.IEnumerator LifeTime()
    {
        while (lifetime_cur < lifetime)
        {
            // While gameTimeScale is 0, the shot neither moves nor ages and only waits a frame.
            if (Common.tool.gameTimeScale != 0)
            {
                if (homing && !(lifetime_cur >= homingTime) && (bool)uS.myTarget)
                {
                    if (billboardFx)
                    {
                        myTransform.LookAt(Common.@object._camera);
                    }
                    Vector3 vGoal = (uS.vTargetPos - myTransform.position).normalized * start_speed;
                    float angle = Vector3.Angle(vVelocity, vGoal);
                    // Dividing by the angle shrinks the factor for wide gaps. With agility 90,
                    // deltaTime 0.02 and scale 1, a 45° gap gives 0.04 and a 9° gap gives 0.2. At
                    // angle 0 the factor is infinite, and Lerp clamps it to 1, giving vGoal.
                    vVelocity = Vector3.Lerp(vVelocity, vGoal, (agility * Time.deltaTime) * Common.tool.gameTimeScale / angle);
                }
                lifetime_cur = lifetime_cur + (Common.tool.gameTimeScale * Time.deltaTime);
                myTransform.position = myTransform.position + ((vVelocity * Time.deltaTime) * Common.tool.gameTimeScale);
                if (!wave)
                {
                    Tracer();
                }
            }
            yield return null;
        }
        // Tracer in other shots skips Corpse-tagged objects when choosing a target.
        transform.tag = "Corpse";
        // A shot with a target detonates on it. Without a target, only homing shots detonate, and
        // a non-homing miss spawns no detonator.
        if ((bool)myTarget)
        {
            Detonate(myTarget);
        }
        else
        {
            if (homing)
            {
                Detonate(null);
            }
        }
        if (!wave)
        {
            myTransform.renderer.enabled = false;
            if ((bool)fxPrefab)
            {
                // The effect appears at the last raycast hit point, or where the shot is when
                // its last raycast hit nothing.
                GameObject fxDeath = (GameObject)UnityEngine.Object.Instantiate(fxPrefab, hit.collider ? hit.point : myTransform.position, Common.@object._camera.rotation);
                if (!(bool)myTarget)
                {
                    // A shot ending with no target gets a larger effect, so a shot with local x
                    // scale 2 yields a death effect scaled 3 on every axis.
                    fxDeath.transform.localScale = (Vector3.one * myTransform.localScale.x) * 1.5f;
                }
                Common.tool.MeshCustom(fxDeath.transform, new Vector2(vFxOffset.x * 0.125f, (-vFxOffset.y) * 0.125f));
                Common.tool.StartCoroutine_Auto(Common.tool.MeshFlashAndKill(fxDeath.transform, Color.white, 0.12f, 0.22f, 0f));
                if (vHitParams.y != 0)
                {
                    // With vFlashParams (0.1, 0.2, 0.3), the last argument is 0.5.
                    Common.tool.StartCoroutine_Auto(Common.tool.ObjectScale(fxDeath.transform, 1f, vHitParams.y, ((vFlashParams.x + vFlashParams.y) + vFlashParams.z) - 0.1f));
                }
            }
        }
        UnityEngine.Object.Destroy(gameObject);
    }

    public virtual void Main()
    {
    }
}
