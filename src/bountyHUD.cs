/*
 * Shows the player's bounty as text and a rank icon on the HUD. Start places and scales the text
 * for the camera aspect and language, then runs OnBounty once. OnRank is not started here. When
 * started, it fades the icon out, shifts its texture by the change in atlas cell, and fades it
 * back in.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BountyHUD : MonoBehaviour {
	
	private Transform myTransform;
	private int guiIndex;
	
	private TextMesh tm;
	
	private string sValue;
	
	private Transform icon;
	private int icon_rank = -1;
	
	private Vector2 vOffset = Vector2.zero;
	private Vector2 vOffset_prev = Vector2.zero;
	
	public virtual IEnumerator OnRank () {
		yield return null;
		
		// Nothing happens unless the rank changed since the last run; icon_rank starts at -1, so
		// the first run always passes.
		if(icon_rank!=Global.use.rank){
			icon_rank = Global.use.rank;
			
			Vector2 vOffset_res = new Vector2();
			
			//fade out
			yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(icon,Color.white,0.5f,0,0.5f,EaseType.Out));
				
			//colorize new
						
			if(icon_rank!=0) {
				vOffset_res = Common.perks.achievements[icon_rank].offset;
			}else
				vOffset_res = new Vector2(0,1);
			
			
			
			// MeshCustom is given the difference from the previous cell, not the cell itself.
			// Moving from (0,1) to (2,3) passes (2,2), which becomes eighths of the texture with y
			// negated.
			vOffset = vOffset_res - vOffset_prev;
			vOffset_prev = vOffset_res;
			
			
			
			Common.tool.MeshCustom(icon,new Vector2(vOffset.x/8f,-vOffset.y/8f));
			
			//fade in
			Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(icon,Color.white,0,0.5f,0.5f,EaseType.In));
		}
	}
	public virtual IEnumerator OnBounty () {
		yield return null;
		vOffset = new Vector2(1,1);
		tm.text = " "+Global.use.bounty;
	}
	public virtual void Start () {
		myTransform = transform;
		// The authored x is scaled by aspect/1.5. At a 1.5 aspect it stays put; at 16:9 (about
		// 1.78), an x of 3 becomes about 3.56.
		float dX= myTransform.position.x * Common.@object._hud.camera.aspect/1.5f;
		myTransform.position =  new Vector3(dX,myTransform.position.y,myTransform.position.z);
		
		icon = myTransform.Find("icon");
		
		tm = (TextMesh)GetComponent(typeof(TextMesh));
		
		// Korean uses larger text and a smaller icon than the other languages.
		if(Common.tool.localization == Localization.Korean){
			myTransform.localScale = new Vector3(0.7f,0.7f,1);
			icon.localScale = new Vector3(0.05f,0.05f,1);
		}else if(Common.tool.localization == Localization.Japan){
			myTransform.localScale = new Vector3(0.5f,0.5f,1);
			icon.localScale = new Vector3(0.1f,0.1f,1);
		}else{
			myTransform.localScale = new Vector3(0.4f,0.4f,1);
			icon.localScale = new Vector3(0.1f,0.1f,1);
		}
		
		tm.font = Common.tool.font;
		tm.renderer.material = Common.tool.fontMaterial;
		
		StartCoroutine_Auto(OnBounty());
	}
}
