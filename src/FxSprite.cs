/*
 * Shows a brief tinted sprite effect. On Start it tints the child "root" mesh and shifts its
 * texture offset, flashes it up and down, and drifts the object outward. It then destroys the
 * object once the flash ends.
 */
using UnityEngine;

[System.Serializable]
public class FxSprite : MonoBehaviour 
{
	public Color cColor = new Color(1,1,1,0.1f);
	public float lifetime = 1.5f;
	public float distance = 2;
	private float peakTime = 0.2f;
	public Vector2 vOffset;
	
	private Transform meshRoot;
	private Transform myTransform;
	
	
	
	public void Awake() 
	{
		meshRoot = transform.Find("root");		
		myTransform = transform;
		
	}
	
	public void Start() {
		
		animation.CrossFade("active");
		// The offset is divided by 8 and its y is negated, so vOffset (3,2) becomes (0.375,
		// -0.25).
		Common.tool.MeshCustom(meshRoot, cColor, new Vector2(vOffset.x/8, -vOffset.y/8));
		Common.tool.StartCoroutine_Auto( Common.tool.MeshFlash(meshRoot, cColor, lifetime*0.5f, lifetime*0.5f, peakTime) );
		// The target lies along the line from the world origin through the current position, so a
		// sprite at (0,0,3) ends at (0,0,5).
		Common.tool.StartCoroutine_Auto( Common.tool.ObjectMove(myTransform, myTransform.position + myTransform.position.normalized*distance, lifetime, OrientType.CameraSpace, EaseType.In) );
		// With the defaults this is 1.5 + 0.2 = 1.7 s.
		Destroy(gameObject, lifetime+peakTime);		
		
		
	}
	
}
