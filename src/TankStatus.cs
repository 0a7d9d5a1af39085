/*
 * Shows a live stat panel for the player tank in this object's TextMesh. Awake caches the
 * TextMesh, and Start fetches the UnitInit and kb components from Global.use._player. Update then
 * rebuilds the whole text every frame from those two components and from Global.use counters, one
 * labelled line per stat.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class TankStatus : MonoBehaviour
{
    private TextMesh tm;

    private UnitInit uS;

    private kb cS;

    private Transform myTransform;

    public virtual void Awake()
    {
        myTransform = transform;
        // Update writes to this on every frame, so a TextMesh must sit on this same object.
        tm = (TextMesh)GetComponent(typeof(TextMesh));
    }

    public virtual void Start()
    {
        // Global.use._player must already be set when Start runs and must carry both UnitInit and
        // kb, because Update reads both every frame.
        uS = (UnitInit)Global.use._player.GetComponent(typeof(UnitInit));
        cS = (kb)Global.use._player.GetComponent(typeof(kb));
    }

    public virtual void Update()
    {
        // The nested op_Addition calls concatenate left to right from the innermost "Health   ",
        // so the first line reads like "Health   80/100". Each later label starts with a newline,
        // and every label is padded to nine characters so the values line up in one column.
        tm.text = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("Health   ", cS.health_cur), "/"), cS.health_max), "\nRegen    "), cS.hp_regen_rate), "\nSpd MAX  "), uS.mySpeed_max), "\nSpd CUR  "), uS.mySpeed_cur), "\nAgility  "), uS.myAgility), "\nCargo    "), cS.cargo_max), "\nKills    "), Global.use.kills), "\nRank     "), Global.use.rank), "\nLevel    "), cS.level), "\nAggro    "), cS.aggro), "\nAttacked "), cS.attacked), "\nRage     "), Global.use.rage_speed), "\nTracking "), uS.trackingSpeed);
    }

    public virtual void Main()
    {
    }
}
