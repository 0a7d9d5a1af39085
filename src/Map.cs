using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Map : MonoBehaviour
{
    private Transform myTransform;
    private int i;
    private int nodesCount = 27;
    private Transform[] levels;
    /// <summary>
    /// Selection seen in the previous Update. CheckLevel compares against it to tell a new pick
    /// from a repeat tap.
    /// </summary>
    private int level_button = 1;
    public LineRenderer path;
    private LineRenderer lr;
    private float stoneSpeed = 22f;
    private Color[] colors;
    public GameObject markerPrefab;
    public GameObject fxPrefab;
    private Vector2 vOffset = new Vector2(3, 3);
    private bool radarOnSpawn = true;
    private GameObject jumpButon;
    private RaycastHit hit;
    /// <summary>
    /// Set while a touch lasts, so the sphere cast runs once per touch and not on every frame.
    /// </summary>
    private bool touched;
    private LayerMask layerMask = 1 << 8;

    // ИНИЦИАЛИЗАЦИЯ
    public void Start()
    {
        if (Common.@object.soundOn)
        {
            Common.@object._sound.position = myTransform.position;
            audio.Play();
        }
        // Opens on the furthest reached level, and level_button matches it, so a first tap on that
        // node counts as a repeat.
        Common.@object.levelSelected = Common.@object.levelProgress;
        level_button = Common.@object.levelProgress;
        Common.@object._hud.BroadcastMessage("OnShowDestination", Common.perks.achievements[Common.@object.levelSelected + 20]);

        var i = 0;
        // Markers fill levels in child order, so hierarchy order sets level order. Color index is
        // (i - 1) / 5, clamped at 0: nodes 0 to 5 use colors[0], nodes 6 to 10 use colors[1], and
        // node 26 uses colors[5].
        foreach (Transform child in myTransform)
        {
            if (child.tag == "Marker")
            {
                levels[i] = child;
                Common.tool.MeshColor(child, colors[i - 1 >= 0 ? (i - 1) / 5 : 0]);
                CreateFx(child, vOffset, colors[i - 1 >= 0 ? (i - 1) / 5 : 0]);
                i++;
            }
        }

        // Each node takes two vertices: its own position and a point 95% of the way to the next
        // node. The last node repeats its position. With levelProgress 2 that makes 6 vertices:
        // L0, near L1, L1, near L2, L2, L2.
        lr.SetVertexCount((Common.@object.levelProgress + 1) * 2);
        path.SetVertexCount(nodesCount * 2);

        i = 0;
        while (i < Common.@object.levelProgress + 1) 
        {
            lr.SetPosition(i * 2, levels[i].position);
            if (i < Common.@object.levelProgress)
            {
                lr.SetPosition(i * 2 + 1, Vector3.Lerp(levels[i].position, levels[i + 1].position, 0.95f));
            }
            else
            {
                lr.SetPosition(i * 2 + 1, levels[i].position);
            }
            i++;
        }
        i = 0;
        // Same layout over all 27 nodes, giving 54 vertices.
        while (i < nodesCount) 
        {
            path.SetPosition(i * 2, levels[i].position);
            if (i < nodesCount - 1)
            {
                path.SetPosition(i * 2 + 1, Vector3.Lerp(levels[i].position, levels[i + 1].position, 0.95f));
            }
            else
            {
                path.SetPosition(i * 2 + 1, levels[i].position);
            }
            i++;
        }
        
        Common.@object._camera.SendMessage("SetGoal", levels[Common.@object.levelProgress].position);
        StartCoroutine(RotateCloud());
        StartCoroutine(RadarSpawner());
        StartCoroutine(CreateBeacon());
        jumpButon = GameObject.Find("btn_hyperjump");
    }

    public void Awake()
    {
        // Awake runs before Start, so levels, colors and lr exist when Start fills them.
        myTransform = transform;
        levels = new Transform[nodesCount];
        colors = new Color[6];
        colors[0] = new Color(0f, 0.3f, 0.2f); //Dagobah
        colors[1] = new Color(0.4f, 0.1f, 0f); //Hoth
        colors[2] = new Color(0f, 0.2f, 0.6f); //Mustafar
        colors[3] = new Color(0.3f, 0.2f, 0f); //Tatooine
        colors[4] = new Color(0.2f, 0.3f, 0.3f); //Jakku
        colors[5] = new Color(0f, 0f, 0f); //star
        lr = (LineRenderer)GetComponent(typeof(LineRenderer));
    }

    //Translate Transform => World coordinates => Screen coordinates => Transform
    public void PositionToScreen(Transform _t, Vector3 _pos)
    {
        // The HUD camera turns the main camera's screen point back into world space at the
        // transform's own z, so the element sits over the world point.
        var v3Pos = Common.@object._camera.camera.WorldToScreenPoint(_pos);
        v3Pos.z = _t.position.z; //Set same z position
        v3Pos = Common.@object._hud.camera.ScreenToWorldPoint(v3Pos);
        _t.localPosition = v3Pos;
    }

    public void CheckLevel(Transform _t)
    {
        // Only nodes 1 through levelProgress are selectable. Tapping node 0 or a node beyond
        // progress resets the buttons and shows a text instead. The loop stops at the first match.
        for (var i = 0; i < nodesCount; ++i)
        {
            if (levels[i] == _t)
            {
                if(i >= 1 && i <= Common.@object.levelProgress)
                {
                    Common.@object.levelSelected = i;
                    // Button messages go out only when the pick differs from the selection
                    // recorded in the last Update.
                    if (level_button != Common.@object.levelSelected)
                    {
                        Common.@object._hud.BroadcastMessage("ResetButton", 18);
                        Common.@object._hud.BroadcastMessage("ResetButton", 10);
                        Common.@object._hud.BroadcastMessage("PressAction", 18);
                    }
                    // For example, level 3 gives portal index 5. Node 0 is no level, so it is
                    // never selected.
                    Common.@object.portalIndex = Common.@object.levelSelected * 2 - 1;
                    Common.@object._camera.SendMessage("SetGoal", levels[Common.@object.levelSelected].position);
                }
                else
                {
                    Common.@object._hud.BroadcastMessage("ResetButton", 18);
                    Common.@object._hud.BroadcastMessage("ResetButton", 10);
                    Common.@object._hud.BroadcastMessage("OnShowText", Common.perks.texts[8]);
                }
                break;
            }
        }
    }

    public void Update()
    {
        if (Common.input.onTouch != 0)
        {
            if (!touched)
            {
                // The cast runs from the tap as mapped by the camera toward the same tap at depth
                // 30, with radius 0.66 and reach 25, on layer 8 only.
                var sPos = Common.@object._camera.camera.ScreenToWorldPoint(Common.input.vTouchFirstPos);
                var sDir = Common.@object._camera.camera.ScreenToWorldPoint(new Vector3(Common.input.vTouchFirstPos.x, Common.input.vTouchFirstPos.y, 30));
                if (Physics.SphereCast(sPos, 0.66f, sDir - sPos, out hit, 30 - 5, (int)layerMask))
                {
                    CheckLevel(hit.transform);
                }
                touched = true;
            }
        }
        else
        {
            touched = false;
        }
        // Keeps the jump button over the selected node and records the selection for CheckLevel's
        // change test.
        PositionToScreen(jumpButon.transform, levels[Common.@object.levelSelected].position);
        level_button = Common.@object.levelSelected;
    }

    public IEnumerator RotateCloud() { //Rotation of all levels    
        while (true)
        {
            // Uses the field i as its counter. Nodes 1 to 24 spin, each at a rate scaled by its x
            // scale, so larger nodes turn faster.
            for (i = 1; i < 25; i++) 
                levels[i].Rotate(Vector3.one * Time.deltaTime * stoneSpeed * levels[i].localScale.x, Space.World);
            yield return null;
        }
    }

    public IEnumerator RadarSpawner()//Marker trace spawner
    {      
        GameObject marker = null;
        while (radarOnSpawn)
        {
            // Each trace starts at the node before the reached one (node 0 when progress is 0) and
            // runs to the reached node. A new trace starts every 1.45 seconds.
            marker = (GameObject)Instantiate(markerPrefab, levels[Mathf.Max(Common.@object.levelProgress - 1, 0)].position, myTransform.rotation);
            marker.transform.localScale *= 2.2f;
            marker.SendMessage("OnTrace", levels[Common.@object.levelProgress].position);
            yield return new WaitForSeconds(1.45f);
        }
    }

    public void CreateFx(Transform _t, Vector2 _offset, Color _color)
    {
        GameObject fx = (GameObject)Instantiate(fxPrefab, _t.position, Quaternion.identity);
        Common.tool.MeshCustom(fx.transform, _color, new Vector2(_offset.x / 8, -_offset.y / 8));
        fx.name = _t.name + "_glowFx";
        // The first marker is stored in levels[0] before its fx is made, so this target already
        // exists on the first call.
        fx.transform.LookAt(levels[0]);
        fx.transform.localScale = _t.localScale * 6f;
    }

    public IEnumerator CreateBeacon()
    {
        Vector2 vOffset = new Vector2();
        Vector2 vOffset_prev = vOffset;
        Vector2 vOffset_res = new Vector2();

        // Without an object named beaconFX the coroutine ends at once.
        var beacon = GameObject.Find("beaconFX") ? GameObject.Find("beaconFX").transform : null;
        if (beacon)
        {
            int rowOffset, quarterTurns;
            while (true)
            {
                rowOffset = UnityEngine.Random.Range(0, 5);
                quarterTurns = UnityEngine.Random.Range(0, 4);

                // quarterTurns is 0 to 3, so the beacon turns to 0, 90, 180 or 270 degrees.
                var v = beacon.eulerAngles;
                v.z = 90 * quarterTurns;
                beacon.eulerAngles = v;

                // rowOffset is 0 to 4, so the y offset ranges from 3 to 7.
                vOffset_res = new Vector2(6, 3 + rowOffset);

                // MeshCustom gets the change from the previous offset, not the offset itself.
                // Going from (6,5) to (6,3) gives (0,-2), which is sent as (0, 0.25) after
                // dividing by 8 and negating y. The first pass starts from (0,0).
                vOffset = vOffset_res - vOffset_prev;
                vOffset_prev = vOffset_res;

                Common.tool.MeshCustom(beacon, Color.white, new Vector2(vOffset.x / 8, -vOffset.y / 8));

                // Scaling starts without waiting and runs alongside the fades. Each cycle waits
                // for the fade in, then the fade out, then 1.8 seconds.
                Common.tool.StartCoroutine(Common.tool.ObjectScale(beacon, 2.3f, 3f, 2.4f));
                yield return Common.tool.StartCoroutine(Common.tool.MeshColorFade(beacon, Color.white, 0f, 1, 0.4f)); //FadeIn 
                yield return Common.tool.StartCoroutine(Common.tool.MeshColorFade(beacon, Color.white, 1.2f, 0f, 2f)); //FadeOut 
                yield return new WaitForSeconds(1.8f);
            }
        }
    }
}
