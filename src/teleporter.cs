/*
 * Plays a teleport effect by scrolling the material's texture. Once, after a short delay, it hides
 * the player and calls Global.use.Splasher.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Teleporter : MonoBehaviour {
	
	public Color fxColor;
	
	private float counter;
	private float counter_max;
	private float time_peak;
	
	private bool bActive;
	
	public Teleporter () {
		counter_max = 2;
		time_peak = 0.2f;
	}
	public virtual void Awake () {
		renderer.enabled = false;
	}
	
	public virtual void Start () {
		Common.tool.MeshCustom(transform,fxColor);
	}
	
	public virtual IEnumerator FxStart (int _index) {
		while(true){
			renderer.enabled = true;
			
			counter += Time.deltaTime;
			// counter wraps to 0 after 2 seconds, so the texture offset scrolls from 0 to -2 and
			// then repeats.
			if(counter > counter_max) counter = 0;
			
			renderer.material.SetTextureOffset("_MainTex",new Vector2(0,-counter));
			
			// bActive is never reset, so the player shutdown and Splasher run only once per
			// component, starting about 0.2 s in.
			if(counter > time_peak && !bActive) {
				bActive = true;
				
				Global.use.playerIsOn = false;
				
				Common.@object._sound.parent=null;
				
				Global.use.plr_bS.isActive = false;
				Global.use._player.gameObject.SetActiveRecursively(false);
				
				yield return new WaitForSeconds(0.33f);
				
				Global.use.Splasher(_index);
			}
			yield return new WaitForSeconds(Time.deltaTime);
		}
	}
}
