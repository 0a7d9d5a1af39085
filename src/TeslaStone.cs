/*
 * Runs a fixed hazard as one coroutine started in Start. After a start-up delay it places a burst
 * effect above itself. From then on it zaps the player with lightning when the player is in range
 * and in line of sight, and throws idle sparks otherwise. It paces itself with a randomised
 * period.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class TeslaStone : MonoBehaviour 
{	
	
	private float offsetY = 2.1f;
	
	private Vector3 vFrom, vTo;

	private Transform myTransform;
	
	private float period = 0.2f;
	public float hitRadius = 7;
	
	private RaycastHit hit;
	
	private Transform fx;
	
	/// <summary>
	/// Only bit 9 is set, so the raycast sees colliders on layer 9 alone.
	/// </summary>
	private LayerMask layerMask = 512;

	
	public IEnumerator HuntPlayer()
	{
		

		yield return new WaitForSeconds(1);
		
		// vFrom is fixed here, so every later bolt starts 2.1 units above where the stone stood
		// after the first second.
		vFrom = myTransform.position + myTransform.up*offsetY;		
		fx = (Transform)Instantiate(Global.use.explosionFxPrefab.transform, vFrom, Common.@object._camera.rotation); 
		Common.tool.MeshCustom(fx, Color.white, new Vector2(0.75f, -0.125f) );
		fx.localScale *= 1.5f;
		fx.tag = "fx_billboard";			
		fx.parent = Global.use._billboards.transform; 
		// A random wait of 0 to 2 s staggers stones that start together.
		yield return new WaitForSeconds(2*Random.value);
		
		
		while (myTransform)
		{
			// While gameTimeScale is 0 nothing fires, but the loop still waits the last period.
			if (Common.tool.gameTimeScale != 0)
			{
				vTo = Global.use._player.position + Global.use._player.up;
			
				if (Vector3.Distance(vFrom, vTo) < hitRadius)
				{	
					period = 0.2f + 0.2f*Random.value;
															
					if (Physics.Raycast(vFrom, vTo - vFrom, out hit, hitRadius, layerMask))
					{						
						if (hit.collider.CompareTag("Player")) 
						{		
							Common.tesla.InitBolt(BoltStyle.Lightning, vFrom, vTo);
							Global.use._player.SendMessage("OnHazard", 0.33f);							
						}
					}
										
				}
				else
				{
					period = 1;
					// Throws a spark about 40% of the time, to a point 4 units from vFrom in a
					// random direction.
					if (Random.value > 0.6f) Common.tesla.InitBolt(BoltStyle.Spark, vFrom, vFrom+Random.onUnitSphere*4);
				}
			}
		
			yield return new WaitForSeconds(period);
		}
		
	}
	
	public void Awake() 
	{
		myTransform = transform;
	}
	
	public void Start() 
	{		
		StartCoroutine( HuntPlayer() );
	}
	
}
