/*
 * Shows up to three bar meshes under a button as a level count and blinks the next level when its
 * price fits the bounty. Awake finds and hides the bars, then Start sets their texture offset.
 * CallBarStatus lights bars up to the current status and starts BlinkBar on the first affordable
 * unfilled bar. The shared deblink flag ends any running blink.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ButtonBar : MonoBehaviour
{
    /// <summary>
    /// Index equals level: bar 0 is the first level, bar 2 the third.
    /// </summary>
    private Transform[] bars;

    private int i;

    public bool weaponBar;

    public Vector2 vOffset_start;

    public Color barColor;

    /// <summary>
    /// Never assigned, so it stays 0 and each blink fades between black and barColor scaled by
    /// alpha_max.
    /// </summary>
    private int alpha_min;

    public float alpha_max;

    private float fade_time;

    private ButtonInit buttonScript;

    private Transform myTransform;

    private bool deblink;

    public ButtonBar()
    {
        this.barColor = new Color(0.4f, 0.4f, 0.4f, 1f);
        this.alpha_max = 0.33f;
        this.fade_time = 0.5f;
    }

    public virtual void Awake()
    {
        this.myTransform = base.transform;
        this.bars = RuntimeServices.NewArray(typeof(Transform), 3) as Transform[];
        this.bars[0] = this.myTransform.Find("root/bar0");
        this.bars[1] = this.myTransform.Find("root/bar1");
        this.bars[2] = this.myTransform.Find("root/bar2");

        foreach (Transform bar in this.bars)
        {
            bar.renderer.enabled = false;
        }

        this.buttonScript = (ButtonInit)base.transform.GetComponent(typeof(ButtonInit));
    }

    /// <summary>
    /// Non-weapon bars rebuild at once. Weapon bars wait 0.2s, then stop blinking when _others is
    /// true and this is not the selected weapon, or when _others is false and it is.
    /// </summary>
    public virtual IEnumerator ResetBarBlink(bool _others)
    {
        if (!this.weaponBar)
        {
            base.StartCoroutine(this.CallBarStatus(Global.use.clones));
        }
        else
        {
            yield return new WaitForSeconds(0.2f);

            if (this.buttonScript.weaponIndex != Global.use.weaponSelected)
            {
                if (_others)
                {
                    this.deblink = true;
                }
            }
            else if (!_others)
            {
                this.deblink = true;
            }
        }
    }

    public virtual void HideBars()
    {
        foreach (Transform bar in this.bars)
        {
            this.HideBar(bar);
        }
    }

    public virtual void HideBar(Transform _bar)
    {
        // Bars already hidden keep their current color.
        if (_bar.renderer.enabled)
        {
            Common.tool.MeshColor(_bar, Color.black);
            _bar.renderer.enabled = false;
        }
    }

    public virtual IEnumerator BlinkBar(int _i)
    {
        float t = default(float);

        while (this.bars[_i].renderer.enabled && !this.deblink)
        {
            t = 0f;

            while (t < 1f)
            {
                if (this.deblink)
                {
                    break;
                }
                // At 6.67 per second the fade-in takes about 0.15s, and the fade-out below at 3.33
                // takes about 0.3s.
                t += Time.deltaTime * 6.66666651f;
                Common.tool.MeshColor(this.bars[_i], this.barColor * Mathf.Lerp((float)this.alpha_min, this.alpha_max, t));
                yield return null;
            }

            t = 0f;

            while (t < 1f)
            {
                if (this.deblink)
                {
                    break;
                }
                t += Time.deltaTime * 3.33333325f;
                Common.tool.MeshColor(this.bars[_i], this.barColor * Mathf.Lerp(this.alpha_max, (float)this.alpha_min, t));
                yield return null;
            }
        }

        // Runs once the loop ends, whether it was stopped by deblink or because the bar was
        // hidden.
        Common.tool.MeshColor(this.bars[_i], Color.black);
    }

    public virtual IEnumerator CallBarStatus(int _w)
    {
        int status = ((!this.weaponBar) ? Global.use.clones : Global.use.weaponStatus[_w]);
        int price = default(int);
        // Two frames with deblink set let a running BlinkBar see it and exit before the flag is
        // cleared for the new blink.
        this.deblink = true;
        yield return null;
        yield return null;
        this.deblink = false;
        this.i = 0;

        while (this.i < 3)
        {
            // With status 2, bars 0 and 1 are lit and only bar 2 can blink.
            if (this.i < status)
            {
                this.bars[this.i].renderer.enabled = true;
                Common.tool.MeshColor(this.bars[this.i], this.barColor * this.alpha_max);
            }
            else if (this.buttonScript.buttonOn || !this.weaponBar)
            {
                // For clone bars outside the Paid version, nothing beyond the owned levels is
                // shown.
                if (Common.tool.version != VersionType.Paid && !this.weaponBar)
                {
                    yield break;
                }
                // Weapon prices hold three entries per weapon, so weapon 1 at status 2 reads entry
                // 5.
                price = ((!this.weaponBar) ? Global.use.GetClonePrice() : Common.perks.weapons[_w * 3 + status].price);

                if (price <= Global.use.bounty)
                {
                    this.bars[this.i].renderer.enabled = true;
                    base.StartCoroutine(this.BlinkBar(this.i));
                    // Only the first affordable level blinks.
                    break;
                }
            }
            this.i++;
        }
    }

    public virtual void Start()
    {
        foreach (Transform bar in this.bars)
        {
            // The offset is divided by 8 and y is negated.
            Common.tool.MeshCustom(bar, Color.white, new Vector2(this.vOffset_start.x / 8f, -this.vOffset_start.y / 8f));
        }
    }

    public virtual void Main()
    {
    }
}
