/*
 * Shows a name and description pair on two TextMesh labels. Awake gives the object named
 * "text_description" the description role and any other object the name role. The public OnShow
 * methods build strings from the Common.perks tables and the current localization, then start the
 * OnShowText coroutine. If a label already has text, the coroutine fades it out, swaps it and
 * fades it back in; if the label is empty, it sets the text and fades in. Each path sends
 * OnTextDynamic with a motion name to the parent. OnHideText empties the label, so the next show
 * takes the no-fade-out path.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class TextHUD : MonoBehaviour
{
    private int guiIndex;

    private TextMesh tm;
    private Transform myTransform;

    public void OnShowText(int _index)
    {
        // The weapons table holds three consecutive entries per weapon, one per upgrade level, so
        // weapon 2 starts at entry 6.
        int firstEntry = _index * 3;
        int _level = Global.use.weaponStatus[_index];

        // Level 0 means the weapon is not installed; the text shows the weapon's first entry name
        // and its level-1 price.
        if (_level == 0)
        {
            if (Common.tool.localization == Localization.English)
            {
                StartCoroutine(OnShowText(Common.perks.weapons[firstEntry].name, "Not installed.\nGet it NOW for " + Common.perks.weapons[firstEntry].price + " points only!"));
            }
            else
            {
                // Languages other than English wrap the price in strings 3 and 4.
                StartCoroutine(OnShowText(Common.perks.weapons[firstEntry].name, Common.perks.strings[3] + Common.perks.weapons[firstEntry].price + Common.perks.strings[4]));
            }
        }
        else
        {
            if (_level == 3)
            {
                // Level 3 is the top level and gets no upgrade price, so weapon 0 at level 3 reads
                // entry 2 and adds strings[7].
                StartCoroutine(OnShowText(Common.perks.weapons[firstEntry + _level - 1].name, Common.perks.weapons[firstEntry + _level - 1].description + Common.perks.strings[7]));
            }
            else
            {
                if (Common.tool.localization == Localization.English)
                {
                    // The current level's entry is firstEntry + _level - 1 and the next level's price
                    // is at firstEntry + _level; for weapon 1 at level 1 that is entries 3 and 4.
                    StartCoroutine(OnShowText(Common.perks.weapons[firstEntry + _level - 1].name, Common.perks.weapons[firstEntry + _level - 1].description + "\nUpgrade for " + Common.perks.weapons[firstEntry + _level].price + " points."));
                }
                else
                {
                    // This is the same layout as the English branch, with localized strings 5 and
                    // 6 around the price.
                    StartCoroutine(OnShowText(Common.perks.weapons[firstEntry + _level - 1].name, Common.perks.weapons[firstEntry + _level - 1].description + Common.perks.strings[5] + Common.perks.weapons[firstEntry + _level].price + Common.perks.strings[6]));
                }
            }
        }
    }

    public void OnShowText(cText _text)
    {
        StartCoroutine(OnShowText(_text.name, _text.description));
    }

    public void OnShowText(cPerk _perk)
    {
        StartCoroutine(OnShowText(_perk.name, _perk.description));
    }

    public void OnShowJump(cAchievement _achiv)
    {
        // English shows a fixed title, Korean uses the name as the title, and Japanese appends
        // strings[13]; any other localization starts nothing.
        if (Common.tool.localization == Localization.English)
        {
            StartCoroutine(OnShowText("HYPERJUMP", "to " + _achiv.name));
        }
        else if (Common.tool.localization == Localization.Korean)
        {
            StartCoroutine(OnShowText(_achiv.name, Common.perks.strings[2]));
        }
        else if (Common.tool.localization == Localization.Japan)
            StartCoroutine(OnShowText(_achiv.name + Common.perks.strings[13], Common.perks.strings[2]));
    }

    public void OnShowDestination(cAchievement _achiv)
    {
        StartCoroutine(OnShowText(Common.perks.strings[1], _achiv.name));
    }

    /// <summary>
    /// Both labels receive the same call, and guiIndex decides which of the two strings each one
    /// shows.
    /// </summary>
    public IEnumerator OnShowText(string _name, string _description)
    {
        // The renderer is enabled first so the fade is visible.
        renderer.enabled = true;

        if (!string.IsNullOrEmpty(tm.text))
        {
            myTransform.parent.SendMessage("OnTextDynamic", "pingpong");
            yield return Common.tool.StartCoroutine(Common.tool.FadeAlpha(renderer.material, 0.5f, 0.0f, 0.3f));
            // If OnHideText runs during the fade-out, it disables the renderer; this check stops
            // the hidden label from being refilled and faded back in.
            if (renderer.enabled == true)
            {
                tm.text = (guiIndex == 0) ? _name : _description;
                yield return Common.tool.StartCoroutine(Common.tool.FadeAlpha(renderer.material, 0.0f, 0.5f, 0.3f));
            }
        }
        else
        {
            tm.text = (guiIndex == 0) ? _name : _description;
            myTransform.parent.SendMessage("OnTextDynamic", "pong");
            yield return Common.tool.StartCoroutine(Common.tool.FadeAlpha(renderer.material, 0.0f, 0.5f, 0.3f));
        }
    }

    public IEnumerator OnShowHelper(string txt)
    {
        // Only the description label plays the sound, so a pair of labels makes it sound once,
        // with a second argument between 1.5 and 2.0.
        if (guiIndex != 0)
            Common.sound.OnSound(21, 1.5f + 0.5f * Random.value);
        renderer.enabled = true;

        // Unlike OnShowText, this path refills the label even if it was hidden during the
        // fade-out, and it sends "shake" instead of "pingpong".
        if (tm.text != string.Empty)
        {
            myTransform.parent.SendMessage("OnTextDynamic", "shake");
            yield return Common.tool.StartCoroutine(Common.tool.FadeAlpha(renderer.material, 0.5f, 0.0f, 0.3f));
            // The name label always shows strings[0] as the helper title.
            tm.text = (guiIndex == 0) ? Common.perks.strings[0] : txt;
            yield return Common.tool.StartCoroutine(Common.tool.FadeAlpha(renderer.material, 0.0f, 0.5f, 0.3f));
        }
        else
        {
            myTransform.parent.SendMessage("OnTextDynamic", "pong");
            tm.text = (guiIndex == 0) ? Common.perks.strings[0] : txt;
            yield return Common.tool.StartCoroutine(Common.tool.FadeAlpha(renderer.material, 0.0f, 0.5f, 0.3f));
        }

    }

    public void OnHideText()
    {
        renderer.enabled = false;
        // Empty text marks the label as idle for the next show.
        tm.text = string.Empty;
    }

    public void Awake()
    {
        myTransform = transform;
        // The object's name alone decides the label's role: 1 for the description, 0 for the name.
        guiIndex = (gameObject.name == "text_description") ? 1 : 0;
        renderer.enabled = false;
        tm = GetComponent<TextMesh>();
        tm.text = string.Empty;
    }

    public void Start()
    {
        // Korean and Japanese text is scaled separately, and the description label is moved
        // further down for each.
        if (Common.tool.localization == Localization.Korean)
        {
            if (guiIndex == 1)
            {
                myTransform.localPosition = new Vector3(0.0f, -0.12f, 0.0f);
                myTransform.localScale = new Vector3(6.0f, 6.0f, 1);
            }
            else
            {
                myTransform.localScale = new Vector3(7.0f, 7.0f, 1);
            }
        }

        else if (Common.tool.localization == Localization.Japan)
        {
            if (guiIndex == 1)
            {
                myTransform.localPosition = new Vector3(0.0f, -0.16f, 0.0f);
                myTransform.localScale = new Vector3(3.5f, 3.5f, 1);
                tm.lineSpacing = 1.2f;
            }
            else
            {
                myTransform.localScale = new Vector3(4.5f, 4.5f, 1);
            }
        }
        else
        {
            //REGULAR part english/russian etc
            if (guiIndex == 1) myTransform.localPosition = new Vector3(0.0f, -0.03f, 0.0f);
            myTransform.localScale = new Vector3(4, 4, 1);
        }

        // Every language uses the shared font and material from Common.tool.
        tm.font = Common.tool.font;
        tm.renderer.material = Common.tool.fontMaterial;
    }
}
