using UnityEngine;

[System.Serializable]
public class PathArrow : MonoBehaviour
{

	// transform
	private Transform myTransform;
	private float myDistance;

	public void Start ()
	{
		// Refer to my transform
		myTransform = transform;
		// Custom offset
		Common.tool.MeshCustom (myTransform, new Vector2 (0.5f, -0.375f));
	}
	
	/// <summary>
	/// Runs after all Update calls, so marker and camera have moved this frame.
	/// </summary>
	public void LateUpdate ()
	{
		// Without a marker the renderer keeps its last visibility.
		if (Global.use.plr_bS.uS.myMarker) {
			// Measure the distance between the arrow and the marker
			myDistance = Vector3.Distance (myTransform.position, Global.use.plr_bS.uS.myMarker.position);
		
			// If the distance is still larger than the offset...
			if (myDistance > 0.33f) {
				// Point towards the marker
				myTransform.rotation = Quaternion.LookRotation (Global.use.plr_bS.uS.myMarker.position - myTransform.position, Common.@object._camera.position - myTransform.position);
			
				// Set the scale in z axis as the distance
				myTransform.localScale = new Vector3 (myTransform.localScale.x, myTransform.localScale.y, Mathf.Lerp (myTransform.localScale.z, myDistance, 9 * Time.deltaTime));
			
				// Make sure the renderer is on
				renderer.enabled = true;
				// Skips the hide below. At 60 fps, z scale closes 15% of its gap to the distance
				// each frame.
				return;
			}
		
			// Hide renderer
			renderer.enabled = false;
		}
	}
}
