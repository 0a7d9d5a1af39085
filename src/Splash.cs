/*
 * Drives a full-screen overlay that fades the scene in and out and backs the help and info
 * screens. Fader fades to opaque (random hint, audio fade-out, then OnFadedIn to the camera) or
 * back to clear (then optionally OnHelperOn). HelpScreen state 0 closes, 1 shows help, 2 shows
 * info, 3 shows the backdrop and toggles buttons. usedAsBack lets a press on the overlay close it,
 * and the collider is sized to zero whenever the overlay should take no presses.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Splash : MonoBehaviour
{
	#region Variable
	
	Transform myTransform;
	
	public bool callHelper;	
	
	public Texture2D texDefault;
	public Texture2D texDeath;
	
	Color myColor;
	
	float alpha_goal;
	
	float start;
	float end;
	
	float waitTime = 0.25f;
	float fadeInTime = 2f;
	float fadeTime;
	float fadeOutTime = 1.0f;
	
	bool usedAsBack;
	
	BoxCollider col;
	
	Transform root;
	
	public Texture2D texHelp;
	public Texture2D texInfo;
	
	GameObject help_screen;
	
	GameObject fx_screen;

	#endregion
	
	//////////////////////////////////////////	
	
	public void OnPress()
	{
		// A press counts only after a help screen has finished opening, when usedAsBack is true.
		if(usedAsBack) StartCoroutine(HelpScreen(0));
	}
	
	public IEnumerator HelpScreen(int _state)
	{
		help_screen = GameObject.Find("help_screen");
		
		// The help screen's width is 0.6 scaled by the HUD aspect over 1.5; at aspect 1.5 it stays
		// 0.6.
		float scaleX = 0.6f*Common.@object._hud.camera.aspect/1.5f;
		
		Vector3 scale = help_screen.transform.localScale;
		scale.x = scaleX;
		help_screen.transform.localScale = scale;
		
		if(_state == 1) help_screen.renderer.material.mainTexture = texHelp; else if(_state == 2) help_screen.renderer.material.mainTexture = texInfo;
		
		if(_state == 0)
		{
			Common.sound.OnSound(21, 1.5f+0.5f*UnityEngine.Random.value);
			
			usedAsBack = false;
			
			Common.tool.StartCoroutine(Common.tool.MeshColorFade(help_screen.transform, Color.white, 0.9f, 0, fadeOutTime));
			yield return Common.tool.StartCoroutine(Common.tool.MeshAlphaFade(myTransform, 0.8f, 0, fadeOutTime, EaseType.Out));
			
			renderer.enabled = false;
			help_screen.renderer.enabled = false;
			
			// A zero-size collider takes no presses, so the hidden overlay can't be tapped; any
			// other state restores a 1 by 1 box below.
			col.size = Vector3.zero;
		}else{
			col.size = new Vector3(1, 1, 0.01f);
			renderer.enabled = true;
		
			// States 1 and 2 fade in the help image, while state 3 only changes buttons and shows
			// the backdrop.
			if(_state < 3)
			{
				help_screen.renderer.enabled = true;
				Common.tool.StartCoroutine(Common.tool.MeshColorFade(help_screen.transform, Color.white, 0, 0.9f, fadeOutTime));
			}else if(_state == 3){
				root.BroadcastMessage("ButtonEnable", 1);
				root.BroadcastMessage("ButtonEnable", 2);
				root.BroadcastMessage("ButtonEnable", 5);
				root.BroadcastMessage("ButtonEnable", 6);
				root.BroadcastMessage("ButtonEnable", 7);
				root.BroadcastMessage("ButtonEnable", 9);
				root.BroadcastMessage("ButtonEnable", 12);
				
				root.BroadcastMessage("ButtonDisable", 13);
				root.BroadcastMessage("ButtonDisable", 14);
				root.BroadcastMessage("ButtonDisable", 15);
				root.BroadcastMessage("ButtonDisable", 16);
			}
			
			yield return Common.tool.StartCoroutine(Common.tool.MeshAlphaFade(myTransform, 0, 0.8f, fadeOutTime, EaseType.Out));
		
			usedAsBack = true;
		}
	}
	
	public IEnumerator Fader(int _fadeIn)
	{
		// After a death the death texture is used and the fade takes fadeInTime (2 s); otherwise
		// it takes fadeOutTime (1 s).
		if(PlayerPrefs.GetInt("pl_dead") != 0)
		{
			renderer.material.SetTexture("_MainTex", texDeath);
			
			fadeTime = fadeInTime;
		}else{
			renderer.material.SetTexture("_MainTex", texDefault);
			
			fadeTime = fadeOutTime;
		}

		renderer.enabled = true;
		
		// onFading stays true from here until the fade in either direction has finished.
		Common.@object.onFading = true;		

		if(_fadeIn != 0)
		{
			// Range with int bounds excludes the maximum, so the index runs from 1 to
			// hints.Length.
			Common.@object.hintIndex = UnityEngine.Random.Range(1, Common.perks.hints.Length+1);
		
			Common.@object._hud.BroadcastMessage("ShowHint");
			
			PlayerPrefs.SetInt("hintIndex", Common.@object.hintIndex);
			
			Common.sound.FadeAudio(Fade.Out, fadeTime);
		
			yield return Common.tool.StartCoroutine(Common.tool.MeshAlphaFade(myTransform, 0, 1, fadeTime, EaseType.In));
		
			yield return new WaitForSeconds(waitTime);
			
			Common.@object._camera.BroadcastMessage("OnFadedIn");
		}else{
			// Fading out is held back 1 s before the overlay starts to clear.
			yield return new WaitForSeconds(1);
		
			yield return Common.tool.StartCoroutine(Common.tool.MeshAlphaFade(myTransform, 1, 0, fadeOutTime, EaseType.In));
			
			renderer.enabled = false;
			
			if(callHelper) root.BroadcastMessage("OnHelperOn");
		}
		
		Common.@object.onFading = false;
	}
	
	//////////////////////////////////////////
	
	public void Awake()
	{
		myTransform = transform;
		renderer.enabled = true;
		
		root = transform.root;
		
		if(collider)
		{
			col = (BoxCollider) collider;
			col.size = Vector3.zero;
		}
	}
	
	public void Start()
	{
		StartCoroutine(ScreenScaler());
	}
	
	public IEnumerator ScreenScaler()
	{
		yield return new WaitForSeconds(0.2f);
		
		fx_screen = GameObject.Find("pf_fx_screen");
		
		// Runs 0.2 s after Start and widens the effect screen's x scale by the HUD aspect over
		// 1.5.
		float scaleX = fx_screen.transform.localScale.x*(Common.@object._hud.camera.aspect/1.5f);
		
		Vector3 scale = fx_screen.transform.localScale;
		scale.x = scaleX;
		fx_screen.transform.localScale = scale;
	}
	
	//////////////////////////////////////////
}
