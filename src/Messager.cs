/*
 * Shows queued achievement popups one at a time, each built from the achievement entry an index
 * selects. AddMessage queues an index with extra text, and CheckMessages, started in Start, polls
 * the queue every half second. For each message it starts ShowMessage, which fills the name and
 * description texts and shifts the icon, then staggers the fade-in and fade-out of icon, name and
 * description. The four-second wait between messages keeps these fades from overlapping. Awake
 * must run first: it finds the child objects and creates the queue that the other methods use.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Messager : MonoBehaviour
{
	Transform ach_icon;
	Transform ach_name;
	Transform ach_desc;

	TextMesh tm_name;
	TextMesh tm_desc;

	Vector2 vOffset = Vector2.zero;
	Vector2 vOffset_prev = Vector2.zero;

	/// <summary>
	/// Queue of pending messages; items are only removed by CheckMessages, oldest first.
	/// </summary>
	[System.NonSerialized] public System.Collections.ArrayList messages;

	IEnumerator BlinkIcon( Transform _t )
	{
		_t.renderer.enabled = true;
		yield return Common.tool.StartCoroutine_Auto( Common.tool.MeshColorFade( _t, Color.white, 0, 1, 0.3f ) );
		yield return new WaitForSeconds( 2 );
		yield return Common.tool.StartCoroutine_Auto( Common.tool.MeshColorFade( _t, Color.white, 1, 0, 1 ) );
		_t.renderer.enabled = false;
	}

	/// <summary>
	/// Only the name's call passes _init as true, so both texts are blanked once that fade ends.
	/// </summary>
	IEnumerator BlinkText( Transform _t, bool _init )
	{
		_t.renderer.enabled = true;
		yield return Common.tool.StartCoroutine_Auto( Common.tool.FadeAlpha( _t.renderer.material, 0, 0.5f, 0.3f ) );
		yield return new WaitForSeconds( 2 );
		yield return Common.tool.StartCoroutine_Auto(Common.tool.FadeAlpha(_t.renderer.material, 0.5f, 0, 1));
		_t.renderer.enabled = false;
		if( _init )
		{
			tm_name.text = " ";
			tm_desc.text = " ";
		}
	}

	public void AddMessage( int _index, string _add )
	{
		// Duplicates are allowed and each one is shown in turn.
		messages.Add( new cMessage( _index, _add ) );
	}

	public IEnumerator CheckMessages()
	{
		while( true )
		{
			while( messages.Count != 0 )
			{
				// Only the first item is handled per pass, because the break below leaves the loop
				// before the enumerator steps over the list that Remove has changed.
				foreach( cMessage message in messages)
				{
					// ShowMessage runs at once up to its first yield, so both texts are assigned
					// before their extents are read below.
					StartCoroutine_Auto( ShowMessage( message.index, message.add ) );

					// Puts the icon left of the wider text block, e.g. extents 0.5 and 0.8 give x
					// = -0.83.
					float iconX = -( 0.03f + Mathf.Max( ach_name.renderer.bounds.extents.x, ach_desc.renderer.bounds.extents.x ) );
					Vector3 iconPos = ach_icon.position;
					iconPos.x = iconX;
					ach_icon.position = iconPos;
					
					messages.Remove( message );
					
					yield return new WaitForSeconds( 4 );
					break;
				}
			}
			yield return new WaitForSeconds( 0.5f );
		}
	}

	public IEnumerator ShowMessage( int _index, string _add )
	{
		tm_name.text = Common.perks.achievements[_index].name;
		tm_desc.text = Common.perks.achievements[_index].description + _add;

		Vector2 vOffset_res = Common.perks.achievements[_index].offset;
		
		// MeshCustom gets the change since the last icon shown, not the absolute offset: previous
		// (2,1) and new (5,3) give (3,2), passed as (0.375, -0.25).
		vOffset = vOffset_res - vOffset_prev;
		vOffset_prev = vOffset_res;
		
		Common.tool.MeshCustom(ach_icon, new Vector2( vOffset.x/8, -vOffset.y/8) );
		StartCoroutine_Auto( BlinkIcon( ach_icon ) );
		// Icon, name and description start 0.2 s apart.
		yield return new WaitForSeconds( 0.2f );
		StartCoroutine_Auto( BlinkText( ach_name, true ) );
		yield return new WaitForSeconds( 0.2f );
		StartCoroutine_Auto( BlinkText( ach_desc, false ) );
		yield return new WaitForSeconds( 0.2f );
	}


	public void Awake()
	{
		messages = new System.Collections.ArrayList();
		
		// These child paths must exist, or the renderer lines below fail on a null Transform.
		ach_icon = transform.Find( "message/icon" );
		ach_name = transform.Find( "message/name" );
		ach_desc = transform.Find( "message/description" );

		ach_icon.renderer.enabled = false;
		ach_name.renderer.enabled = false;
		ach_desc.renderer.enabled = false;

		tm_name = ach_name.GetComponent<TextMesh>();
		tm_desc = ach_desc.GetComponent<TextMesh>();

		tm_name.text = "NAME";
		tm_desc.text = "description";
	}

	public void Start()
	{
		StartCoroutine_Auto( CheckMessages() );

		// Korean text gets a larger scale (0.6) than all other languages (0.4).
		if( Common.tool.localization == Localization.Korean )
		{
			ach_name.localScale = new Vector3( 0.6f, 0.6f, 1 );
			ach_desc.localScale = new Vector3( 0.6f, 0.6f, 1 );
		}
		else if( Common.tool.localization == Localization.Japan )
		{
			ach_name.localScale = new Vector3( 0.4f, 0.4f, 1 );
			ach_desc.localScale = new Vector3( 0.4f, 0.4f, 1 );
			tm_desc.lineSpacing = 1.2f;
		}
		else
		{
			ach_name.localScale = new Vector3( 0.4f, 0.4f, 1 );
			ach_desc.localScale = new Vector3( 0.4f, 0.4f, 1 );
		}

		tm_name.font	 = Common.tool.font;
		tm_name.renderer.material = Common.tool.fontMaterial;
		
		tm_desc.font	 = Common.tool.font;
		tm_desc.renderer.material = Common.tool.fontMaterial;
	}
}
