using System;
using Boo.Lang.Runtime;
using UnityEngine;

/// <summary>
/// Text readout of the player's stats, rebuilt every frame.
/// </summary>
[Serializable]
public class TankStatus : MonoBehaviour
{
    private TextMesh tm;

    private UnitInit p;

    private kb c;

    private Transform myTransform;

    public virtual void Awake()
    {
        myTransform = transform;
        tm = (TextMesh)GetComponent(typeof(TextMesh));
    }

    /// <summary>
    /// The player is looked up in Start, so Global.use._player must exist by then.
    /// </summary>
    public virtual void Start()
    {
        p = (UnitInit)Global.use._player.GetComponent(typeof(UnitInit));
        c = (kb)Global.use._player.GetComponent(typeof(kb));
    }

    public virtual void Update()
    {
        // Each label is padded to nine characters so the values line up in one column. Adding a
        // line means adding one label and one value pair to the nested concatenation, in the order
        // shown.
        tm.text = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("Health   ", c.health_cur), "/"), c.health_max), "\nRegen    "), c.hp_regen_rate), "\nSpd MAX  "), p.mySpeed_max), "\nSpd CUR  "), p.mySpeed_cur), "\nAgility  "), p.myAgility), "\nCargo    "), c.cargo_max), "\nKills    "), Global.use.kills), "\nRank     "), Global.use.rank), "\nLevel    "), c.level), "\nAggro    "), c.aggro), "\nAttacked "), c.attacked), "\nRage     "), Global.use.rage_speed), "\nTracking "), p.trackingSpeed);
    }

    public virtual void Main()
    {
    }
}
