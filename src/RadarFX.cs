/*
 * Drives a radar indicator's tint and particles from whether its unit currently has a marker.
 * Start picks the unit (the object named unit_player when transmitter is set, otherwise this
 * object's root) and caches its UnitInit. RadarCheck, scheduled every period seconds from Main,
 * blends the tint toward green while a marker exists and toward red otherwise. On a
 * non-transmitter it also turns particle emission on with a rate set by marker distance, or off
 * when the marker is gone.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class RadarFX : MonoBehaviour
{
    private Transform myUnit;

    public UnitInit unitScript;

    private float distance;

    public bool transmitter;

    private float colorBlendSpeed;

    private float period;

    public RadarFX()
    {
        colorBlendSpeed = 30f;
        period = 0.5f;
    }

    public virtual void Start()
    {
        if (transmitter)
        {
            myUnit = GameObject.Find("unit_player").transform;
        }
        else
        {
            myUnit = transform.root;
        }
        unitScript = (UnitInit)myUnit.GetComponent(typeof(UnitInit));
    }

    public virtual void RadarCheck()
    {
        if ((bool)unitScript.myMarker)
        {
            renderer.material.SetColor("_TintColor", Color.Lerp(renderer.material.GetColor("_TintColor"), Color.green, colorBlendSpeed * Time.deltaTime));
            if (!transmitter)
            {
                distance = Vector3.Distance(unitScript.myMarker.position, unitScript.myAnchor.position);
                // At or beyond sensorDistance_max the emitter keeps whatever settings it had.
                if (!(distance >= unitScript.sensorDistance_max))
                {
                    // Emission rises as the marker nears: with sensorDistance_max 10, a distance
                    // of 5 gives sqrt(1) = 1, and a distance of 1 gives sqrt(5) ≈ 2.24, clamped to
                    // 2.
                    distance = Mathf.Clamp(Mathf.Sqrt(unitScript.sensorDistance_max / (2 * distance)), 0.4f, 2f);
                    particleEmitter.emit = true;
                    particleEmitter.minEmission = distance;
                    particleEmitter.maxEmission = distance;
                }
            }
        }
        else
        {
            if (!transmitter)
            {
                gameObject.particleEmitter.emit = false;
            }
            renderer.material.SetColor("_TintColor", Color.Lerp(renderer.material.GetColor("_TintColor"), Color.red, colorBlendSpeed * Time.deltaTime));
        }
    }

    public virtual void Main()
    {
        InvokeRepeating("RadarCheck", 0f, period);
    }
}
