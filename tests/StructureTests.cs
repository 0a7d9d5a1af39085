using System.Linq;
using UnityEngine;
using Xunit;

public class StructureTests
{
    /// <summary>Gives the object what a crystal prefab holds: a sprite that fades in, with a trigger, tagged "Collectable" on
    /// layer 15, filling cargo.</summary>
    internal static CollectableInit Crystal(GameObject go)
    {
        Level.Colour(Scenes.Visual(go));
        go.tag = "Collectable";
        go.layer = 15;
        ((SphereCollider)go.AddComponent(typeof(SphereCollider))).isTrigger = true;
        var crystal = (CollectableInit)go.AddComponent(typeof(CollectableInit));
        crystal.canCargo = crystal.canBlend = true;
        return crystal;
    }
}
