using UnityEngine;

[System.Serializable]
public class PlayerSensor : MonoBehaviour
{
	private Transform myUnit;
	private Transform myTransform;
	private UnitInit unitScript;
	private SphereCollider myCollider;

	public void Awake ()
	{
		// Refer to my transforms
		myTransform = transform;
		// UnitInit is read from the root object; if absent, the radius setup below throws.
		myUnit = myTransform.root;
	
		// Refer to my unit script
		unitScript = (UnitInit)myUnit.GetComponent (typeof(UnitInit));
		
		// Add collider
		myCollider = (SphereCollider)gameObject.AddComponent ("SphereCollider");
		myCollider.isTrigger = true;
		myCollider.radius = unitScript.sensorDistance_max;
		myCollider.center = new Vector3 (0, 0, 0);
	
		// Add rigidbody
		gameObject.AddComponent ("Rigidbody");
		// A trigger needs a rigidbody to report contacts; kinematic stops physics moving it.
		gameObject.rigidbody.isKinematic = true;
		gameObject.rigidbody.useGravity = false;
	}

	public void Start ()
	{
	}
	
	/// <summary>
	/// Adds to the base maximum, not the current radius, so calls never accumulate.
	/// </summary>
	public void RebuildSensor (float _size)
	{
		// Adjust sensor radius as required
		myCollider.radius = unitScript.sensorDistance_max + _size;
	}
	
	public void OnTriggerEnter (Collider result)
	{
		// Add the object to the list
		if (result.CompareTag ("Enemy")) {
			Global.use.sensorTargets.Add (result.gameObject);
			Global.use.plr_bS.OnSensorUpdate ();
		}
	}

	public void OnTriggerExit (Collider result)
	{
		// Remove the object from the list
		if (result.CompareTag ("Enemy")) {
			Global.use.sensorTargets.Remove (result.gameObject);
			Global.use.plr_bS.OnSensorUpdate ();
		}
	}




}
