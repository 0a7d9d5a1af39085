/*
 * Serializable data for lightning bolts. cBolt holds one bolt's shape, look, timing and state
 * flags, and its nodes array holds cBoltNode points, each with a radius and a colour. Neither
 * class does more than hold these fields, apart from cBoltNode's two constructors.
 */
using UnityEngine;

[System.Serializable]
public class cBolt {

  public MeshFilter mf;
  public int trailSegments;
  public cBoltNode[] nodes;
  public Transform t;
  public Transform p;
  public Vector3 from;
  public Vector3 to;
  public float curvature;
  public float thickness;
  public int endsColorIndex;

  public WidthType style;


  public Color colorStart;
  public Color colorEnd;
  public Material material;
  public float step;
  public float textureScale;
  public float lifetime;
  public float dotFactor;
  public float rebuildCoeff;
  public bool prediction;
  public bool bActive;
  public bool builded;
  public float pitch;
  public bool collider;
  
  public bool trail;

  public bool selfRebuild;
  public float selfRebuildTime;
  public float selfRebuildCounter;

}

[System.Serializable]
public class cBoltNode {

  public Vector3 point=Vector3.zero;
  public float radius=1.0f;
  public Color color=Color.white;

  /// <summary>
  /// Keeps the field defaults of radius 1 and white, so only the position is set.
  /// </summary>
  public cBoltNode(Vector3 _pt) {

    point=_pt;

  }
  public cBoltNode(Vector3 _pt, float _r, Color _c) {

    point=_pt;
    radius=_r;
    color=_c;

  }


}
