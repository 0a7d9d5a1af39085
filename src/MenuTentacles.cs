/*
 * At start, asks the shared tesla helper for one Synapse-style bolt per direct child of this
 * object, each running from the world origin to that child's position.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MenuTentacles : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake so that Start can enumerate the children through it.
    /// </summary>
    private Transform myTransform;

    public virtual void Awake()
    {
        myTransform = transform;
    }

    public virtual void Start()
    {
        System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(myTransform);
        while (enumerator.MoveNext())
        {
            object child = enumerator.Current;
            if (!(child is Transform))
            {
                child = RuntimeServices.Coerce(child, typeof(Transform));
            }
            Transform t = (Transform)child;
            Common.tesla.InitBolt(BoltStyle.Synapse, Vector3.zero, t.position);
            UnityRuntimeServices.Update(enumerator, t);
        }
    }

    public virtual void Main()
    {
    }
}
