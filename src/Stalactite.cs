/*
 * Tints a placed object to match the terrain beneath it, then removes this component. Start gives
 * the collider the visible mesh and runs Init, which waits for Global.use.PointBelow on this
 * transform and then asks WorldInit for an added or multiplied ground color.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Stalactite : MonoBehaviour {
	
	public BlendType blendType;
	
	private Transform myTransform;
	
	public virtual IEnumerator Init () {
		yield return Global.use.StartCoroutine_Auto(Global.use.PointBelow(myTransform));
		
		if(blendType == BlendType.Additive)
			Common.@object._world.GetComponent<WorldInit>().OnAddColor(myTransform);
		else if(blendType == BlendType.Modulate)
			Common.@object._world.GetComponent<WorldInit>().OnMulColor(myTransform);

		
		// The extra frame lets the color calls settle before the component goes away.
		yield return null;
		
		Destroy(this);
	}
	public virtual void Awake () {
		myTransform = transform;
	}
	public virtual void Start () {
		MeshCollider Col = (MeshCollider)gameObject.collider;
		MeshFilter Filt = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
		Col.sharedMesh = Filt.sharedMesh;
		Col.convex = true;
		StartCoroutine_Auto(Init());
	}
}
