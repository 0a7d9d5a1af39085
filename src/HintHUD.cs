/*
 * Shows and hides a text hint taken from Common.perks.hints. hintIndex is read as one-based, and 0
 * means no hint. ShowHint fills the text, waits, then fades it in to half alpha. HideHint holds
 * the hint at full alpha for a second, fades it out, then clears it. Start hides any hint and
 * sizes the text for the language.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class HintHUD : MonoBehaviour
{
	private TextMesh tm;
	private float alpha_max;
	private Transform myTransform;
	
	public HintHUD()
	{
		alpha_max = 0.5f;
	}
	
	public IEnumerator ShowHint()
	{
		tm.text = Common.perks.hints[Common.@object.hintIndex-1].description;
		yield return new WaitForSeconds(0.7f);
		renderer.enabled = true;
		// An empty hint stays invisible; its fade-in is skipped.
		if (!string.IsNullOrEmpty(tm.text))
		yield return Common.tool.StartCoroutine(Common.tool.FadeAlpha(renderer.material, 0f, alpha_max, 0.3f));
	}
	
	public IEnumerator HideHint()
	{
		// With hintIndex 0, index -1 would be read, so there is nothing to hide.
		if (Common.@object.hintIndex == 0) yield break;
		renderer.enabled = true;
		tm.text = Common.perks.hints[Common.@object.hintIndex-1].description;
		// Alpha is forced to alpha_max first so the fade-out always starts from the visible level.
		Color c = renderer.material.color;
		c.a = alpha_max;
		renderer.material.color = c;
		yield return new WaitForSeconds(1);
		yield return Common.tool.StartCoroutine(Common.tool.FadeAlpha(renderer.material, alpha_max, 0f, 0.3f));
		renderer.enabled = false;
		tm.text = string.Empty;
	}
	
	public void Awake()
	{
		myTransform = transform;
		renderer.enabled = false;
		tm = (TextMesh)GetComponent(typeof(TextMesh));
		tm.text = string.Empty;
	}
	
	public void Start()
	{
		StartCoroutine(HideHint());
		
		// Korean text is scaled to 0.6 and Japanese to 0.5 with wider line spacing. Every other
		// language uses 0.4.
		if (Common.tool.localization == Localization.Korean) {
			myTransform.localScale = new Vector3(0.6f, 0.6f, 1f);
		}
		else if (Common.tool.localization == Localization.Japan) {
			myTransform.localScale = new Vector3(0.5f, 0.5f, 1f);
			tm.lineSpacing = 1.2f;
		}
		else {
			myTransform.localScale = new Vector3(0.4f, 0.4f, 1f);
		}
		
		tm.font = Common.tool.font;
		tm.renderer.material = Common.tool.fontMaterial;
	}
	
	public void Main(){}
}
