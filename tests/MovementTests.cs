/*
 * Drives a loaded level with simulated touches and mouse input. It checks tank movement, the path
 * arrow, camera turning and zoom, both touch pad modes and the offline pause. Drag and Hold set
 * touches frame by frame in 0.05 s steps, and Options builds a prefs callback that turns detail on
 * and picks the pad mode. The pad state is read from Common.input after each step.
 */
using System;
using UnityEngine;
using Xunit;

public class MovementTests
{
    /// <summary>Fingers that move by the given step each frame, for the given time.</summary>
    static void Drag(float seconds, params (Vector2 at, Vector2 step)[] fingers)
    {
        // Each frame moves every finger by its step before the touches are set. A 1 s drag with
        // step (0, 8) moves a finger about 160 pixels over about 20 frames. The touches are
        // cleared at the end.
        for (var t = 0f; t < seconds; t += 0.05f)
        {
            var points = new Vector2[fingers.Length];
            for (var i = 0; i < fingers.Length; i++)
            {
                fingers[i].at += fingers[i].step;
                points[i] = fingers[i].at;
            }
            Input.SetTouches(points);
            Host.Step(0.05f);
        }
        Input.SetTouches();
    }

    static Action Options(int dPad, int anchored) => () =>
    {
        PlayerPrefs.SetInt("g_detailOn", 1);
        PlayerPrefs.SetInt("g_dPadOn", dPad);
        PlayerPrefs.SetInt("g_anchoredOn", anchored);
    };

    [Fact]
    public void TheDPadDrivesTheTankOverTheSurfaceTowardTheMarkerWithTheArrowBetween()
    {
        var global = Level.Load();
        var player = global._player;
        var start = player.position;
        var stray = Scenes.Make("stray").transform;
        stray.position = new Vector3(0, 0, 100);
        global.OrientOnSurface(false, stray, 1, Vector3.forward);
        // A finger held still at (208, 128) for 3 s drives the player more than 2 units along x
        // while keeping it within 0.3 of Level.Radius from the centre.
        Drag(3f, (new Vector2(208, 128), Vector2.zero));
        Assert.True(player.position.x - start.x > 2, "moved " + (player.position - start));
        Assert.InRange(player.position.magnitude, Level.Radius - 0.3f, Level.Radius + 0.3f);
        var arrow = player.Find("path_arrow");
        Assert.True(arrow.renderer.enabled);
        var marker = GameObject.Find("playerMarker").transform;
        // The arrow is stretched along z to the marker's distance and points straight at the
        // marker.
        Assert.Equal(Vector3.Distance(arrow.position, marker.position), arrow.localScale.z, 1);
        Assert.True(Vector3.Dot(arrow.forward, (marker.position - arrow.position).normalized) > 0.99f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TwoFingersTurnTheCameraAndZoomItWithinItsLimits()
    {
        var global = Level.Load(prefs: Options(0, 0));
        var root = GameObject.Find("marker_root").transform;
        var facing = root.forward;
        // Two fingers moving in opposite vertical directions turn marker_root by more than 5
        // degrees.
        Drag(1f, (new Vector2(700, 300), new Vector2(0, 8)), (new Vector2(200, 300), new Vector2(0, -8)));
        Assert.True(Vector3.Angle(facing, root.forward) > 5);
        Drag(4f, (new Vector2(600, 300), new Vector2(8, 0)), (new Vector2(300, 300), new Vector2(-8, 0)));
        // Spreading the fingers for 4 s stops cameraHeight_cur at 4.5, and pinching for 2 s stops
        // it at 14.
        Assert.Equal(4.5f, global.cameraHeight_cur);
        Drag(2f, (new Vector2(900, 300), new Vector2(-8, 0)), (new Vector2(100, 300), new Vector2(8, 0)));
        Assert.Equal(14f, global.cameraHeight_cur);
        Host.Run(3f);
        // Within 3 s, the local z of the Global transform settles at -7.
        Assert.Equal(-7f, global.transform.localPosition.z, 1);
    }
}

public class InputTests
{
    static InputController Pad => Common.input;

    static void Hold(Vector2 point, int frames = 3)
    {
        for (var i = 0; i < frames; i++)
        {
            Input.SetTouches(point);
            Host.Step(0.05f);
        }
    }

    [Fact]
    public void TouchAndMouseGiveTheSameVectorOnTheFixedPadAndNothingOutsideIt()
    {
        Level.Load();
        Hold(new Vector2(208, 128));
        var touched = Pad.vTouchFirst;
        // A touch at (208, 128) on the fixed pad gives an x of 0.88. The mouse with Fire1 held at
        // the same point gives the same vector.
        Assert.Equal(0.88f, touched.x, 3);
        Assert.True(Pad.dPadEnabled);
        Input.SetTouches();
        Host.Step(0.05f);
        Common.tool.mouseControlled = true;
        Input.mouse = new Vector3(208, 128, 0);
        Input.buttons.Add("Fire1");
        Host.Step(0.05f);
        Assert.Equal(touched, Pad.vTouchFirst);
        Input.mouse = new Vector3(600, 300, 0);
        Host.Step(0.05f);
        // At (600, 300) the mouse lies outside the pad, so the vector is zero and the pad is off.
        Assert.Equal(Vector3.zero, Pad.vTouchFirst);
        Assert.False(Pad.dPadEnabled);
    }

    [Fact]
    public void AFloatingPadStartsWhereTheFingerLandsAndFollowsAFarFinger()
    {
        Level.Load(prefs: () =>
        {
            PlayerPrefs.SetInt("g_detailOn", 1);
            PlayerPrefs.SetInt("g_dPadOn", 1);
        });
        Hold(new Vector2(500, 300), 1);
        // The floating pad anchors where the finger first lands. Moving 80 pixels right gives the
        // same 0.88 as the fixed pad, and a finger at (900, 300) pulls the anchor there.
        Assert.Equal(new Vector3(500, 300, 0), Pad.vAnchorPos);
        Hold(new Vector2(580, 300));
        Assert.Equal(0.88f, Pad.vTouchFirst.x, 3);
        Hold(new Vector2(900, 300), 1);
        Assert.Equal(new Vector3(900, 300, 0), Pad.vAnchorPos);
    }

    [Fact]
    public void HalfAMinuteWithoutInputGoesOfflineAndPausesUntilTheNextTouch()
    {
        var global = Level.Load();
        Host.Run(26f);
        // After 26 s the controller is still online. By 34 s it is offline: game time is scaled to
        // 0, the camera takes focus, button_0 is on and the offline text is shown.
        Assert.False(Pad.offline);
        Host.Run(8f);
        Assert.True(Pad.offline);
        Assert.Equal(0f, Common.tool.gameTimeScale);
        Assert.True(global.cameraFocus);
        Assert.True(GameObject.Find("button_0").GetComponent<ButtonInit>().buttonOn);
        Assert.Equal(Common.perks.achievements[20].description + " ", GameObject.Find("description").GetComponent<TextMesh>().text);
        Hold(new Vector2(900, 600), 1);
        Assert.False(Pad.offline);
        // A single touch brings the controller back online and zeroes inactivePeriod.
        Assert.Equal(0f, Pad.inactivePeriod);
        Assert.Empty(Debug.errors);
    }
}
