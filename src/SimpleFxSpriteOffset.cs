/*
 * Tints its own mesh and shifts its texture offset once on Start. When orbit is set, it also keeps
 * spinning the object about its local z axis.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SimpleFxSpriteOffset : MonoBehaviour 
{
	public Color cColor = new Color(0.5f,0.5f,0.5f,0.5f);
	public Vector2 vOffset;
	
	private Transform myTransform;
	
	public bool orbit;
	
	public void Awake() 
	{
		myTransform = transform;
	}
	
	public IEnumerator Orbit()
	{
		Vector3 vRotation = myTransform.localEulerAngles;
		while (true)
		{
			// Adds 50 degrees per second, with no end condition of its own.
			vRotation.z+= Time.deltaTime*50f;
			myTransform.localEulerAngles = vRotation;
			yield return null;
		}
	}
	
	public void Start() {
		
		Common.tool.MeshCustom(myTransform, cColor, new Vector2(vOffset.x/8, -vOffset.y/8));
		if (orbit) StartCoroutine( Orbit() );
		
		
	}
	
}
