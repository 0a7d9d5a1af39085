/*
 * Holds spawn settings for a spawner and hides its renderer unless Global.use.debugDraw is set.
 */
using UnityEngine;

[System.Serializable]
public class SpawnpointInit : MonoBehaviour {
	
	public int spawnerIndex;
	public float scaleCoeff = 1;
	public GameObject spawnpointVisualPrefab;
	public bool floating;
	
	public virtual void Start () {
		if(!Global.use.debugDraw && renderer)	renderer.enabled = false;
	}
}
