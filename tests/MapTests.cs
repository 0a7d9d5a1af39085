/*
 * Exercises the star map and the epilogue through scene loads that Stages records. Load registers
 * only the map scene, stores the starting portal index and lets 2.5 s pass. Node converts a node's
 * world position to screen coordinates through the _camera camera, and Tap presses that point and
 * then runs 0.5 s.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
    static Map Load(int portalIndex)
    {
        Map map = null;
        Stages.Fresh(new Dictionary<string, System.Action> { ["map"] = () => map = Stages.Map() });
        PlayerPrefs.SetInt("portalIndex", portalIndex);
        Host.LoadScene("map");
        Host.Run(2.5f);
        return map;
    }

    static Vector2 Node(int i) => GameObject.Find("_camera").camera.WorldToScreenPoint(GameObject.Find("node_" + i).transform.position);

    static void Tap(Vector2 point)
    {
        Scenes.Tap(point);
        Host.Run(0.5f);
    }

    [Fact]
    public void AReachedNodeArmsTheJumpAndTheSecondTapJumpsThroughItsPortal()
    {
        var map = Load(7);
        var line = map.GetComponent<LineRenderer>();
        // With portalIndex 7, the route line has ten points and node_3 sits at index 6.
        Assert.Equal(10, line.positions.Length);
        Assert.Equal(GameObject.Find("node_3").transform.position, line.positions[6]);
        Assert.Equal("DESTINATION", Stages.Title);
        Assert.Equal(Common.perks.achievements[24].name, Stages.Description);
        Assert.Contains(Host.objects, o => o.name == "radar_marker(Clone)");

        // Node 6 is unreachable. Node 2 sets the pending portalIndex to 3 and places the hyperjump
        // button over itself, so a second tap on the same spot asks for sector2.
        Tap(Node(6));
        Assert.Equal("UNREACHABLE", Stages.Title);
        Tap(Node(2));
        Assert.Equal(3, Common.@object.portalIndex);
        Assert.Equal("HYPERJUMP", Stages.Title);
        Assert.Equal("to " + Common.perks.achievements[22].name, Stages.Description);
        Host.Run(0.5f);
        Assert.Equal(Node(2), (Vector2)GameObject.Find("_camera_hud").camera.WorldToScreenPoint(GameObject.Find("btn_hyperjump").transform.position), new Vector2Comparer());
        Tap(Node(2));
        Host.Run(1.5f);
        Assert.Equal(new[] { "map", "sector2" }, Stages.Asked);
    }

    [Theory]
    [InlineData(7)]
    [InlineData(0)]
    public void TheStartNodeIsNoLevelToJumpTo(int portalIndex)
    {
        Load(portalIndex);
        Tap(Node(0));
        // The start node leaves portalIndex unchanged, whether it is 7 or 0, and a second tap
        // loads nothing.
        Assert.Equal(portalIndex, Common.@object.portalIndex);
        Assert.Equal("UNREACHABLE", Stages.Title);
        Tap(Node(0));
        Host.Run(1.5f);
        Assert.Equal(new[] { "map" }, Stages.Asked);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AfterTheLastLevelTheEpilogueLeadsToTheScores()
    {
        Stages.Fresh(new Dictionary<string, System.Action> { ["epilogue"] = () => Stages.Story(), ["score"] = () => Stages.Score() });
        PlayerPrefs.SetInt("portalIndex", 53);
        PlayerPrefs.SetInt("pl_bounty", 1234);
        Host.LoadScene("epilogue");
        Host.Run(12f);
        Assert.Equal(new[] { "epilogue", "score" }, Stages.Asked);
        Host.Run(2f);
        // The bounty saved before the epilogue becomes the first hall of fame entry.
        Assert.Equal(1234, PlayerPrefs.GetInt("score_p_0"));
        Assert.Equal("HALL OF FAME", Stages.Title);
        Assert.Empty(Debug.errors);
    }

    class Vector2Comparer : IEqualityComparer<Vector2>
    {
        /// <summary>
        /// Screen points less than one pixel apart count as equal. The constant hash sends every
        /// vector to one bucket, so Equals alone decides.
        /// </summary>
        public bool Equals(Vector2 a, Vector2 b) => (a - b).magnitude < 1;
        public int GetHashCode(Vector2 v) => 0;
    }
}
