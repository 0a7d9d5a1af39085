using UnityEngine; 
using System.Collections;

[System.Serializable]
public class RadarMarker : MonoBehaviour
{
	public Vector2 vOffset;

	// store positions used for slerping
	private Vector3 vFrom;
	private Vector3 vTo;

	// Slerping and rotation factor
	private float lifetime;
	private float speed;
	private float angle;
	private float lerp;

	// my transform
	private Transform myTransform;

	public RadarMarker ()
	{
		// Default values
		speed = 5f;
	}
	
	public void Awake ()
	{
		myTransform = transform;
	}
	
	public void Start ()
	{
		// Use fade, radar material
		Common.tool.MeshCustom (myTransform, new Color (0.8f, 0.8f, 0.8f, 1f), new Vector2 (vOffset.x / 8, -vOffset.y / 8));
		Common.tool.StartCoroutine_Auto (Common.tool.MeshFlashAndKill (myTransform, Color.white, 0.6f, 0.6f, 0));
	}
	
	public IEnumerator OnTrace (Vector3 _v)
	{
		// Attach to target
		while (myTransform) {
			// Move the item
			myTransform.position = Vector3.Lerp (myTransform.position, _v, 3.4f * Common.tool.gameTimeScale * Time.deltaTime);

			// Make it spins
			myTransform.localEulerAngles = new Vector3 (myTransform.localEulerAngles.x, myTransform.localEulerAngles.y, myTransform.localEulerAngles.z + Common.tool.gameTimeScale * Time.deltaTime * 120);
			yield return null;
		}
	}
	
	public IEnumerator OnLaunch (Vector3 _v)
	{
		// remember the position
		vFrom = myTransform.position;
		// Overshoots half a unit along _v's direction from the origin: (2,0,0) becomes (2.5,0,0).
		vTo = _v + (_v.normalized * 0.5f);
		angle = Vector3.Angle (vFrom, vTo);
		// Degrees between position vectors; speed 5 over 50 degrees gives 0.5, arriving after 2
		// scaled seconds.
		lerp = speed * speed / angle;
   
		// Slerp clamps past 1, so the marker then rests at vTo until destroyed.
		while (myTransform) {
			// keep track of time since start
			lifetime += Common.tool.gameTimeScale * Time.deltaTime;
        
			// slerp it
			myTransform.position = Vector3.Slerp (vFrom, vTo, lerp * lifetime);

			// Make it spins
			myTransform.localEulerAngles = new Vector3 (myTransform.localEulerAngles.x, myTransform.localEulerAngles.y, myTransform.localEulerAngles.z + Common.tool.gameTimeScale * Time.deltaTime * 120);
			yield return null;
		}
	}
}
