/*
 * Holds the game's content tables and the player's perk progress on a Unity object. Awake fills
 * fixed-size arrays by hard-coded index: menu texts, achievements, weapons, bonus prefabs, hints,
 * strings, tutorial lines and a 52-entry perk tree. Initialization then reads the active perk
 * flags from PlayerPrefs keys "perk_0" onward. It rebuilds the pool of perks that may be offered
 * next and sums the active perks into the mod_ fields. OfferPerk draws from that pool, SavePerks
 * and ResetPerks write the flags back, and CallClones rewrites text slot 24 to report the clone
 * count to the HUD.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class PerkSystem : MonoBehaviour
{
	/// <summary>
	/// Unity does not serialize these public fields, so they are not stored in the scene or shown
	/// in the Inspector. Their values come only from the initializers here and from the methods
	/// that run at start-up.
	/// </summary>
	[System.NonSerialized]
	public float bonusModifier = 1.400000000000000e+000f;

	[System.NonSerialized]
	public float mobDamageModifier = 6.000000000000000e-001f;

	/// <summary>
	/// Each mod_ field is the sum of modifier times active over the three grades of one perk row.
	/// They stay 0 until InitModifiers runs and do not follow later changes to the flags until it
	/// runs again.
	/// </summary>
	[System.NonSerialized]
	public float mod_health;

	[System.NonSerialized]
	public float mod_regen;

	[System.NonSerialized]
	public float mod_speed;

	[System.NonSerialized]
	public float mod_agility;

	[System.NonSerialized]
	public float mod_tracking;

	[System.NonSerialized]
	public float mod_screen;

	[System.NonSerialized]
	public float mod_cargo;

	[System.NonSerialized]
	public float mod_charge;

	[System.NonSerialized]
	public float mod_predict;

	[System.NonSerialized]
	public float mod_rage;

	[System.NonSerialized]
	public float mod_damage;

	[System.NonSerialized]
	public float mod_magnet;

	[System.NonSerialized]
	public float mod_rof;

	[System.NonSerialized]
	public float mod_sensor;

	[System.NonSerialized]
	public float mod_bounty;

	[System.NonSerialized]
	public float mod_armor;

	[System.NonSerialized]
	public float mod_xp;

	[System.NonSerialized]
	public int perkPoints;

	[System.NonSerialized]
	public GameObject[] bonuses;

	[System.NonSerialized]
	public cPerk[] perks;

	[System.NonSerialized]
	public cText[] texts;

	[System.NonSerialized]
	public cHint[] hints;

	[System.NonSerialized]
	public string[] strings;

	[System.NonSerialized]
	public string[] tutorial;

	[System.NonSerialized]
	public cAchievement[] achievements;

	[System.NonSerialized]
	public Color[] gradeColors;

	/// <summary>
	/// Holds boxed perk indices eligible to be offered. InitPerks rebuilds it with each index
	/// pushed at most once, and OfferPerk removes what it returns, so it holds no duplicates
	/// between rebuilds.
	/// </summary>
	[System.NonSerialized]
	public UnityScript.Lang.Array perksToRoll = new UnityScript.Lang.Array();

	[System.NonSerialized]
	public cWeapon[] weapons;

	/// <summary>
	/// This is the length of bonuses, counting the empty slot 0.
	/// </summary>
	private int bonusesCount = 6;

	[System.NonSerialized]
	public int weaponsCount = 5;

	/// <summary>
	/// Shows clone status on the HUD. With more than two clones it shows the fixed entry 23.
	/// Otherwise it rewrites entry 24 in place and shows that, so CallTexts must have run before
	/// this.
	/// </summary>
	public virtual void CallClones()
	{
		if (Global.use.clones > 2)
		{
			Common.@object._hud.BroadcastMessage("OnShowText", texts[23]);
		}
		else
		{
			// The word ends in "S" for two or more clones and in a space otherwise. For example, 1
			// gives "YOU HAVE 1 CLONE  LEFT" with two spaces, and 2 gives "YOU HAVE 2 CLONES
			// LEFT". The Boo runtime's op_Addition turns the int into text when joining.
			texts[24].name = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("YOU HAVE ", Global.use.clones), " CLONE"), ((Global.use.clones >= 2) ? "S" : " ")), " LEFT");
			// Only VersionType.Paid gets the price line built from GetClonePrice. Every other
			// version gets the full-version prompt instead.
			if (Common.tool.version != VersionType.Paid)
			{
				texts[24].description = "Do YOU want to charge a cell?\nBuy the FULL version!";
			}
			else
			{
				texts[24].description = RuntimeServices.op_Addition(RuntimeServices.op_Addition("Charge the cell for ", Global.use.GetClonePrice()), " points.");
			}
			// BroadcastMessage calls OnShowText on the HUD object and its children, passing the
			// text entry as the argument.
			Common.@object._hud.BroadcastMessage("OnShowText", Common.perks.texts[24]);
		}
	}

	/// <summary>
	/// Returns a random eligible perk index and removes it from the pool, so it cannot come back
	/// before InitPerks rebuilds the pool. An empty pool yields 0, the root, which InitPerks never
	/// pushes because it is active after any reset. It changes no active flag; activating and
	/// saving are left to the caller.
	/// </summary>
	public virtual int OfferPerk()
	{
		int perkIndex;
		if (perksToRoll.length != 0)
		{
			// Range with int arguments excludes the upper bound, so poolIndex is a valid index into
			// the pool.
			int poolIndex = UnityEngine.Random.Range(0, perksToRoll.length);
			// Pool items are boxed in a UnityScript Array, so they are unboxed to int before use.
			int result = RuntimeServices.UnboxInt32(perksToRoll[poolIndex]);
			perksToRoll.RemoveAt(poolIndex);
			perkIndex = result;
		}
		else
		{
			perkIndex = 0;
		}
		return perkIndex;
	}

	/// <summary>
	/// Restores the starting tree, with only root 0 active and every other flag 0. It writes each
	/// flag as "perk_" plus the index. Because this includes the last key, the next LoadPerks call
	/// takes its load path instead of resetting again.
	/// </summary>
	public virtual void ResetPerks()
	{
		int i = 0;
		int length = perks.Length;
		while (i < length)
		{
			if (i != 0)
			{
				perks[i].active = 0;
			}
			else
			{
				perks[i].active = 1;
			}
			// This produces keys "perk_0" to "perk_51" for 52 perks, each holding a 0 or 1 value.
			PlayerPrefs.SetInt(RuntimeServices.op_Addition("perk_", i), (perks[i].active == 0) ? 0 : 1);
			i = checked(i + 1);
		}
	}

	/// <summary>
	/// Writes each active value unchanged under the same keys, whereas ResetPerks stores only 0 or
	/// 1. LoadPerks reads these keys back.
	/// </summary>
	public virtual void SavePerks()
	{
		int i = 0;
		int length = perks.Length;
		while (i < length)
		{
			PlayerPrefs.SetInt(RuntimeServices.op_Addition("perk_", i), perks[i].active);
			i = checked(i + 1);
		}
	}

	/// <summary>
	/// Treats the key of the last perk as the sign of a save; with 52 perks that is "perk_51". If
	/// that key is missing, for example on a first run or after a save made with a shorter tree,
	/// everything is reset instead of partly loaded.
	/// </summary>
	public virtual void LoadPerks()
	{
		if (!PlayerPrefs.HasKey(RuntimeServices.op_Addition("perk_", ((perks.Length) - 1))))
		{
			ResetPerks();
			return;
		}
		int i = 0;
		int length = perks.Length;
		while (i < length)
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so any gap below the last key loads
			// that perk as inactive.
			perks[i].active = PlayerPrefs.GetInt(RuntimeServices.op_Addition("perk_", i));
			i = checked(i + 1);
		}
	}

	/// <summary>
	/// Rebuilds the pool from scratch. A perk qualifies when it is inactive and the perk at its
	/// from index is active. It therefore enters once its prerequisite is taken and leaves once it
	/// is taken itself. Right after ResetPerks only perk 0 is active, so only perks whose from is 0
	/// qualify.
	/// </summary>
	public virtual void InitPerks()
	{
		perksToRoll.Clear();
		int i = 0;
		int length = perks.Length;
		while (i < length)
		{
			// perks[i].from is used as an index, so each from value must lie within 0 to
			// perks.Length - 1.
			if (perks[i].active == 0 && perks[perks[i].from].active != 0)
			{
				perksToRoll.Push(i);
			}
			i = checked(i + 1);
		}
	}

	/// <summary>
	/// Sums modifier times active over fixed triples: health 1–3, regen 4–6, and so on up to xp
	/// 49–51. This needs at least 52 perks in the CallPerks order. Example: with perks 1 and 2
	/// active, mod_health = 0.1 + 0.15 = 0.25, and all three give 0.5. The active value is the
	/// multiplier, so a stored value other than 1 scales the sum.
	/// </summary>
	public virtual void InitModifiers()
	{
		mod_health = ((perks[1].modifier * (float)perks[1].active + perks[2].modifier * (float)perks[2].active) + perks[3].modifier * (float)perks[3].active);
		mod_regen = ((perks[4].modifier * (float)perks[4].active + perks[5].modifier * (float)perks[5].active) + perks[6].modifier * (float)perks[6].active);
		mod_speed = ((perks[7].modifier * (float)perks[7].active + perks[8].modifier * (float)perks[8].active) + perks[9].modifier * (float)perks[9].active);
		mod_agility = ((perks[10].modifier * (float)perks[10].active + perks[11].modifier * (float)perks[11].active) + perks[12].modifier * (float)perks[12].active);
		mod_tracking = ((perks[13].modifier * (float)perks[13].active + perks[14].modifier * (float)perks[14].active) + perks[15].modifier * (float)perks[15].active);
		mod_screen = ((perks[16].modifier * (float)perks[16].active + perks[17].modifier * (float)perks[17].active) + perks[18].modifier * (float)perks[18].active);
		mod_cargo = ((perks[19].modifier * (float)perks[19].active + perks[20].modifier * (float)perks[20].active) + perks[21].modifier * (float)perks[21].active);
		mod_charge = ((perks[22].modifier * (float)perks[22].active + perks[23].modifier * (float)perks[23].active) + perks[24].modifier * (float)perks[24].active);
		mod_predict = ((perks[25].modifier * (float)perks[25].active + perks[26].modifier * (float)perks[26].active) + perks[27].modifier * (float)perks[27].active);
		mod_rage = ((perks[28].modifier * (float)perks[28].active + perks[29].modifier * (float)perks[29].active) + perks[30].modifier * (float)perks[30].active);
		mod_damage = ((perks[31].modifier * (float)perks[31].active + perks[32].modifier * (float)perks[32].active) + perks[33].modifier * (float)perks[33].active);
		mod_magnet = ((perks[34].modifier * (float)perks[34].active + perks[35].modifier * (float)perks[35].active) + perks[36].modifier * (float)perks[36].active);
		mod_rof = ((perks[37].modifier * (float)perks[37].active + perks[38].modifier * (float)perks[38].active) + perks[39].modifier * (float)perks[39].active);
		mod_sensor = ((perks[40].modifier * (float)perks[40].active + perks[41].modifier * (float)perks[41].active) + perks[42].modifier * (float)perks[42].active);
		mod_bounty = ((perks[43].modifier * (float)perks[43].active + perks[44].modifier * (float)perks[44].active) + perks[45].modifier * (float)perks[45].active);
		mod_armor = ((perks[46].modifier * (float)perks[46].active + perks[47].modifier * (float)perks[47].active) + perks[48].modifier * (float)perks[48].active);
		mod_xp = ((perks[49].modifier * (float)perks[49].active + perks[50].modifier * (float)perks[50].active) + perks[51].modifier * (float)perks[51].active);
	}

	/// <summary>
	/// Builds the 54 menu and story texts, which are looked up by position, so reordering shifts
	/// every later index. CallClones uses entries 23 and 24 and overwrites entry 24 before showing
	/// it.
	/// </summary>
	public virtual void CallTexts()
	{
		texts = new cText[54];
		texts[0] = new cText("iDaTank", " ");
		texts[1] = new cText("START", "a new adventure");
		texts[2] = new cText("CONTINUE", "your last journey");
		texts[3] = new cText("HYPERJUMP", "to destination point");
		texts[4] = new cText("GUNS STORE", "Hightech War Tools");
		texts[5] = new cText("TRAINING", "mission");
		texts[6] = new cText("UPGRADING", "Select technology");
		texts[7] = new cText("~RESERVED~", "~reserved for weapon upgrade~");
		texts[8] = new cText("UNREACHABLE", "destination");
		texts[9] = new cText("~RESERVED~", "Integration successfully\nWeapon systems is ON");
		texts[10] = new cText("RETURN", "to start menu");
		texts[11] = new cText("QUIT", "the game");
		texts[12] = new cText("HALL OF FAME", "Rest in Peace");
		texts[13] = new cText("ENTER", "the Hall of Fame");
		texts[14] = new cText("OPTIONS:", "sound, graphics, controls");
		texts[15] = new cText("GRAPHICS", "are set at maximum now");
		texts[16] = new cText("GRAPHICS", "are set at minimum now");
		texts[17] = new cText("MUSIC", "is ON now");
		texts[18] = new cText("MUSIC", "is OFF now");
		texts[19] = new cText("SOUND FX", "is ON now");
		texts[20] = new cText("SOUND FX", "is OFF now");
		texts[21] = new cText("RESET SAVED DATA", "erases game progress and scores");
		texts[22] = new cText("RESET COMPLETE", "saves and scores have been erased");
		texts[23] = new cText("CLONE CELLS", "are full\nYou have 3 Clones");
		texts[24] = new cText("~RESERVED~", "~reserved for lives~");
		texts[25] = new cText("ALERT!", "You've the saved game!");
		texts[26] = new cText("DANGER!", "Reset the game progress?");
		texts[27] = new cText(" ", "It was the One Fine Day . . .");
		texts[28] = new cText(" ", ". . . and then Call came . . .");
		texts[29] = new cText(" ", ". . . We have just received some\n new data from our Deep Space Scanners\nand have got . . .");
		texts[30] = new cText(" ", ". . . a sequence . . .");
		texts[31] = new cText(" ", ". . . of unidentified . . .");
		texts[32] = new cText(" ", ". . . signals .");
		texts[33] = new cText(" ", "Your mission : Seek the Signals' Source !");
		texts[34] = new cText(" ", "Start Immediately !");
		texts[35] = new cText(" ", "Dismissed !");
		texts[36] = new cText(" ", "And it had been such a fine day . . .");
		texts[37] = new cText(" ", " ");
		texts[38] = new cText(" ", "Is this the End ?");
		texts[39] = new cText(" ", "I've got some answers . . .");
		texts[40] = new cText(" ", ". . . and the new Enigma.");
		texts[41] = new cText(" ", "Probably I'll be back . . .");
		texts[42] = new cText(" ", ". . . if I can . . .");
		texts[43] = new cText(" ", ". . . if We want . . .");
		texts[44] = new cText(" ", ". . . Peace !");
		texts[45] = new cText(" ", " ");
		texts[46] = new cText("D-PAD", "FIXED TYPE");
		texts[47] = new cText("D-PAD", "is OFF now");
		texts[48] = new cText("WEAPON HOTKEYS", "are ON now");
		texts[49] = new cText("WEAPON HOTKEYS", "are OFF now");
		texts[50] = new cText("D-PAD", "FLOATING TYPE");
		texts[51] = new cText("iDaTank", "Get the FULL version");
		texts[52] = new cText("CAMERA", "rotation is inverted");
		texts[53] = new cText("CAMERA", "rotation is normal");
	}

	/// <summary>
	/// Entries 0 to 20 are rank and status pop-ups. Entries 21 to 45 are location titles, five per
	/// belt, at 21 + 5 × (belt − 1) + (Asterond − 1); for example, Belt III Asterond 2 is 21 + 10 +
	/// 1 = 32, "Floating Outpost". Entry 46 is the final location.
	/// </summary>
	public virtual void CallAchievements()
	{
		achievements = new cAchievement[47];
		achievements[0] = new cAchievement(new Vector2(4f, 7f), "LEVEL UP !", "You've got the level");
		achievements[1] = new cAchievement(new Vector2(1f, 1f), "iDaPrivate Rank", "You've got the Rank");
		achievements[2] = new cAchievement(new Vector2(2f, 1f), "iDaCorporal Rank", "You've got the Rank");
		achievements[3] = new cAchievement(new Vector2(3f, 1f), "iDaSergeant Rank", "You've got the Rank");
		achievements[4] = new cAchievement(new Vector2(4f, 1f), "iDaSergeant Major Rank", "You've got the Rank");
		achievements[5] = new cAchievement(new Vector2(5f, 1f), "iDaEnsign Rank", "You've got the Rank");
		achievements[6] = new cAchievement(new Vector2(6f, 1f), "iDaLieutenant Rank", "You've got the Rank");
		achievements[7] = new cAchievement(new Vector2(7f, 1f), "iDaCaptain Rank", "You've got the Rank");
		achievements[8] = new cAchievement(new Vector2(0f, 2f), "iDaMajor Rank", "You've got the Rank");
		achievements[9] = new cAchievement(new Vector2(1f, 2f), "iDaSecond Colonel Rank", "You've got the Rank");
		achievements[10] = new cAchievement(new Vector2(2f, 2f), "iDaColonel Rank", "You've got the Rank");
		achievements[11] = new cAchievement(new Vector2(3f, 2f), "iDaMajor Commander Rank", "You've got the Rank");
		achievements[12] = new cAchievement(new Vector2(4f, 2f), "iDaLieutenant Commander Rank", "You've got the Rank");
		achievements[13] = new cAchievement(new Vector2(5f, 2f), "iDaCommander Rank", "You've got the Rank");
		achievements[14] = new cAchievement(new Vector2(6f, 2f), "iDaBrigadier Rank", "You've got the Rank");
		achievements[15] = new cAchievement(new Vector2(7f, 2f), "iDaGeneral Rank", "You've got the Epic Rank");
		achievements[16] = new cAchievement(new Vector2(2f, 7f), "PERK AVAILABLE!", "Tap the yellow icon");
		achievements[17] = new cAchievement(new Vector2(2f, 7f), "LINKING...", "Your progress has been saved");
		achievements[18] = new cAchievement(new Vector2(5f, 6f), "CLONES GONE!", "Purchase one ASAP!");
		achievements[19] = new cAchievement(new Vector2(3f, 7f), "CLONE STATUS", "Available clones: ");
		achievements[20] = new cAchievement(new Vector2(4f, 6f), " ", "   The game is PAUSED");
		achievements[21] = new cAchievement(new Vector2(0f, 7f), "Waste Hills", "Belt I  Asterond 1");
		achievements[22] = new cAchievement(new Vector2(0f, 7f), "Moth Colony", "Belt I  Asterond 2");
		achievements[23] = new cAchievement(new Vector2(0f, 7f), "Weaver Den", "Belt I  Asterond 3");
		achievements[24] = new cAchievement(new Vector2(0f, 7f), "Fireflies", "Belt I  Asterond 4");
		achievements[25] = new cAchievement(new Vector2(0f, 7f), "Mother Moth Nest", "Belt I  Asterond 5");
		achievements[26] = new cAchievement(new Vector2(0f, 7f), "Heated Clumps", "Belt II  Asterond 1");
		achievements[27] = new cAchievement(new Vector2(0f, 7f), "Sentry Site", "Belt II  Asterond 2");
		achievements[28] = new cAchievement(new Vector2(0f, 7f), "Storage Facilities", "Belt II  Asterond 3");
		achievements[29] = new cAchievement(new Vector2(0f, 7f), "Liquid Crust", "Belt II  Asterond 4");
		achievements[30] = new cAchievement(new Vector2(0f, 7f), "Plasma Stronghold", "Belt II  Asterond 5");
		achievements[31] = new cAchievement(new Vector2(0f, 7f), "Azure Island", "Belt III  Asterond 1");
		achievements[32] = new cAchievement(new Vector2(0f, 7f), "Floating Outpost", "Belt III  Asterond 2");
		achievements[33] = new cAchievement(new Vector2(0f, 7f), "Plasma Sprouts", "Belt III  Asterond 3");
		achievements[34] = new cAchievement(new Vector2(0f, 7f), "Heavy Plants", "Belt III  Asterond 4");
		achievements[35] = new cAchievement(new Vector2(0f, 7f), "Mother Azure Nest", "Belt III  Asterond 5");
		achievements[36] = new cAchievement(new Vector2(0f, 7f), "Metal Scraps", "Belt IV  Asterond 1");
		achievements[37] = new cAchievement(new Vector2(0f, 7f), "Rusty Airfield", "Belt IV  Asterond 2");
		achievements[38] = new cAchievement(new Vector2(0f, 7f), "Caustic Heat", "Belt IV  Asterond 3");
		achievements[39] = new cAchievement(new Vector2(0f, 7f), "Drowned Debris", "Belt IV  Asterond 4");
		achievements[40] = new cAchievement(new Vector2(0f, 7f), "Quasar Dust", "Belt IV  Asterond 5");
		achievements[41] = new cAchievement(new Vector2(0f, 7f), "Alien Charger", "Belt V  Asterond 1");
		achievements[42] = new cAchievement(new Vector2(0f, 7f), "Icy Zygote", "Belt V  Asterond 2");
		achievements[43] = new cAchievement(new Vector2(0f, 7f), "Dark Embryo", "Belt V  Asterond 3");
		achievements[44] = new cAchievement(new Vector2(0f, 7f), "Mature Fetus", "Belt V  Asterond 4");
		achievements[45] = new cAchievement(new Vector2(0f, 7f), "Paradise Cradle", "Belt V  Asterond 5");
		achievements[46] = new cAchievement(new Vector2(0f, 7f), "The Nexus", "Mayday Source");
	}

	/// <summary>
	/// Slot 0 stays null, so index 0 yields no prefab. Slots 1 to 5 load prefabs by path from a
	/// Resources folder. Resources.Load returns null for a path it cannot find, which would leave
	/// that slot null too.
	/// </summary>
	public virtual void CallBonuses()
	{
		bonuses = new GameObject[bonusesCount];
		bonuses[0] = null;
		bonuses[1] = ((GameObject)Resources.Load("bonuses/bonus_XP"));
		bonuses[2] = ((GameObject)Resources.Load("bonuses/bonus_Bounty"));
		bonuses[3] = ((GameObject)Resources.Load("bonuses/bonus_Health"));
		bonuses[4] = ((GameObject)Resources.Load("bonuses/bonus_Crystal"));
		bonuses[5] = ((GameObject)Resources.Load("bonuses/bonus_Rank"));
	}

	/// <summary>
	/// Stores each weapon family as three consecutive tiers at family × 3 + tier. For example, Core
	/// X200 is 1 × 3 + 1 = 4, and Hornet-T is 4 × 3 + 2 = 14. The array size comes from
	/// weaponsCount, so a new family needs both a higher count and three more entries.
	/// </summary>
	public virtual void CallWeapons()
	{
		weapons = new cWeapon[((weaponsCount) * 3)];
		weapons[0] = new cWeapon(30, "w_l_magma_1", "w_t_magma", "w_d_magma", "Volcano M1", "Furious Magma Blaster");
		weapons[1] = new cWeapon(2199, "w_l_magma_2", "w_t_magma", "w_d_magma", "Volcano M3", "Furious Magma Blaster");
		weapons[2] = new cWeapon(15000, "w_l_magma_3", "w_t_magma", "w_d_magma", "Volcano M5", "Furious Magma Blaster");
		weapons[3] = new cWeapon(1299, "w_l_plasma", "w_t_plasma_1", "w_d_plasma_1", "Core X100", "Deadly Plasma Launcher");
		weapons[4] = new cWeapon(4200, "w_l_plasma", "w_t_plasma_2", "w_d_plasma_2", "Core X200", "Deadly Plasma Launcher");
		weapons[5] = new cWeapon(19000, "w_l_plasma", "w_t_plasma_3", "w_d_plasma_3", "Core X1000", "Deadly Plasma Launcher");
		weapons[6] = new cWeapon(799, "w_l_beam", "w_t_beam_1", "w_d_beam_1", "Santa C Type", "Horrible Freeze Ray");
		weapons[7] = new cWeapon(3500, "w_l_beam", "w_t_beam_2", "w_d_beam_2", "Santa B Type", "Horrible Freeze Ray");
		weapons[8] = new cWeapon(21000, "w_l_beam", "w_t_beam_3", "w_d_beam_3", "Santa A Type", "Horrible Freeze Ray");
		weapons[9] = new cWeapon(999, "w_l_sonic", "w_t_sonic_1", "w_d_sonic_1", "Banshee 1G", "Angry Wave Generator");
		weapons[10] = new cWeapon(5500, "w_l_sonic", "w_t_sonic_2", "w_d_sonic_2", "Banshee 2G", "Angry Wave Generator");
		weapons[11] = new cWeapon(25000, "w_l_sonic", "w_t_sonic_3", "w_d_sonic_3", "Banshee 3G", "Angry Wave Generator");
		weapons[12] = new cWeapon(2399, "w_l_hornet_1", "w_t_hornet", "w_d_hornet", "Hornet-S", "Piercing Stings Thrower");
		weapons[13] = new cWeapon(9700, "w_l_hornet_2", "w_t_hornet", "w_d_hornet", "Hornet-D", "Piercing Stings Thrower");
		weapons[14] = new cWeapon(40000, "w_l_hornet_3", "w_t_hornet", "w_d_hornet", "Hornet-T", "Piercing Stings Thrower");
	}

	/// <summary>
	/// Fills 28 tips; a \n inside a hint splits it onto a second line.
	/// </summary>
	public virtual void CallHints()
	{
		hints = new cHint[28];
		hints[0] = new cHint("You can purchase up to THREE clones\nWhen they run out, the game is over.");
		hints[1] = new cHint("Shoot fired while ENRAGED deal MORE DAMAGE");
		hints[2] = new cHint("Weak GRAY enemy don't provide experience");
		hints[3] = new cHint("New WEAPONS and CLONES are accessible\nfrom the PAUSE MENU");
		hints[4] = new cHint("Acquire new PERKS with EXPERIENCE points");
		hints[5] = new cHint("Acquire new WEAPONS, CLONES with BOUNTY POINTS");
		hints[6] = new cHint("Additional PERKS leads to HIGHER PRICES for new clones");
		hints[7] = new cHint("Killing enemies while ENRAGED awards\nMORE BOUNTY POINTS");
		hints[8] = new cHint("The CORE weapon fires the SLOWEST\nbut is the most POWERFUL");
		hints[9] = new cHint("The VOLCANO weapon upgrades have SPREADING effect");
		hints[10] = new cHint("The SANTA weapon is effective against FAST targets");
		hints[11] = new cHint("The BANSHEE weapon can hit MULTIPLE targets");
		hints[12] = new cHint("The SANTA weapon SLOWS the target");
		hints[13] = new cHint("Various PORTALS require various CRYSTALS amount");
		hints[14] = new cHint("Some PORTALS don't need CRYSTALS to open");
		hints[15] = new cHint("YELLOW crystals are more valuable than BLUE crystals");
		hints[16] = new cHint("After you die, CHECK the amount of remaining CLONES");
		hints[17] = new cHint("Too hard? You need the better PERKS");
		hints[18] = new cHint("Too hard? Try to ACQUIRE more BOUNTY points\nbefore you LEAVE the planetoid");
		hints[19] = new cHint("Too easy now?  The NEXT asteroid could be FATAL.");
		hints[20] = new cHint("Some enemies can REGENERATE");
		hints[21] = new cHint("Each PERK has THREE upgrade levels");
		hints[22] = new cHint("Each WEAPON has three UPGRADE LEVELS");
		hints[23] = new cHint("Your MISSION is to FIND the source of strange signals");
		hints[24] = new cHint("Each RANK slightly increases your\nHEALTH and WEAPON power");
		hints[25] = new cHint("The RAGE can increase gained points to 7 times");
		hints[26] = new cHint("Points with # symbol are EXPERIENCE points");
		hints[27] = new cHint("Points with ^ symbol are BOUNTY points");
	}

	/// <summary>
	/// These are fragments meant to be joined with other values, which is why several start or end
	/// with spaces or newlines.
	/// </summary>
	public virtual void CallStrings()
	{
		strings = new string[14];
		strings[0] = " OBJECTIVE:";
		strings[1] = "DESTINATION";
		strings[2] = "로 이동";
		strings[3] = "Not installed\n";
		strings[4] = " 포인트가 필요합니다";
		strings[5] = "\nUpgrade for";
		strings[6] = "  points";
		strings[7] = "\nThe maximum upgrade is reached.";
		strings[8] = " Rank ";
		strings[9] = "\nSector ";
		strings[10] = "    Time  ";
		strings[11] = "    Clones used: NONE";
		strings[12] = "    Clones used: ";
	}

	/// <summary>
	/// Steps 0 to 11 follow the training sequence in order. Entry 12 repeats the opening step for
	/// D-PAD movement instead of touch-and-drag.
	/// </summary>
	public virtual void CallTutorial()
	{
		tutorial = new string[13];
		tutorial[0] = "<TRANSMISSION CHECK>\nTOUCH the screen anywhere and DRAG\nyour finger a bit in any direction.\nFeel free to explore the asteroid.";
		tutorial[1] = "<SENSOR CALIBRATION I>\nWhen you'll be ready, approach the green beacon.\nYou can follow the yellow RADAR circle.\n";
		tutorial[2] = "<SENSOR CALIBRATION II>\nLooks fine, now try to reach the next beacon.\nYour RADAR is focused your target.\n";
		tutorial[3] = "<SENSOR CALIBRATION III>\n...and the last one.\nThe RADAR is focused on the third beacon.\n";
		tutorial[4] = "<ARMAMENT>\nYou probably need a weapon\nfor your mission. Tap the upper right \ncorner and purchase the Volcano gun.\n";
		tutorial[5] = "<WEAPON ACTIVATION I>\nApproach the red beacon and destroy it.\nThe battle module will help you in conflicts.\n";
		tutorial[6] = "<WEAPON ACTIVATION II>\nDestroy one more beacon.\nThe Galaxy teems with aggressive creatures.\n";
		tutorial[7] = "<WEAPON ACTIVATION III>\nDestroy the last beacon.\nYou have the onboard replicator for\nweapon upgrading and acquiring more clones.\n";
		tutorial[8] = "<PORTAL CHARGING I>\nDuring our scans we've found\nthe ALIEN portal network. Check your\nRADAR and approach the HYPERJUMP PORTAL.\n";
		tutorial[9] = "<PORTAL CHARGING II>\nThe PORTAL is out of energy.\nCollect power CRYSTAL.\nYou need CRYSTALS to OPEN the portal.\n";
		tutorial[10] = "<PORTAL CHARGING III>\nDone! Return to the PORTAL.\nNow the RADAR is locked on the alien network.\n";
		tutorial[11] = "<EXIT TRAINING>\nAll systems are on.\nEnter the portal for HYPERJUMP\n";
		tutorial[12] = "<TRANSMISSION CHECK>\nUSE the D-PAD to move in any direction.\nFeel free to explore the asteroid.";
	}

	public virtual void CallPerks()
	{
		perks = new cPerk[52];
		perks[0] = new cPerk(0, 0f, 0, 0, "null", "empty start perknode");
		perks[1] = new cPerk(0, 1.000000014901161e-001f, 1, 1, "DON'T WANNA DIE", "health grade I");
		perks[2] = new cPerk(1, 1.500000059604645e-001f, 1, 2, "HARDY", "health grade II");
		perks[3] = new cPerk(2, 2.500000000000000e-001f, 1, 3, "UNBREAKABLE", "health grade III");
		perks[4] = new cPerk(0, 6.599999666213989e-001f, 2, 1, "HOLE PATCHER", "health regeneration grade I");
		perks[5] = new cPerk(4, 6.699999570846558e-001f, 2, 2, "NURSE NANITES", "health regeneration grade II");
		perks[6] = new cPerk(5, 6.699999570846558e-001f, 2, 3, "HEALBOT", "health regeneration grade III");
		perks[7] = new cPerk(0, 1.500000059604645e-001f, 3, 1, "SWIFT-FOOTED", "movement speed grade I");
		perks[8] = new cPerk(7, 1.500000059604645e-001f, 3, 2, "ASTEROID RUNNER", "movement speed grade II");
		perks[9] = new cPerk(8, 1.500000059604645e-001f, 3, 3, "LIGHTNING", "movement speed grade III");
		perks[10] = new cPerk(0, 1.2f, 4, 1, "TUNED GYROSCOPE", "agility grade I");
		perks[11] = new cPerk(10, 1.2f, 4, 2, "BREAKDANCER", "agility grade II");
		perks[12] = new cPerk(11, 1.2f, 4, 3, "CYBERNINJA", "agility grade III");
		perks[13] = new cPerk(0, 2.000000029802322e-001f, 5, 1, "TURRET STABILIZER", "gun tracking speed grade I");
		perks[14] = new cPerk(13, 3.000000119209290e-001f, 5, 2, "FASTTRACKER", "gun tracking speed grade II");
		perks[15] = new cPerk(14, 4.000000059604645e-001f, 5, 3, "COPROCESSOR", "gun tracking speed grade III");
		perks[16] = new cPerk(0, 2.500000000000000e-001f, 6, 1, "DEFLECTION BARRIER", "environmental resistance grade I");
		perks[17] = new cPerk(16, 2.500000000000000e-001f, 6, 2, "HAZARD ABSORBER", "environmental resistance grade II");
		perks[18] = new cPerk(17, 2.500000000000000e-001f, 6, 3, "RESISTANCE AMPLIFIER", "environmental resistance grade III");
		perks[19] = new cPerk(0, 5.000000000000000e-001f, 7, 1, "GARBAGE COLLECTOR", "cargo size grade I");
		perks[20] = new cPerk(19, 5.000000000000000e-001f, 7, 2, "STOREKEEPER", "cargo size grade II");
		perks[21] = new cPerk(20, 5.000000000000000e-001f, 7, 3, "EXPANDED CARGO", "cargo size grade III");
		perks[22] = new cPerk(0, 2.000000029802322e-001f, 8, 1, "GAUSS DRIVE", "bullet speed grade I");
		perks[23] = new cPerk(22, 2.000000029802322e-001f, 8, 2, "BARREL SUPERCHARGER", "bullet speed grade II");
		perks[24] = new cPerk(23, 2.000000029802322e-001f, 8, 3, "WARHEAD THRUSTERS", "bullet speed grade III");
		perks[25] = new cPerk(0, 3.000000119209290e-001f, 9, 1, "SNIPER", "target motion prediction grade I");
		perks[26] = new cPerk(25, 3.000000119209290e-001f, 9, 2, "TRIANGULATOR", "target motion prediction grade II");
		perks[27] = new cPerk(26, 3.000000119209290e-001f, 9, 3, "PROPHET", "target motion prediction grade III");
		perks[28] = new cPerk(0, 2.500000000000000e-001f, 10, 1, "BATTLE FOCUS", "rage duration grade I");
		perks[29] = new cPerk(28, 2.500000000000000e-001f, 10, 2, "GAMBLER", "rage duration grade II");
		perks[30] = new cPerk(29, 2.500000000000000e-001f, 10, 3, "BOUNTY HUNTER", "rage duration grade III");
		perks[31] = new cPerk(0, 1.500000059604645e-001f, 11, 1, "DAMAGE DEALER", "damage amplifier grade I");
		perks[32] = new cPerk(31, 1.500000059604645e-001f, 11, 2, "JUDGE", "damage amplifier grade II");
		perks[33] = new cPerk(32, 1.500000059604645e-001f, 11, 3, "EXECUTIONER", "damage amplifier grade III");
		perks[34] = new cPerk(0, 1f, 12, 1, "GREEDY GRABBER", "bonus attractor grade I");
		perks[35] = new cPerk(34, 1f, 12, 2, "MONSTER MAGNET", "bonus attractor grade II");
		perks[36] = new cPerk(35, 1f, 12, 3, "JEDI POWER", "bonus attractor grade III");
		perks[37] = new cPerk(0, 1.100000016391277e-001f, 13, 1, "HEAT SINK", "rate of fire grade I");
		perks[38] = new cPerk(37, 1.100000016391277e-001f, 13, 2, "COOLANT SYSTEM", "rate of fire grade II");
		perks[39] = new cPerk(38, 1.100000016391277e-001f, 13, 3, "THERMAL RADIATOR", "rate of fire grade III");
		perks[40] = new cPerk(0, 1f, 14, 1, "SCANNING ENHANCER", "targeting range grade I");
		perks[41] = new cPerk(40, 1f, 14, 2, "SIGNAL BOOSTER", "targeting range grade II");
		perks[42] = new cPerk(41, 1f, 14, 3, "SENSOR INTEGRATOR", "targeting range grade III");
		perks[43] = new cPerk(0, 1f, 15, 1, "BUREAUCRAT", "bounty bonus grade I");
		perks[44] = new cPerk(43, 1f, 15, 2, "DIPLOMAT", "bounty bonus grade II");
		perks[45] = new cPerk(44, 1f, 15, 3, "NAVY MASCOT", "bounty bonus grade III");
		perks[46] = new cPerk(0, 1.000000014901161e-001f, 0, 1, "MAIN TANK", "armor protection grade I");
		perks[47] = new cPerk(46, 1.000000014901161e-001f, 0, 2, "ARMOR HARDENER", "armor protection grade II");
		perks[48] = new cPerk(47, 1.000000014901161e-001f, 0, 3, "UNOBTANIUM SKIN", "armor protection grade III");
		perks[49] = new cPerk(0, 1f, 16, 1, "SOFTWARE UPDATE", "experience bonus grade I");
		perks[50] = new cPerk(49, 1f, 16, 2, "MULTUTHREADING", "experience bonus grade II");
		perks[51] = new cPerk(50, 1f, 16, 3, "PROTOTYPE HARDWARE", "experience bonus grade III");
	}

	/// <summary>
	/// Builds every lookup table without reading saved data, so it can run before PlayerPrefs is
	/// consulted. CallPerks must have run before Initialization, which indexes perks.
	/// </summary>
	public virtual void CommonInitialization()
	{
		CallTexts();
		CallAchievements();
		CallWeapons();
		CallBonuses();
		CallHints();
		CallStrings();
		CallTutorial();
		CallPerks();
	}

	/// <summary>
	/// Unity calls Awake once when the object is created, so the tables are ready as soon as the
	/// object exists. gradeColors holds four RGBA colors: white, orange, a grey-blue and yellow.
	/// </summary>
	public virtual void Awake()
	{
		gradeColors = new Color[4];
		gradeColors[0] = new Color(1f, 1f, 1f, 1f);
		gradeColors[1] = new Color(1f, 3.000000119209290e-001f, 0f, 1f);
		gradeColors[2] = new Color(6.000000238418579e-001f, 6.000000238418579e-001f, 6.999999880790710e-001f, 1f);
		gradeColors[3] = new Color(1f, 1f, 0f, 1f);
		CommonInitialization();
	}

	/// <summary>
	/// The order of these calls matters. LoadPerks sets the flags, InitPerks builds the pool from
	/// them, and InitModifiers sums them, so swapping the steps would use stale flags. The perks
	/// array must already exist, which Awake ensures through CommonInitialization.
	/// </summary>
	public virtual void Initialization()
	{
		LoadPerks();
		InitPerks();
		InitModifiers();
	}

	public virtual void Main()
	{
	}
}
