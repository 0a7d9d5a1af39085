/*
 * Runs one touch button of a HUD or menu. Each instance has a buttonIndex and reacts to messages
 * broadcast from the scene root, acting only when the message's index matches its own (or, for the
 * "Except" handlers, only when it differs). PressAction is the hub: per index it toggles buttonOn,
 * broadcasts enable, disable, reset, cooldown and text messages to sibling buttons, edits shared
 * state on Common and Global (time scale, camera height, bounty, settings), then plays a click
 * sound. Touchability and visibility move together: a hidden or busy button gets a zero-size
 * BoxCollider, and ButtonStart or ButtonEnable restore the collider and fade the mesh in through
 * Common.tool.MeshColorFade. Awake must cache the transforms and collider before any message
 * arrives, and Start picks the initial flags from saved prefs and settings.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ButtonInit : MonoBehaviour
{
	/// <summary>
	/// Picks the branch taken in PressAction, Start and the message handlers; -8 is handled like 8
	/// in PressAction and ButtonDisable.
	/// </summary>
	public int buttonIndex;

	/// <summary>
	/// Step counter for multi-press buttons: button 1 counts down 2, 1, 0 through its confirmation
	/// texts, button 19 cycles 0, 1, 2, and ResetButton clears it to 0.
	/// </summary>
	private int pressCounter;

	/// <summary>
	/// Wait applied by the ButtonStart overloads before the collider is restored and the mesh fades
	/// in.
	/// </summary>
	public float buttonStartDelay;

	/// <summary>
	/// Selected state; in most branches a press while this is true is the confirming second press.
	/// </summary>
	public bool buttonOn;

	/// <summary>
	/// Icon cell in an atlas grid of 8 columns: Start passes it divided by 8 (y negated) to
	/// MeshCustom, and buttons 8 and 20 take their weaponIndex from its rounded x.
	/// </summary>
	public Vector2 vOffset;

	/// <summary>
	/// Chooses the fade target, alpha_max when true and alpha_min when false, and gates OnPress
	/// unless alwaysActive is set.
	/// </summary>
	public bool isActive;

	/// <summary>
	/// Lets OnPress act while inactive and keeps isActive unchanged through ButtonDisable and
	/// ButtonEnable.
	/// </summary>
	public bool alwaysActive;

	public bool isDisabled;

	public bool canShake;

	public bool canBlink;

	/// <summary>
	/// When set, Start scales the x position by the HUD camera aspect over 1.5; an aspect of 1.8
	/// moves x = 10 to 12.
	/// </summary>
	public bool aspectDependent;

	public float collisionModifier;

	private Transform myTransform;

	private Transform meshRoot;

	private Transform root;

	public float alpha_min;

	public float alpha_max;

	/// <summary>
	/// Not serialized, so it is never kept from the scene; Start derives it from vOffset for
	/// buttons 8 and 20.
	/// </summary>
	[NonSerialized]
	public int weaponIndex;

	/// <summary>
	/// Duration of the normal fades; cooldowns last fade_time + 0.06, which is 0.36 s with the
	/// default.
	/// </summary>
	public float fade_time;

	/// <summary>
	/// Time set on the "idle" clip when the button is re-enabled or shows a new perk.
	/// </summary>
	public float anim_offset;

	/// <summary>
	/// Perk chosen by CallOfferPerk and committed by the confirming press of button 4; 0 means
	/// nothing was offered.
	/// </summary>
	private int perkIndex;

	/// <summary>
	/// Tint passed to every fade; white unless CallOfferPerk sets the perk grade's colour.
	/// </summary>
	private Color cColor;

	/// <summary>
	/// Collider whose size is set to zero to make the button untouchable and restored to re-arm it.
	/// </summary>
	private BoxCollider col;

	/// <summary>
	/// Absolute atlas cell of the offered perk icon.
	/// </summary>
	private Vector2 vOffset_res;

	/// <summary>
	/// Cell last applied to the mesh, so CallOfferPerk can pass MeshCustom only the change since
	/// then.
	/// </summary>
	private Vector2 vOffset_prev;

	/// <summary>
	/// Keeps ButtonStart from starting a second ButtonBlinker while one is running.
	/// </summary>
	private bool onBlink;


	/// <summary>
	/// Field defaults; serialized inspector values replace them when the object loads.
	/// </summary>
	public ButtonInit()
	{
		collisionModifier = 1f;
		alpha_min = 0.25f;
		alpha_max = 1f;
		fade_time = 0.3f;
		cColor = Color.white;
	}

	/// <summary>
	/// After waiting _time, queues message _index with blank text every _time seconds until the
	/// button is disabled. A round is skipped while any queued message already has index 16, so
	/// with _index 16 (as ButtonEnable uses) the reminder does not stack.
	/// </summary>
	public virtual IEnumerator Reminder(int _index, float _time)
	{
		yield return new WaitForSeconds(_time);
		while (!isDisabled)
		{
			bool canMessage = true;
			for (IEnumerator enumerator = Common.msg.messages.GetEnumerator(); enumerator.MoveNext(); )
			{
				cMessage msg = (cMessage)enumerator.Current;
				if (msg.index == 16) canMessage = false;
			}
			if (canMessage) Common.msg.AddMessage(_index, " ");
			yield return new WaitForSeconds(_time);
		}
	}

	/// <summary>
	/// Broadcast handler: every button except _index starts a cooldown on itself.
	/// </summary>
	public virtual void ButtonCooldownExcept(int _index)
	{
		if (buttonIndex != _index) StartCoroutine_Auto(ButtonCooldown(buttonIndex, fade_time + 0.06f));
	}

	public virtual void ButtonCooldown(int _index)
	{
		StartCoroutine_Auto(ButtonCooldown(_index, fade_time + 0.06f));
	}

	/// <summary>
	/// Zeroes the collider for _time, then restores it. The checks run only at the start, so a
	/// button disabled during the wait still gets its collider back.
	/// </summary>
	public virtual IEnumerator ButtonCooldown(int _index, float _time)
	{
		if (buttonIndex == _index && !isDisabled)
		{
			col.size = Vector3.zero;
			yield return new WaitForSeconds(_time);
			col.size = Common.@object.vButtonColliderSize * collisionModifier;
		}
	}

	/// <summary>
	/// Broadcast entry point: only the button whose index matches reacts.
	/// </summary>
	public virtual void PressAction(int _buttonIndex)
	{
		if (_buttonIndex == buttonIndex) PressAction();
	}

	/// <summary>
	/// Dispatches on buttonIndex. The "ResetButton" and "ResetButtonsExcept" broadcasts with no
	/// wait run synchronously to the end, because a Unity coroutine executes until its first yield,
	/// so a branch can reset itself and then set buttonOn = true.
	/// </summary>
	public virtual void PressAction()
	{
		// Button 0 toggles a pause mode. Turning it on freezes game time, swaps which buttons are
		// available and saves the camera height in cameraHeight_mem before moving to the focus
		// height; turning it off reverses each step and restores the height from cameraHeight_mem.
		if (buttonIndex == 0)
		{
			buttonOn = !buttonOn;
			if (buttonOn)
			{
				if (Application.loadedLevelName == "tutorial") root.BroadcastMessage("OnShowText", Common.perks.texts[4]);
				Global.use.plr_bS.uS.bCanAttack = false;
				root.BroadcastMessage("ButtonDisable", 3);
				root.BroadcastMessage("ButtonEnable", 8);
				root.BroadcastMessage("ButtonEnable", 10);
				root.BroadcastMessage("ButtonEnable", 17);
				root.BroadcastMessage("ButtonEnable", 21);
				root.BroadcastMessage("ButtonEnable", 11);
				if (Common.@object.hotkeysOn) root.BroadcastMessage("ButtonDisable", 20);
				Common.tool.gameTimeScale = 0;
				Common.tool.gameTimeScaleOpposite = 0.001f;
				animation.CrossFade("active");
				root.BroadcastMessage("OnPause", true);
				Global.use.cameraFocus = true;
				Global.use.cameraHeight_mem = Global.use.cameraHeight_cur;
				Global.use.cameraHeight_cur = Global.use.cameraHeight_focus;
				// Cooldown on this button so the same touch cannot toggle the pause straight back.
				root.BroadcastMessage("ButtonCooldown", 0);
				Global.use._player.BroadcastMessage("OnHideUnit", true);
				Global.use._player.BroadcastMessage("OnHideBars", true);
			}
			else
			{
				// The perk button returns only while unspent perk points remain.
				if (Common.perks.perkPoints != 0) root.BroadcastMessage("ButtonEnable", 3);
				root.BroadcastMessage("ButtonDisable", 8);
				root.BroadcastMessage("ButtonDisable", 10);
				root.BroadcastMessage("ButtonDisable", 17);
				root.BroadcastMessage("ButtonDisable", 21);
				root.BroadcastMessage("ButtonDisable", 11);
				// CallHotkey recomputes each hotkey's flags before ButtonStart 20 shows them
				// again.
				root.BroadcastMessage("CallHotkey");
				root.BroadcastMessage("ButtonStart", 20);
				Common.tool.gameTimeScale = Common.tool.gameTimeScale_default;
				Common.tool.gameTimeScaleOpposite = Common.tool.gameTimeScale_default;
				animation.CrossFade("idle");
				root.BroadcastMessage("OnPause", false);
				Global.use.plr_bS.StartCoroutine_Auto(Global.use.plr_bS.WeaponInit(false));
				root.BroadcastMessage("OnHideText");
				Global.use.cameraFocus = false;
				Global.use.cameraHeight_cur = Global.use.cameraHeight_mem;
				root.BroadcastMessage("ButtonCooldown", 0);
				Global.use._player.BroadcastMessage("OnHideUnit", false);
				Global.use._player.BroadcastMessage("OnHideBars", false);
				Global.use.plr_bS.uS.bCanAttack = true;
			}
		}
		else if (buttonIndex == 1)
		{
			// Button 1: the first press (counter 0) resets the others and shows text 1. With
			// portalIndex of 2 or more, the counter goes to 2, and two more presses (texts 25 then
			// 26) are needed before buttonOn; otherwise it turns on at once. The press made while
			// on resets player status and sends Splasher 0.
			if (buttonOn)
			{
				buttonOn = false;
				Common.tool.ResetPlayerStatus();
				root.BroadcastMessage("OnHideText");
				Common.@object._camera.SendMessage("Splasher", 0);
				animation.CrossFade("idle");
			}
			else if (pressCounter == 2)
			{
				root.BroadcastMessage("OnShowText", Common.perks.texts[25]);
				pressCounter--;
			}
			else if (pressCounter == 1)
			{
				pressCounter--;
				root.BroadcastMessage("OnShowText", Common.perks.texts[26]);
				buttonOn = true;
			}
			else if (pressCounter == 0)
			{
				root.BroadcastMessage("ResetButtonsExcept", 1);
				root.BroadcastMessage("OnShowText", Common.perks.texts[1]);
				animation.CrossFade("active");
				if (PlayerPrefs.GetInt("portalIndex") >= 2) pressCounter = 2; else buttonOn = true;
			}
		}
		else if (buttonIndex == 2)
		{
			// Buttons 2, 5 and 9 use the same two-press pattern: highlight and text first, then
			// camera Splasher 0, 1 or 2 on the confirming press.
			if (buttonOn)
			{
				buttonOn = false;
				root.BroadcastMessage("OnHideText");
				Common.@object._camera.SendMessage("Splasher", 0);
				animation.CrossFade("idle");
			}
			else
			{
				root.BroadcastMessage("ResetButtonsExcept", 2);
				root.BroadcastMessage("OnShowText", Common.perks.texts[2]);
				animation.CrossFade("active");
				buttonOn = true;
			}
		}
		else if (buttonIndex == 3)
		{
			// Button 3 acts only when InitPerks leaves perks to roll: it offers a perk, hides
			// itself and the pause button, and freezes time with the camera focused, as in pause
			// mode.
			Common.perks.InitPerks();
			if (Common.perks.perksToRoll.length != 0)
			{
				root.BroadcastMessage("CallOfferPerk");
				root.BroadcastMessage("ButtonDisable", 3);
				root.BroadcastMessage("ButtonDisable", 0);
				Global.use.cameraFocus = true;
				Global.use.cameraHeight_mem = Global.use.cameraHeight_cur;
				Global.use.cameraHeight_cur = Global.use.cameraHeight_focus;
				Common.tool.gameTimeScale = 0;
				Common.tool.gameTimeScaleOpposite = 0.001f;
				animation.CrossFade("active");
				root.BroadcastMessage("OnShowText", Common.perks.texts[6]);
				root.BroadcastMessage("OnPause", true);
			}
		}
		else if (buttonIndex == 4)
		{
			// Button 4, confirming press: activates the offered perk, spends one point, rebuilds
			// modifiers, notifies the player if present, and restores time scale and camera
			// height. Button 3 comes back only while points remain.
			if (buttonOn)
			{
				buttonOn = false;
				root.BroadcastMessage("ButtonDisable", 4);
				root.BroadcastMessage("ButtonEnable", 0);
				root.BroadcastMessage("OnHideText");
				Common.perks.perks[perkIndex].active = 1;
				Common.perks.perkPoints--;
				Common.perks.InitModifiers();
				if ((bool)Global.use._player) Global.use._player.SendMessage("OnPerkUp");
				if (Common.perks.perkPoints != 0) root.BroadcastMessage("ButtonEnable", 3);
				Common.tool.gameTimeScale = Common.tool.gameTimeScale_default;
				Common.tool.gameTimeScaleOpposite = Common.tool.gameTimeScale_default;
				Global.use.cameraFocus = false;
				Global.use.cameraHeight_cur = Global.use.cameraHeight_mem;
				root.BroadcastMessage("OnPause", false);
			}
			else
			{
				// First press of button 4 shows the offered perk's description; the cooldown
				// blocks an accidental confirm from the same touch.
				root.BroadcastMessage("ResetButton", 4);
				root.BroadcastMessage("OnShowText", Common.perks.perks[perkIndex]);
				animation.CrossFade("active");
				buttonOn = true;
				root.BroadcastMessage("ButtonCooldown", 4);
			}
		}
		else if (buttonIndex == 5)
		{
			if (buttonOn)
			{
				buttonOn = false;
				root.BroadcastMessage("OnHideText");
				Common.@object._camera.SendMessage("Splasher", 1);
				animation.CrossFade("idle");
			}
			else
			{
				root.BroadcastMessage("ResetButtonsExcept", 5);
				root.BroadcastMessage("OnShowText", Common.perks.texts[5]);
				animation.CrossFade("active");
				buttonOn = true;
			}
		}
		else if (buttonIndex == 6)
		{
			if (buttonOn)
			{
			}
			else
			{
				root.BroadcastMessage("ResetButtonsExcept", 6);
				root.BroadcastMessage("HelpScreen", 1);
				root.BroadcastMessage("OnHideText");
				// Buttons 6 and 7 play "active" once, and the delayed ResetButton returns them to
				// idle after the clip's length; presses while on do nothing.
				animation["active"].wrapMode = WrapMode.Once;
				animation.CrossFade("active");
				buttonOn = true;
				StartCoroutine_Auto(ResetButton(buttonIndex, animation["active"].length));
			}
		}
		else if (buttonIndex == 7)
		{
			if (buttonOn)
			{
			}
			else
			{
				root.BroadcastMessage("ResetButtonsExcept", 7);
				root.BroadcastMessage("HelpScreen", 2);
				root.BroadcastMessage("OnHideText");
				animation["active"].wrapMode = WrapMode.Once;
				animation.CrossFade("active");
				buttonOn = true;
				StartCoroutine_Auto(ResetButton(buttonIndex, animation["active"].length));
			}
		}
		else if (buttonIndex == 8 || buttonIndex == -8)
		{
			// Buttons 8 and -8 form a weapon shop. The first press selects the weapon; a press
			// while on buys the next level. Status runs 0 to 3, and the price entry is
			// weaponSelected * 3 + status: weapon 2 at status 1 uses entry 7, so with a bounty of
			// 500 and a price of 300 the bounty drops to 200 and the status becomes 2. At status
			// 3, or when the bounty is too small, nothing happens.
			if (buttonOn)
			{
				int statusOffset = Global.use.weaponSelected * 3;
				int currentStatus = Global.use.weaponStatus[Global.use.weaponSelected];
				if (currentStatus < 3 && Common.perks.weapons[statusOffset + currentStatus].price <= Global.use.bounty)
				{
					Global.use.bounty -= Common.perks.weapons[statusOffset + currentStatus].price;
					Global.use.weaponStatus[Global.use.weaponSelected]++;
					root.BroadcastMessage("ResetButton", 8);
					// The bought item's name is copied into text 9 before that text is shown.
					Common.perks.texts[9].name = Common.perks.weapons[statusOffset + currentStatus].name;
					root.BroadcastMessage("OnShowText", Common.perks.texts[9]);
					root.BroadcastMessage("OnBounty");
					myTransform.SendMessage("CallBarStatus", Global.use.weaponSelected);
					root.BroadcastMessage("ResetBarBlink", false);
					buttonOn = false;
				}
			}
			else
			{
				// The index -1 matches no button in this code, so every button except 0 is reset,
				// this one included, before it is set on again.
				root.BroadcastMessage("ResetButtonsExcept", -1);
				animation.CrossFade("active");
				buttonOn = true;
				CallWeapon();
				myTransform.SendMessage("CallBarStatus", Global.use.weaponSelected);
				root.BroadcastMessage("ResetBarBlink", true);
				root.BroadcastMessage("ButtonCooldown", 8);
				root.BroadcastMessage("ButtonCooldown", 0);
			}
		}
		else if (buttonIndex == 9)
		{
			if (buttonOn)
			{
				buttonOn = false;
				root.BroadcastMessage("OnHideText");
				Common.@object._camera.SendMessage("Splasher", 2);
				animation.CrossFade("idle");
			}
			else
			{
				root.BroadcastMessage("ResetButtonsExcept", 9);
				root.BroadcastMessage("OnShowText", Common.perks.texts[13]);
				animation.CrossFade("active");
				buttonOn = true;
			}
		}
		else if (buttonIndex == 10)
		{
			if (buttonOn)
			{
				buttonOn = false;
				// Button 10, confirming press: marks the tutorial as unfinished in the tutorial
				// scene if no flag is stored, saves options in the options scene, and then either
				// wipes a dead player's status and portal or saves a living player's status in
				// playable non-tutorial levels, before Splasher 4.
				if (!PlayerPrefs.HasKey("finishedTutorial") && Application.loadedLevelName == "tutorial") PlayerPrefs.SetInt("finishedTutorial", 0);
				if (Application.loadedLevelName == "options") Common.tool.SaveOptions();
				if (PlayerPrefs.GetInt("pl_dead") != 0)
				{
					Common.tool.ResetPlayerStatus();
					PlayerPrefs.SetInt("portalIndex", 0);
				}
				else if (Common.@object.levelPlayable && Application.loadedLevelName != "tutorial" && ((bool)Global.use)) Global.use.SavePlayerStatus();
				root.BroadcastMessage("OnHideText");
				Common.@object._camera.SendMessage("Splasher", 4);
				animation.CrossFade("idle");
			}
			else
			{
				root.BroadcastMessage("ResetButton", 8);
				root.BroadcastMessage("ResetButton", 11);
				root.BroadcastMessage("ResetButton", 15);
				root.BroadcastMessage("ResetButton", 17);
				root.BroadcastMessage("ResetButton", 18);
				root.BroadcastMessage("OnShowText", Common.perks.texts[10]);
				animation.CrossFade("active");
				buttonOn = true;
			}
		}
		else if (buttonIndex == 11)
		{
			// Button 11 quits on the confirming press.
			if (buttonOn)
				Application.Quit();
			else
			{
				root.BroadcastMessage("ResetButtonsExcept", 11);
				root.BroadcastMessage("OnShowText", Common.perks.texts[11]);
				animation.CrossFade("active");
				buttonOn = true;
			}
		}
		else if (buttonIndex == 12)
		{
			if (buttonOn)
			{
			}
			else
			{
				root.BroadcastMessage("ResetButtonsExcept", 12);
				root.BroadcastMessage("OnHideText");
				Common.@object._camera.SendMessage("Splasher", 3);
				animation["active"].wrapMode = WrapMode.Once;
				animation.CrossFade("active");
				buttonOn = true;
			}
		}
		else if (buttonIndex == 13)
		{
			// Buttons 13, 14, 16 and 24 are instant toggles. Each starts cooldowns on all buttons,
			// cancels pending confirmations on 15 and 10, flips one setting, mirrors it in
			// isActive, and re-fades through ButtonStart(0) so brightness shows the new state,
			// with the text taken from an on/off pair.
			ButtonCooldown(buttonIndex);
			root.BroadcastMessage("ButtonCooldownExcept", 13);
			root.BroadcastMessage("ResetButton", 15);
			root.BroadcastMessage("ResetButton", 10);
			Common.@object.detailOn = !Common.@object.detailOn;
			isActive = Common.@object.detailOn;
			StartCoroutine_Auto(ButtonStart(0f));
			root.BroadcastMessage("OnShowText", Common.perks.texts[(!Common.@object.detailOn) ? 16 : 15]);
			Common.@object._world.SendMessage("BuildWorld");
		}
		else if (buttonIndex == 14)
		{
			root.BroadcastMessage("ButtonCooldownExcept", 14);
			ButtonCooldown(buttonIndex);
			root.BroadcastMessage("ResetButton", 15);
			root.BroadcastMessage("ResetButton", 10);
			Common.@object.musicOn = !Common.@object.musicOn;
			Common.sound.OnMusic(31, 0.33f);
			isActive = Common.@object.musicOn;
			StartCoroutine_Auto(ButtonStart(0f));
			root.BroadcastMessage("OnShowText", Common.perks.texts[(!Common.@object.musicOn) ? 18 : 17]);
		}
		else if (buttonIndex == 15)
		{
			// Button 15: the confirming press calls ResetSavedData; the first press loops the
			// active animation while waiting.
			if (buttonOn)
			{
				buttonOn = false;
				root.BroadcastMessage("OnShowText", Common.perks.texts[22]);
				animation.CrossFade("idle");
				Common.tool.ResetSavedData();
			}
			else
			{
				root.BroadcastMessage("ResetButton", 10);
				root.BroadcastMessage("OnShowText", Common.perks.texts[21]);
				animation.CrossFade("active");
				animation.wrapMode = WrapMode.Loop;
				buttonOn = true;
			}
		}
		else if (buttonIndex == 16)
		{
			root.BroadcastMessage("ButtonCooldownExcept", 16);
			ButtonCooldown(buttonIndex);
			root.BroadcastMessage("ResetButton", 15);
			root.BroadcastMessage("ResetButton", 10);
			Common.@object.soundOn = !Common.@object.soundOn;
			isActive = Common.@object.soundOn;
			StartCoroutine_Auto(ButtonStart(0f));
			root.BroadcastMessage("OnShowText", Common.perks.texts[(!Common.@object.soundOn) ? 20 : 19]);
		}
		else if (buttonIndex == 17)
		{
			if (buttonOn)
			{
				// Clone purchase, only below 3 clones and only for the Paid version; the Max and
				// Min calls hold the bounty at 0 or more and the clones at 3 or fewer.
				if (Global.use.clones < 3 && Common.tool.version == VersionType.Paid)
				{
					int clonePrice = Global.use.GetClonePrice();
					if (clonePrice <= Global.use.bounty)
					{
						Global.use.bounty = Mathf.Max(0, Global.use.bounty - clonePrice);
						Global.use.clones = Mathf.Min(3, Global.use.clones + 1);
						Common.perks.CallClones();
						root.BroadcastMessage("OnBounty");
						root.BroadcastMessage("ResetBarBlink", false);
					}
				}
			}
			else
			{
				root.BroadcastMessage("ResetButtonsExcept", 17);
				animation.CrossFade("active");
				buttonOn = true;
				Common.perks.CallClones();
				root.BroadcastMessage("ResetBarBlink", false);
				root.BroadcastMessage("ResetBarBlink", true);
				root.BroadcastMessage("ButtonCooldown", 17);
				myTransform.SendMessage("CallBarStatus", Global.use.clones);
			}
		}
		else if (buttonIndex == 18)
		{
			if (buttonOn)
			{
				buttonOn = false;
				root.BroadcastMessage("OnHideText");
				Common.@object._camera.SendMessage("OnJump");
				GameObject.Find("map").audio.Stop();
				animation.CrossFade("idle");
				Common.sound.OnSound(17, 0.2f + UnityEngine.Random.value * 0.05f);
			}
			else
			{
				root.BroadcastMessage("ResetButton", 10);
				// The jump text is the achievement entry at levelSelected + 20.
				root.BroadcastMessage("OnShowJump", Common.perks.achievements[Common.@object.levelSelected + 20]);
				animation.CrossFade("active");
				buttonOn = true;
			}
		}
		else if (buttonIndex == 19)
		{
			root.BroadcastMessage("ButtonCooldownExcept", 19);
			root.BroadcastMessage("ResetButton", 15);
			root.BroadcastMessage("ResetButton", 10);
			ButtonCooldown(buttonIndex);
			// Button 19 cycles three control modes: 1 turns the d-pad on, 2 also turns anchoring
			// on and marks button 22 active, and 0 turns both off. Tracing presses from 0 gives 1,
			// 2, 0. isActive follows the d-pad flag only.
			pressCounter = (pressCounter + 1) % 3;
			if (pressCounter == 2)
			{
				Common.@object.anchoredOn = true;
				root.BroadcastMessage("SetActive", 22);
				root.BroadcastMessage("OnShowText", Common.perks.texts[46]);
			}
			else if (pressCounter == 1)
			{
				Common.@object.dPadOn = true;
				root.BroadcastMessage("OnShowText", Common.perks.texts[50]);
			}
			else
			{
				Common.@object.dPadOn = false;
				Common.@object.anchoredOn = false;
				root.BroadcastMessage("ResetActive", 22);
				root.BroadcastMessage("OnShowText", Common.perks.texts[47]);
			}
			isActive = Common.@object.dPadOn;
			StartCoroutine_Auto(ButtonStart(0f));
			root.BroadcastMessage("ButtonStart", 22);
		}
		else if (buttonIndex == 20)
		{
			// Hotkey: the selection is written first; with no player or a player tagged "Corpse",
			// nothing else happens, and the early return also skips the sound below.
			Global.use.weaponSelected = weaponIndex;
			if ((bool)Global.use._player)
			{
				if (Global.use._player.CompareTag("Corpse")) return;
				Global.use.plr_bS.StartCoroutine_Auto(Global.use.plr_bS.WeaponInit(true));
				root.BroadcastMessage("ButtonCooldown", 20);
				root.BroadcastMessage("ButtonCooldown", 0);
				root.BroadcastMessage("CallHotkey");
				root.BroadcastMessage("ButtonStart", 20);
			}
		}
		else if (buttonIndex == 21)
		{
			ButtonCooldown(buttonIndex);
			root.BroadcastMessage("ResetButtonsExcept", 21);
			Common.@object.hotkeysOn = !Common.@object.hotkeysOn;
			isActive = Common.@object.hotkeysOn;
			StartCoroutine_Auto(ButtonStart(0f));
			root.BroadcastMessage("OnShowText", Common.perks.texts[(!Common.@object.hotkeysOn) ? 49 : 48]);
		}
		else if (buttonIndex == 23)
		{
			if (buttonOn)
			{
				if (Common.tool.version == VersionType.LiteAndroidPopUp)
				{
					buttonOn = false;
					animation.CrossFade("idle");
				}
				else if (Common.tool.version == VersionType.FreeiOS) Application.OpenURL("http://itunes.apple.com/us/app/example-game/id0000000000?mt=8&ls=1#"); else if (Common.tool.version == VersionType.LiteAndroidGoogleMarket) Application.OpenURL("market://details?id=com.example.game"); else if (Common.tool.version == VersionType.LiteAndroidAppZil) Application.OpenURL("Appzil://PRODUCT_VIEW?id=APP_ID_PLACEHOLDER"); else if (Common.tool.version == VersionType.LiteAndroidTStore) Application.OpenURL("tstore://PRODUCT_VIEW/APP_ID_PLACEHOLDER/0");
			}
			else
			{
				root.BroadcastMessage("ResetButton", 1);
				root.BroadcastMessage("ResetButton", 2);
				root.BroadcastMessage("ResetButton", 5);
				root.BroadcastMessage("ResetButton", 9);
				root.BroadcastMessage("OnHideText");
				animation.CrossFade("active");
				root.BroadcastMessage("OnShowText", Common.perks.texts[51]);
				buttonOn = true;
			}
		}
		else if (buttonIndex == 24)
		{
			root.BroadcastMessage("ButtonCooldownExcept", 24);
			ButtonCooldown(buttonIndex);
			root.BroadcastMessage("ResetButton", 15);
			root.BroadcastMessage("ResetButton", 10);
			Common.@object.invertCameraOn = !Common.@object.invertCameraOn;
			isActive = Common.@object.invertCameraOn;
			StartCoroutine_Auto(ButtonStart(0f));
			root.BroadcastMessage("OnShowText", Common.perks.texts[(!Common.@object.invertCameraOn) ? 53 : 52]);
		}
		// Click sound after every branch: sound 23 for hotkeys, otherwise sound 21 when the press
		// leaves the button on and sound 20 when off, each with a randomised second argument.
		if (buttonIndex == 20) Common.sound.OnSound(23, 0.8f + 0.25f * UnityEngine.Random.value, 0.6f); else if (buttonOn) Common.sound.OnSound(21, 1.5f + 0.5f * UnityEngine.Random.value); else Common.sound.OnSound(20, 1.5f + 0.5f * UnityEngine.Random.value);
	}

	/// <summary>
	/// Sets only the flags for hotkey buttons: disabled while hotkeys are off or the weapon is not
	/// owned (status 0), else active for every weapon except the selected one. A following
	/// ButtonStart applies the visuals.
	/// </summary>
	public virtual void CallHotkey()
	{
		if (buttonIndex != 20) return;
		if (!Common.@object.hotkeysOn || Global.use.weaponStatus[weaponIndex] == 0) isDisabled = true;
		else
		{
			isDisabled = false;
			if (weaponIndex == Global.use.weaponSelected) isActive = false;
			else isActive = true;
		}
	}

	public virtual void CallWeapon()
	{
		Global.use.weaponSelected = weaponIndex;
		// Shows the text for this weapon by passing the weapon index itself.
		root.BroadcastMessage("OnShowText", weaponIndex);
	}

	/// <summary>
	/// Button 0 is never reset by this broadcast.
	/// </summary>
	public virtual void ResetButtonsExcept(int _index)
	{
		if (buttonIndex != 0 && buttonIndex != _index) StartCoroutine_Auto(ResetButton(buttonIndex, 0f));
	}

	public virtual void ResetButton(int _index)
	{
		StartCoroutine_Auto(ResetButton(_index, 0f));
	}

	/// <summary>
	/// pressCounter clears at once, but buttonOn clears only after the optional wait; with zero
	/// wait the whole reset runs synchronously. Hotkey buttons never cross-fade to idle.
	/// </summary>
	public virtual IEnumerator ResetButton(int _index, float _waitTime)
	{
		if (buttonIndex == _index)
		{
			pressCounter = 0;
			if (_waitTime != 0) yield return new WaitForSeconds(_waitTime);
			buttonOn = false;
			if (buttonIndex != 20) animation.CrossFade("idle");
		}
	}

	/// <summary>
	/// Grid cell from iconIndex: column iconIndex % 8, row 4 + iconIndex / 8. iconIndex 19 gives
	/// (3, 6); if the previous cell was (1, 5), MeshCustom gets the shift (2, 1) / 8 with y
	/// negated, that is (0.25, -0.125).
	/// </summary>
	public virtual void CallOfferPerk()
	{
		if (buttonIndex == 4)
		{
			perkIndex = Common.perks.OfferPerk();
			if (perkIndex != 0)
			{
				cColor = Common.perks.gradeColors[Common.perks.perks[perkIndex].grade];
				vOffset_res = new Vector2(Common.perks.perks[perkIndex].iconIndex % 8, 4 + (Common.perks.perks[perkIndex].iconIndex - Common.perks.perks[perkIndex].iconIndex % 8) / 8);
				vOffset = vOffset_res - vOffset_prev;
				vOffset_prev = vOffset_res;
				Common.tool.MeshCustom(meshRoot, Color.white, new Vector2(vOffset.x / 8, -vOffset.y / 8));
				Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, alpha_min, alpha_max, fade_time, EaseType.In));
				animation["idle"].time = anim_offset;
				meshRoot.renderer.enabled = true;
				col.size = Common.@object.vButtonColliderSize * collisionModifier;
				isActive = true;
				isDisabled = false;
			}
		}
	}

	/// <summary>
	/// Dims the perk button from full to minimum alpha.
	/// </summary>
	public virtual void OnPerkInactive()
	{
		if (buttonIndex == 4)
		{
			Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, alpha_max, alpha_min, fade_time, EaseType.Out));
			isActive = false;
		}
	}

	/// <summary>
	/// The first touch outside a focused camera ends an active, enabled pause through PressAction,
	/// then dims button 0.
	/// </summary>
	public virtual void OnFirstTouch()
	{
		if (buttonIndex == 0 && !Global.use.cameraFocus)
		{
			if (buttonOn && isActive && !isDisabled) PressAction();
			Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, alpha_max, alpha_min, fade_time, EaseType.Out));
			isActive = false;
		}
	}

	/// <summary>
	/// The collider is zeroed first, so the button cannot be touched while it fades. An
	/// alwaysActive button fades from its current level and hides its renderer immediately; the
	/// others wait for the fade to finish and also lose isActive. Buttons 8, 17 and -8 hide their
	/// bars.
	/// </summary>
	public virtual IEnumerator ButtonDisable(int _index)
	{
		if (buttonIndex == _index)
		{
			if (buttonIndex == 8 || buttonIndex == 17 || buttonIndex == -8) myTransform.SendMessage("HideBars");
			buttonOn = false;
			if (buttonIndex != 20) animation.CrossFade("idle");
			isDisabled = true;
			col.size = Vector3.zero;
			if (alwaysActive)
			{
				if (isActive) Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, alpha_max, 0f, fade_time, EaseType.In));
				else Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, alpha_min, 0f, fade_time, EaseType.In));
			}
			else
			{
				if (isActive)
				{
					isActive = false;
					yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, alpha_max, 0f, fade_time, EaseType.Out));
				}
				else yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, alpha_min, 0f, fade_time, EaseType.Out));
			}
			meshRoot.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Does the full restore only when the button was disabled. Button 3 also starts a cooldown,
	/// its active animation and an 8-second reminder; button 8 selects itself if it holds the
	/// current weapon; button 17 shows the clone count in its bars.
	/// </summary>
	public virtual void ButtonEnable(int _index)
	{
		if (buttonIndex == _index)
		{
			if (isDisabled)
			{
				isDisabled = false;
				meshRoot.renderer.enabled = true;
				col.size = Common.@object.vButtonColliderSize * collisionModifier;
				if (alwaysActive)
				{
					if (isActive) Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, 0f, alpha_max, fade_time, EaseType.In));
					else Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, 0f, alpha_min, fade_time, EaseType.In));
				}
				else
				{
					isActive = true;
					Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, alpha_min, alpha_max, fade_time, EaseType.In));
				}
				if (buttonIndex == 3)
				{
					ButtonCooldown(_index);
					animation.CrossFade("active");
					StartCoroutine_Auto(Reminder(16, 8f));
				}
				else if (buttonIndex == 8)
				{
					root.BroadcastMessage("ButtonCooldown", 0);
					if (weaponIndex == Global.use.weaponCurrent)
					{
						buttonOn = true;
						CallWeapon();
						animation.CrossFade("active");
					}
					myTransform.SendMessage("CallBarStatus", weaponIndex);
				}
				else if (buttonIndex == 17) myTransform.SendMessage("CallBarStatus", Global.use.clones); else
				{
					if (buttonIndex != 20) animation.CrossFade("idle");
					animation["idle"].time = anim_offset;
				}
			}
			// Button 9 plays "active" on every matching enable, even when already enabled.
			if (buttonIndex == 9) animation.CrossFade("active");
		}
	}

	public virtual void OnInactive()
	{
		// Only button 0 reacts, through the same gate as OnPress.
		if (buttonIndex == 0) if (isActive || alwaysActive) PressAction();
	}

	/// <summary>
	/// Input entry point; an inactive button ignores presses unless alwaysActive is set.
	/// </summary>
	public virtual void OnPress()
	{
		if (isActive || alwaysActive) PressAction();
	}

	/// <summary>
	/// Restores button 0 to full brightness after it was dimmed on first touch.
	/// </summary>
	public virtual void OnRelease()
	{
		if (buttonIndex == 0 && !isDisabled && !isActive)
		{
			Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, alpha_min, alpha_max, fade_time, EaseType.In));
			isActive = true;
		}
	}

	public virtual void AnimateButton(bool active, bool loop)
	{
		// Plays "active" only when active is true; otherwise nothing happens.
		if (active) animation.CrossFade("active");
	}

	/// <summary>
	/// Every 1.5 to 5 seconds, plays the shake clip on an idle, active button. Start puts "shake"
	/// on layer 2 with a single play, so it runs over the idle loop.
	/// </summary>
	public virtual IEnumerator RandomShaker()
	{
		while (true)
		{
			if (!buttonOn && isActive) animation.CrossFade("shake", 0f);
			yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 5f));
		}
	}

	public virtual void Awake()
	{
		myTransform = this.transform;
		root = myTransform.root;
		meshRoot = myTransform.Find("root");
		// The cast throws InvalidCastException if this object's collider is not a BoxCollider; the
		// "root" child holds the mesh that every fade targets.
		col = (BoxCollider)this.gameObject.GetComponent(typeof(Collider));
	}

	public virtual void SetActive(int _index)
	{
		if (buttonIndex == _index) isActive = true;
	}

	public virtual void ResetActive(int _index)
	{
		if (buttonIndex == _index) isActive = false;
	}

	public virtual void ButtonStart(int _index)
	{
		if (buttonIndex == _index) StartCoroutine_Auto(ButtonStart(buttonStartDelay));
	}

	public virtual void ButtonStart()
	{
		StartCoroutine_Auto(ButtonStart(buttonStartDelay));
	}

	/// <summary>
	/// A disabled button stays hidden. A button that can blink and is not yet blinking hands over
	/// to ButtonBlinker instead of doing one fade. Otherwise it fades from 0 to the level isActive
	/// selects, and a hotkey then gets a 0.33 s cooldown.
	/// </summary>
	public virtual IEnumerator ButtonStart(float _delay)
	{
		if (isDisabled) yield break;
		if (_delay != 0) yield return new WaitForSeconds(_delay);
		col.size = Common.@object.vButtonColliderSize * collisionModifier;
		meshRoot.renderer.enabled = true;
		if (canBlink && !onBlink)
		{
			StartCoroutine_Auto(ButtonBlinker());
			yield break;
		}
		if (isActive)
			yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, 0f, alpha_max, fade_time, EaseType.In));
		else
			yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, 0f, alpha_min, fade_time, EaseType.In));
		if (buttonIndex == 20) StartCoroutine_Auto(ButtonCooldown(buttonIndex, 0.33f));
	}

	/// <summary>
	/// Each cycle lasts 1.8 s: four fades of 0.15 s plus a 1.2 s hold, giving one long flash and
	/// one short one. canBlink is checked only between cycles.
	/// </summary>
	public virtual IEnumerator ButtonBlinker()
	{
		onBlink = true;
		while (canBlink)
		{
			yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, 0f, alpha_max, 0.15f, EaseType.In));
			yield return new WaitForSeconds(1.2f);
			yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, alpha_max, 0f, 0.15f, EaseType.Out));
			yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, 0f, alpha_max, 0.15f, EaseType.In));
			yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(meshRoot, cColor, alpha_max, 0f, 0.15f, EaseType.Out));
		}
		onBlink = false;
	}

	public virtual void Start()
	{
		if (aspectDependent)
		{
			float scaledX = myTransform.position.x * (Common.@object._hud.camera.aspect / 1.5f);
			Vector3 position = myTransform.position;
			position.x = scaledX;
			myTransform.position = position;
		}
		// Per-index setup from prefs. Button 1 is dimmed and its flag deleted until the tutorial
		// is finished; after that it blinks while portalIndex is below 2, and otherwise does not
		// shake. Button 2 is dimmed below portal 2 and blinks from then on. Button 3 loads the
		// perk points and shows itself if there are any. Button 5 blinks until the tutorial is
		// finished. Button 9 is dimmed without a saved score. Button 11 is destroyed on iOS.
		if (buttonIndex == 1) if (!PlayerPrefs.HasKey("finishedTutorial") || PlayerPrefs.GetInt("finishedTutorial") == 0) { PlayerPrefs.DeleteKey("finishedTutorial"); isActive = false; } else if (PlayerPrefs.GetInt("portalIndex") < 2) canBlink = true; else canShake = false; else if (buttonIndex == 2) if (PlayerPrefs.GetInt("portalIndex") < 2) isActive = false; else canBlink = true; else if (buttonIndex == 3) { Common.perks.perkPoints = PlayerPrefs.GetInt("pl_perks"); if (Common.perks.perkPoints != 0) root.BroadcastMessage("ButtonEnable", 3); } else if (buttonIndex == 5) { if (!PlayerPrefs.HasKey("finishedTutorial") || PlayerPrefs.GetInt("finishedTutorial") == 0) canBlink = true; } else if (buttonIndex == 8) weaponIndex = (int)Mathf.Round(vOffset.x); else if (buttonIndex == 9) { if (!PlayerPrefs.HasKey("score")) isActive = false; } else if (buttonIndex == 11) { if (Common.tool.platform == Platform.iOS) Destroy(myTransform.gameObject); } else if (buttonIndex == 13) isActive = Common.@object.detailOn;
		else if (buttonIndex == 14) isActive = Common.@object.musicOn;
		else if (buttonIndex == 16) isActive = Common.@object.soundOn;
		else if (buttonIndex == 19)
		{
			isActive = Common.@object.dPadOn;
			// Restores the button 19 cycle position: d-pad and anchoring both on gives 2, only the
			// d-pad gives 1.
			pressCounter = ((!Common.@object.dPadOn) ? 0 : 1) + ((!Common.@object.anchoredOn) ? 0 : 1);
		}
		else if (buttonIndex == 20)
		{
			weaponIndex = (int)Mathf.Round(vOffset.x);
			CallHotkey();
		}
		else if (buttonIndex == 21) isActive = Common.@object.hotkeysOn;
		else if (buttonIndex == 22) isActive = Common.@object.anchoredOn;
		else if (buttonIndex == 23) { if (Common.tool.version == VersionType.Paid) Destroy(myTransform.gameObject); } else if (buttonIndex == 24) isActive = Common.@object.invertCameraOn;
		// Sets up the clips, then hides the mesh and zeroes the collider so ButtonStart can reveal
		// the button after buttonStartDelay.
		animation.wrapMode = WrapMode.Loop;
		animation["shake"].wrapMode = WrapMode.Once;
		animation["shake"].layer = 2;
		animation["idle"].speed = 2f;
		meshRoot.renderer.enabled = false;
		col.size = Vector3.zero;
		if (buttonIndex != 20) animation.CrossFade("idle");
		ButtonStart();
		// vOffset_prev must hold the starting cell before CallOfferPerk computes relative shifts.
		vOffset_prev = vOffset;
		Common.tool.MeshCustom(meshRoot, Color.white, new Vector2(vOffset.x / 8, -vOffset.y / 8));
		if (canShake) StartCoroutine_Auto(RandomShaker());
	}

	public virtual void Main()
	{
	}
}
