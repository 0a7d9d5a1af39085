/*
 * Draws lightning bolts, lasers and moving trails as camera-facing ribbon meshes from a fixed pool
 * of bolt records, each tied to a pooled GameObject with a MeshFilter and MeshRenderer. PoolInit
 * fills the bolts array first. InitBolt or InitTrail then claims the first inactive record and
 * applies a style's settings, and InitNodes sets node points, radii and colors before starting
 * BuildBolt. BuildBolt makes the mesh, may play a sound, and fades and frees bolts that have a
 * lifetime. Update keeps trails following their parent and makes self-rebuilding bolts drift
 * toward fresh random paths. Fields such as count, n, f and the mesh arrays are scratch state
 * shared by these methods.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Tesla : MonoBehaviour {

[System.NonSerialized]
public cBolt[] bolts;

/// <summary>
/// Number of records and GameObjects PoolInit creates. When every record is active, InitBolt finds
/// no free one and does nothing.
/// </summary>
public int boltMaxCount = 24;

public Material materialSynapse;
public Material materialBolt;
public Material materialTrail;
public Material materialTentacle;

/// <summary>
/// The fields from idx down are per-call scratch space. Each build method overwrites them before
/// use, so they hold nothing between calls.
/// </summary>
int idx;
float f;
Quaternion q;
Vector3 vCross;
Vector4[] data;
float textureOffset;
/// <summary>
/// The two ribbon edge offsets along local x. They are rotated by q and scaled by a node's radius
/// to place that node's pair of vertices.
/// </summary>
Vector3[] crossPoints = new Vector3[] {new Vector3(1, 0, 0), new Vector3(-1, 0, 0) };
int count;
/// <summary>
/// Upper limit on the node count computed from a bolt's length, for both GetBoltsPositions and
/// RebuildNode.
/// </summary>
int count_max = 32;
Vector3[] meshVertices;
Vector2[] uvs;
Color[] colors;
int[] tris;
/// <summary>
/// Vertex indices of the previous node's pair and the current node's pair, which BuildBolt stitches
/// into two triangles.
/// </summary>
int[] lastVertices = new int[2];
int[] theseVertices = new int[2];
GameObject cam;
int n;

public float ToFloat (int n) {
    return (float)n;
}

/// <summary>
/// The node count is 1 + length/step, clamped to 2..count_max. For example, a length of 10 with
/// step 0.5 gives 21 nodes, and a length of 20 gives 41, clamped to 32. Nodes are spaced evenly on
/// the from-to line, and every node except the two ends is pushed sideways by a random offset.
/// </summary>
public void GetBoltsPositions(cBolt _bolt)
{
    count = (int)Mathf.Clamp(1 + Vector3.Distance(_bolt.from, _bolt.to)/_bolt.step, 2,count_max);

    _bolt.nodes = new cBoltNode[count];
    // Integer division, so an odd count floors the center. A count of 21 gives 10.
    float segment_center = count/2;
    Vector3 vSegmentOffset = (_bolt.to - _bolt.from)/(count-1);
    Vector3 vSegmentSpread = Vector3.zero;
    Vector3 vSegmentSpread_prev = Vector3.zero;
    Quaternion qRot =  Quaternion.FromToRotation(Vector3.forward,vSegmentOffset);

    for(int i=0;i<count;i++)
	{
        if(i==0 || i==(count-1))
            vSegmentSpread = Vector3.zero;
        else
		{
            // Triangular weight that is 0 toward the ends and 1 at the center. With center 10, i=5
            // gives 0.5 and i=10 gives 1.
            f = (segment_center - Mathf.Abs(segment_center-i))/segment_center;
            // Jitter inside a circle whose radius is 0.1 × min(length, count × curvature). A
            // curvature of 0 therefore gives a straight line.
            Vector2 vRandomPos = Random.insideUnitCircle*0.1f*Mathf.Min((_bolt.to - _bolt.from).magnitude,count*_bolt.curvature);
            // Keeps the previous offset's direction but resets its length to f × count ×
            // curvature, so each node bends the same way as the one before it. For the first
            // interior node the previous offset is zero, so only the jitter applies.
            vSegmentSpread_prev = vSegmentSpread_prev.normalized*f*count*_bolt.curvature;
            vRandomPos += (Vector2)vSegmentSpread_prev;
            vSegmentSpread_prev = vRandomPos;
            // qRot turns forward onto the bolt's direction, so the 2D offset in the xy plane lands
            // perpendicular to the bolt.
            vSegmentSpread = qRot*vRandomPos;
        }
        _bolt.nodes[i] = new cBoltNode(_bolt.from+vSegmentOffset*i+vSegmentSpread);
    }
}

/// <summary>
/// Turns the record into a trail with trailSegments nodes, all stacked at the parent's position.
/// The trail flag makes InitNodes skip GetBoltsPositions, and a pitch of 0 means no sound is
/// played.
/// </summary>
public void FillTrail(cBolt _bolt) {
    _bolt.textureScale = 1f;
    _bolt.pitch = 0;
    _bolt.trail = true;
    _bolt.nodes = new cBoltNode[_bolt.trailSegments];
    _bolt.from = _bolt.p.position;
    for (int i = 0; i < _bolt.nodes.Length; i++) _bolt.nodes[i] = new cBoltNode(_bolt.p.position);
}


/// <summary>
/// Seconds until a self-rebuilding bolt next rebuilds, ranging from 3 to 33.
/// </summary>
public float GetRandomTime(){
    return 3 + Random.value*30f;
}

/// <summary>
/// Trails take their positions from _parent, so from and to are passed as zero.
/// </summary>
public void InitTrail(BoltStyle _style, Transform _parent) {
    InitBolt(_style, Vector3.zero, Vector3.zero, 1f, _parent);
}



public void InitTrail(BoltStyle _style, Transform _parent, float _scale) {
    InitBolt(_style, Vector3.zero, Vector3.zero, _scale, _parent);
}



/// <summary>
/// Uses the Spark style at scale 1, with no parent.
/// </summary>
public void InitBolt(Vector3 _from, Vector3 _to) {
    InitBolt(BoltStyle.Spark, _from, _to, 1f, null);
}



public void InitBolt(BoltStyle _style, Vector3 _from, Vector3 _to, float _scale) {
    InitBolt(_style, _from, _to, _scale, null);
}



public void InitBolt(BoltStyle _style, Vector3 _from, Vector3 _to) {
    InitBolt(_style, _from, _to, 1f, null);
}



/// <summary>
/// Claims only the first record whose bActive is false, then breaks. In each style branch, _scale
/// affects only the thickness, and only where it is multiplied in. The branches that call FillTrail
/// need _parent to be non-null, because FillTrail reads its position.
/// </summary>
public void InitBolt(BoltStyle _style, Vector3 _from, Vector3 _to, float _scale, Transform _parent) {
    foreach (var bolt in bolts) if (!bolt.bActive) {
        bolt.selfRebuild = false;
        bolt.selfRebuildTime = 0;
        bolt.bActive = true;
        bolt.builded = false;
        bolt.from = _from;
        bolt.to = _to;
        // dotFactor 0 is the default culling threshold. BuildBolt and BuildTrail skip the bolt
        // when the dot product of its normalized position and the sound listener's normalized
        // position is below this value.
        bolt.dotFactor = 0;
        // The only style that sets selfRebuild, so Update counts down its timer and starts
        // RebuildNode. Its lifetime of 0 makes BuildBolt keep it without fading.
        if (_style == BoltStyle.Synapse) {
            bolt.selfRebuild = true;
            bolt.selfRebuildTime = GetRandomTime();
            // An endsColorIndex of 0 keeps the end nodes' own colors. A positive value makes both
            // ends transparent black, and a negative value makes them transparent white.
            bolt.endsColorIndex = 0;
            bolt.colorStart = Color.black;
            bolt.colorEnd = new Color(0.024f, 0.129f, 0.239f);
            bolt.material = materialSynapse;
            bolt.textureScale = 0.1f;
            bolt.step = 3;
            bolt.style = WidthType.Synapse;
            bolt.curvature = 0.3f;
            bolt.thickness = 5;
            bolt.lifetime = 0;
            bolt.pitch = 0;
            bolt.trail = false;
            bolt.p = null;
        }
        else if(_style == BoltStyle.Lightning){
            bolt.endsColorIndex = 1;
            bolt.colorStart = new Color (0.808f, 0.939f, 1);
            bolt.colorEnd = new Color (0, 0.353f, 0.847f);
            bolt.material = materialBolt;
            bolt.textureScale = 0.07f;
            bolt.step = 0.5f;
            bolt.style = WidthType.Constant;
            bolt.curvature = 0.04f;
            bolt.thickness = 0.6f;
            bolt.lifetime = 0.4f;
            bolt.pitch = 1.2f; //for sounds
            bolt.trail = false;
            bolt.p = null;
        }else if(_style== BoltStyle.Spark){
            bolt.endsColorIndex = 1;
            bolt.colorStart = new Color (0.784f, 0.847f, 0.988f);
            bolt.colorEnd = new Color (0, 0.119f, 0.388f);
            bolt.material = materialBolt;
            bolt.textureScale = 0.06f;
            bolt.step = 0.5f;
            bolt.style = WidthType.Lance;
            bolt.curvature = 0.03f;
            bolt.thickness = 1;
            bolt.lifetime = 0.4f;
            bolt.pitch = 1.4f;
            bolt.trail = false;
            bolt.p = null;
        }else if(_style == BoltStyle.RedLaser){
            bolt.endsColorIndex = 0;
            bolt.colorStart = new Color (1, 0.145f, 0);
            bolt.colorEnd = new Color (1, 0.145f, 0);
            bolt.material = materialTrail;
            bolt.textureScale = 0.06f;
            bolt.step = 1;
            bolt.style = WidthType.Lance;
            bolt.curvature = 0;
            bolt.thickness = 0.4f*_scale;
            bolt.lifetime = 0.4f;
            bolt.pitch = 0; //for sounds
            bolt.trail = false;
            bolt.p = null;
        }else if(_style == BoltStyle.WhiteLaser){
            bolt.endsColorIndex = 1;
            bolt.colorStart = new Color (0, 0, 0);
            bolt.colorEnd = new Color (0.7f, 0.7f, 0.7f);
            bolt.material = materialTrail;
            bolt.textureScale = 0.12f;
            bolt.step = 0.33f;
            bolt.style = WidthType.Lance;
            bolt.curvature = 0;
            bolt.thickness = 0.3f*_scale;
            bolt.lifetime = 0.33f;
            bolt.pitch = 0; //for sounds
            bolt.trail = false;
            bolt.p = null;
        }else if (_style == BoltStyle.BluePlasma){
            bolt.endsColorIndex = 1;
            // With prediction on, node 0 is kept for a point extrapolated ahead of the parent, and
            // the real head is node 1 (see UpdateTrail).
            bolt.prediction = true;
            bolt.colorStart = new Color (0, 0.132f, 0.561f);
            bolt.colorEnd = Color.black;
            bolt.material = materialTrail;
            bolt.step = 0.3f;
            bolt.style = WidthType.Lance;
            bolt.curvature = 0;
            bolt.thickness = 0.1f*_scale;
            bolt.lifetime = 0.4f;
            bolt.pitch = 0; //for sounds
            bolt.trailSegments = 4;
            bolt.p = _parent;
            FillTrail(bolt);
        }else if (_style == BoltStyle.RedPlasma){
            bolt.endsColorIndex = 1;
            bolt.prediction = true;
            bolt.colorStart = new Color (522/1000f,0,35/1000f);
            bolt.colorEnd = Color.black;
            bolt.material = materialTrail;
            bolt.step = 0.3f;
            bolt.style = WidthType.Lance;
            bolt.curvature = 0;
            bolt.thickness = 0.1f*_scale;
            bolt.lifetime = 0.4f;
            bolt.pitch = 0; //for sounds
            bolt.trailSegments = 6;
            bolt.p = _parent;
            FillTrail(bolt);
        }else if (_style == BoltStyle.Trail){
            bolt.endsColorIndex = 1;
            bolt.prediction = true;
            bolt.colorStart = new Color (0.1f,0.1f,0.1f);
            bolt.colorEnd = Color.black;
            bolt.material = materialTrail;
            bolt.step = 0.2f;
            bolt.style = WidthType.Constant;
            bolt.curvature = 0;
            bolt.thickness = 0.1f*_scale;
            bolt.lifetime = 0.4f;
            bolt.pitch = 0; //for sounds
            bolt.trailSegments = 6;
            bolt.p = _parent;
            FillTrail(bolt);
        }else if (_style == BoltStyle.LongTail){
            bolt.endsColorIndex = 1;
            bolt.prediction = true;
            bolt.colorStart = new Color (455/1000f,0,431/1000f);
            bolt.colorEnd = Color.black;
            bolt.material = materialTrail;
            bolt.step = 0.2f;
            bolt.style = WidthType.Constant;
            bolt.curvature = 0;
            bolt.thickness = 0.22f*_scale;
            bolt.lifetime = 0.4f;
            bolt.pitch = 0; //for sounds
            bolt.trailSegments = 12;
            bolt.p = _parent;
            FillTrail(bolt);
        }else if (_style == BoltStyle.BlueTail){
            bolt.endsColorIndex = 1;
            bolt.prediction = true;
            bolt.colorStart = new Color (0, 0.164f,0.471f);
            bolt.colorEnd = Color.black;
            bolt.material = materialTrail;
            bolt.step = 0.2f;
            bolt.style = WidthType.Constant;
            bolt.curvature = 0;
            bolt.thickness = 0.14f*_scale;
            bolt.lifetime = 0.4f;
            bolt.pitch = 0; //for sounds
            bolt.trailSegments = 12;
            bolt.p = _parent;
            FillTrail(bolt);
        }else if (_style == BoltStyle.Trail2){
            bolt.endsColorIndex = 1;
            bolt.prediction = true;
            bolt.colorStart = new Color (0.14f, 0.08f, 0.08f);
            bolt.colorEnd = Color.black;
            bolt.material = materialTrail;
            bolt.step = 0.3f;
            bolt.style = WidthType.Constant;
            bolt.curvature = 0;
            bolt.thickness = 0.1f*_scale;
            bolt.lifetime = 0.4f;
            bolt.pitch = 0; //for sounds
            bolt.trailSegments = 10;
            bolt.p = _parent;
            FillTrail(bolt);
        }else if (_style == BoltStyle.Tentacle){
            // A negative index gives the two end vertices transparent white, which blends with
            // this style's white colors.
            bolt.endsColorIndex = -1;
            bolt.prediction = true;
            bolt.colorStart = Color.white;
            bolt.colorEnd = Color.white;
            bolt.material = materialTentacle;
            bolt.step = 0.22f;
            bolt.style = WidthType.Lance;
            bolt.curvature = 0;
            bolt.thickness = 0.1f*_scale;
            bolt.lifetime = 0.4f;
            bolt.pitch = 0; //for sounds
            bolt.trailSegments = 16;
            bolt.p = _parent;
            FillTrail(bolt);
        }
        else if(_style == BoltStyle.RedLightning){
            bolt.endsColorIndex = 1;
            bolt.colorStart = new Color (1f, 0.541f,0.235f);
            bolt.colorEnd = new Color (0.992f, 0,0);
            bolt.material = materialBolt;
            bolt.textureScale = 0.07f;
            bolt.step = 0.5f;
            bolt.style = WidthType.Constant;
            bolt.curvature = 0.04f;
            bolt.thickness = 0.6f;
            bolt.lifetime = 0.75f;
            bolt.pitch = 1.2f; //for sounds
            bolt.trail = false;
            bolt.p = null;
        }
        else if (_style == BoltStyle.BigLightning){
            bolt.endsColorIndex = 1;
            bolt.colorStart = new Color (1f, 0.213f,0.213f);
            bolt.colorEnd = new Color (1f, 0.758f,0.339f);
            bolt.material = materialBolt;
            bolt.textureScale = 0.03f;
            bolt.step = 1f;
            bolt.style = WidthType.Constant;
            bolt.curvature = 0.1f;
            bolt.thickness = 2.5f;
            bolt.lifetime = 1f;
            bolt.pitch = 0.8f; //for sounds
            bolt.trail = false;
            bolt.p = null;
            // A threshold below 0 keeps the bolt visible over a wider angle before the culling
            // check hides it.
            bolt.dotFactor = -0.5f;
        }else if (_style == BoltStyle.BabeTail){
            bolt.endsColorIndex = 1;
            bolt.prediction = true;
            bolt.colorStart = new Color (0.29f, 0f,0.267f);
            bolt.colorEnd = Color.black;
            bolt.material = materialTrail;
            bolt.step = 0.2f;
            bolt.style = WidthType.Constant;
            bolt.curvature = 0.2f;
            bolt.thickness = 0.1f*_scale;
            bolt.lifetime = 0.3f;
            bolt.pitch = 0; //for sounds
            bolt.trailSegments = 16;
            bolt.p = _parent;
            FillTrail(bolt);
        }else if (_style == BoltStyle.BabeShot){
            bolt.endsColorIndex = 1;
            bolt.colorStart = new Color (0.981f, 0.714f,1f);
            bolt.colorEnd = new Color (1f, 0.271f,0.957f);
            bolt.material = materialTrail;
            bolt.textureScale = 0.01f;
            bolt.step = 3f;
            bolt.style = WidthType.Beam;
            bolt.curvature = 0;
            bolt.thickness = 2.5f;
            bolt.lifetime = 1.4f;
            bolt.pitch = 0;
            bolt.trail = false;
            bolt.p = null;
            bolt.dotFactor = -0.3f;
        }else if (_style == BoltStyle.Hornet){
            bolt.endsColorIndex = 1;
            bolt.prediction = true;
            bolt.colorStart = new Color (0.22f, 0.150f,0);
            bolt.colorEnd = new Color (0, 0, 0);
            bolt.material = materialTrail;
            bolt.step = 0.3f;
            bolt.style = WidthType.Constant;
            bolt.curvature = 0;
            bolt.thickness = 0.1f*_scale;
            bolt.lifetime = 0.33f;
            bolt.pitch = 0.5f; //for sounds
            bolt.trailSegments = 11;
            bolt.p = _parent;
            FillTrail(bolt);
        }else{
            break;
        }
        InitNodes(bolt);
        break;
    }
}



/// <summary>
/// Each node's radius follows the width type. With Lance and 5 nodes, the factors are 1, 0.75, 0.5,
/// 0.33 and 0.33, because the floor is 0.33. Beam mirrors Lance. Synapse is full width at the ends
/// and about 0.13 × thickness at the center, since 1 − 0.66^0.33 ≈ 0.13. Muscle is 0.66 × sin,
/// which is zero at the ends.
/// </summary>
public void InitNodes(cBolt _bolt) {
    if(!_bolt.trail) GetBoltsPositions(_bolt);
    count = _bolt.nodes.Length;
    // A ribbon needs at least two nodes. For a trail the count is trailSegments, so a smaller
    // count stops here before any mesh is built.
    if(count<2) return;
    for(int i=0;i<count;i++)
	{
        f = ToFloat(i);
        if(_bolt.style == WidthType.Constant) _bolt.nodes[i].radius = _bolt.thickness;
        else if (_bolt.style == WidthType.Muscle)  _bolt.nodes[i].radius = _bolt.thickness*Mathf.Pow(0.66f*Mathf.Clamp01(Mathf.Sin(Mathf.PI*f/(count-1))),1);
        else if (_bolt.style == WidthType.Synapse) _bolt.nodes[i].radius = _bolt.thickness*(1-Mathf.Pow(0.66f*Mathf.Clamp01(Mathf.Sin(Mathf.PI*f/(count-1))),0.33f));
        else if (_bolt.style == WidthType.Lance)   _bolt.nodes[i].radius = _bolt.thickness*Mathf.Max(1-f/(count-1),0.33f);
        else if (_bolt.style == WidthType.Beam)    _bolt.nodes[i].radius = _bolt.thickness*Mathf.Max(f/(count-1),0.33f);
        // The color is lerped by i/count, not i/(count-1), so the last node stops short of
        // colorEnd. With 4 nodes the factors are 0, 0.25, 0.5 and 0.75.
        _bolt.nodes[i].color = Color.Lerp(_bolt.colorStart, _bolt.colorEnd, ToFloat(i)/count);
    }
    StartCoroutine(BuildBolt(_bolt));
}



public IEnumerator RebuildNode(cBolt _bolt) {
    // The next countdown is set at the start, but Update counts it down only after selfRebuild is
    // set back to true at the end.
    _bolt.selfRebuildTime = GetRandomTime();
    // Count is whole, as GetBoltsPositions counts it, so there is one goal for each of the bolt's
    // nodes and the last goal lands on to.
    int count = (int)Mathf.Clamp(1 + Vector3.Distance(_bolt.from, _bolt.to)/_bolt.step, 2, count_max);
    if(count<2) yield break;
    // Goal positions come from the same random path method as GetBoltsPositions, but are kept
    // apart so the existing nodes can ease toward them.
    Vector3[] vGoalNodesPos = new Vector3[count];
    float segment_center = count/2;
    Vector3 vSegmentOffset = (_bolt.to - _bolt.from)/(count-1);
    Vector3 vSegmentSpread = Vector3.zero;
    Vector3 vSegmentSpread_prev = Vector3.zero;
    Quaternion qRot =  Quaternion.FromToRotation(Vector3.forward,vSegmentOffset);

    int i = 0;
    while(i<count) {
        if(i==0 || i==(count-1))
            vSegmentSpread = Vector3.zero;
        else
        {
            f = (segment_center - Mathf.Abs(segment_center-i))/segment_center;
            Vector2 vRandomPos = Random.insideUnitCircle*0.1f*Mathf.Min((_bolt.to - _bolt.from).magnitude,count*_bolt.curvature);
            vSegmentSpread_prev = vSegmentSpread_prev.normalized*f*count*_bolt.curvature;
            vRandomPos += (Vector2)vSegmentSpread_prev;
            vSegmentSpread_prev = vRandomPos;
            vSegmentSpread = qRot*vRandomPos;
        }
        vGoalNodesPos[i] = _bolt.from+vSegmentOffset*i+vSegmentSpread;
        i++;
    }
    // For 2 seconds of game-scaled time, each node moves toward its goal every frame at a rate of
    // (count−i) × 0.3 × deltaTime. Nodes near from therefore settle faster than nodes near to. The
    // mesh is rebuilt each frame.
    float timer = 2;
    while(timer > 0)
    {
        i = 0;
        for(;i<count;i++) _bolt.nodes[i].point = Vector3.Lerp(_bolt.nodes[i].point, vGoalNodesPos[i], (count-i)*0.3f*Time.deltaTime);
        // If the bolt was freed meanwhile, the easing stops and selfRebuild stays false.
        if(_bolt.bActive) StartCoroutine(BuildBolt(_bolt));
        else yield break;
        // The timer uses game-scaled time, so it does not advance while gameTimeScale is 0.
        timer -= Common.tool.gameTimeScale*Time.deltaTime;
        yield return null;
    }
    _bolt.selfRebuild = true;
}

/// <summary>
/// Updates only the vertices of the mesh BuildBolt made earlier, so its triangles, UVs and colors
/// are reused. The node count must therefore stay the same as at that build. When the culling check
/// fails, the old mesh stays as it is.
/// </summary>
public void BuildTrail(cBolt _bolt) {
    _bolt.t.position = _bolt.p.position;
    if (Vector3.Dot (_bolt.t.position.normalized, Common.sound.myTransform.position.normalized) < _bolt.dotFactor)	return;

    count = _bolt.nodes.Length;
    meshVertices = new Vector3[count*2];
    colors = new Color[count*2];
    n = 0;
    while(n<count){

        // The cross product of the local tangent and the view vector is perpendicular to both, so
        // the ribbon's width faces the camera. The last node gets no new vCross and reuses the one
        // from the node before it.
        if(n<(count-1))
            if(n>0) vCross = Vector3.Cross(_bolt.nodes[n+1].point - _bolt.nodes[n-1].point, _bolt.nodes[n].point - Common.@object._camera.position);
            else 	vCross = Vector3.Cross(_bolt.nodes[n+1].point - _bolt.nodes[n].point, _bolt.nodes[n].point - Common.@object._camera.position);
        q = Quaternion.FromToRotation(Vector3.right, vCross);
        for(int i = 0; i < 2; i++) {
            idx = n*2 + i;
            meshVertices[idx] = _bolt.nodes[n].point + q * crossPoints[i] * _bolt.nodes[n].radius;
        }
        n++;
    }
    // The transform sits at the parent's position, so vertices are stored relative to it.
    for (int i = 0; i < meshVertices.Length; i++) meshVertices[i] -= _bolt.p.position;
    _bolt.mf.mesh.vertices = meshVertices;
    _bolt.mf.mesh.RecalculateBounds();

}

/// <summary>
/// Builds a fresh mesh from the nodes, two vertices per node and one quad per pair of neighboring
/// nodes. Bolts with a lifetime then fade and free themselves. Trails and bolts with a lifetime of
/// 0 stay until other code ends them.
/// </summary>
public IEnumerator BuildBolt(cBolt _bolt) {
    // Culling is applied only to non-trail bolts with a lifetime. A culled bolt is freed at once.
    if(!_bolt.trail && _bolt.lifetime != 0)
        if(Vector3.Dot (_bolt.from.normalized, Common.sound.myTransform.position.normalized) < _bolt.dotFactor) {
            _bolt.t.renderer.enabled = false;
            _bolt.bActive = false;
            yield break;
        }
    if(_bolt.nodes == null || _bolt.nodes.Length < 2) {
        _bolt.t.renderer.enabled = false;
        _bolt.bActive = false;
        yield break;
    }
    count = _bolt.nodes.Length;
    _bolt.t.position = _bolt.from;
    _bolt.t.renderer.material = _bolt.material;
    // A random texture offset for each build makes repeated builds of the same bolt look
    // different.
    textureOffset = Random.value;
    meshVertices = new Vector3[count*2];
    uvs = new Vector2[count*2];
    colors = new Color[count*2];
    tris = new int[(count-1)*6];
    n = 0;
    while(n<count){
        if(n<(count-1))
            if(n>0) vCross = Vector3.Cross(_bolt.nodes[n+1].point - _bolt.nodes[n-1].point, _bolt.nodes[n].point - Common.@object._camera.position);
            else 	vCross = Vector3.Cross(_bolt.nodes[n+1].point - _bolt.nodes[n].point, _bolt.nodes[n].point - Common.@object._camera.position);
        q = Quaternion.FromToRotation(Vector3.right, vCross);
        for(int i = 0; i < 2; i++) {
            idx = n*2 + i;
            meshVertices[idx] = _bolt.nodes[n].point + q * crossPoints[i] * _bolt.nodes[n].radius;
            // On a trail, u runs from 0 to 1 along the ribbon. On a bolt, u = offset +
            // textureScale × n, because count cancels out. For example, scale 0.07 at n = 10 gives
            // offset + 0.7.
            if(_bolt.trail) uvs[idx] = new Vector2(ToFloat(n)/(count-1), i);
            else uvs[idx] = new Vector2(textureOffset + count*_bolt.textureScale*ToFloat(n)/count, i);
            colors[idx] = _bolt.nodes[n].color;
            // Only the first and last node pairs get the transparent end color.
            if(_bolt.endsColorIndex != 0)
                if(n == 0 || n == (count-1))
                    colors[idx] = _bolt.endsColorIndex > 0 ? new Color(0, 0, 0, 0) : new Color(1, 1, 1, 0);
            lastVertices[i] = theseVertices[i];
            theseVertices[i] = n*2 + i;
        }
        // Each quad is built from triangles (last0, last1, these0) and (these0, last1, these1).
        // For n=1 this gives 0, 1, 2, 2, 1, 3. Node 0 has no previous pair, so it is skipped.
        if(n>0) {
            int tri = (n-1)*6;
            tris[tri] = lastVertices[0];
            tris[tri+1] = lastVertices[1];
            tris[tri+2] = theseVertices[0];
            tris[tri+3] = tris[tri+2];
            tris[tri+4] = tris[tri+1];
            tris[tri+5] = theseVertices[1];
        }
        n++;
    }
    // The transform is placed at from, so vertices are stored relative to it.
    for (int i = 0; i < meshVertices.Length; i++) meshVertices[i] -= _bolt.from;
    Mesh mesh = new Mesh();
    mesh.vertices = meshVertices;
    mesh.triangles = tris;
    mesh.RecalculateNormals();
    mesh.uv = uvs;
    mesh.colors = colors;
    // BuildTrail and MeshColorFade later read the mesh through this MeshFilter.
    _bolt.mf = _bolt.t.GetComponent<MeshFilter>();
    // The mesh of the bolt's last build is freed, as this one takes its place.
    if(_bolt.mf.sharedMesh) Destroy(_bolt.mf.sharedMesh);
    _bolt.mf.mesh = mesh;
    _bolt.t.renderer.enabled = true;
    _bolt.builded = true;
    // Random.Range with int arguments excludes the maximum, so the sound id is 51 to 54. The pitch
    // is raised by up to 0.2 at random.
    if(_bolt.pitch!=0)
        Common.sound.OnSound(Random.Range (51,55),_bolt.pitch + 0.2f * Random.value,_bolt.t.position);
    if(_bolt.trail || _bolt.lifetime == 0) yield break;
    // Brightness is faded from 1 to 0.5 over the lifetime. The record is then freed for InitBolt
    // to claim again.
    yield return StartCoroutine(MeshColorFade(_bolt.t, Color.white, 1, 0.5f, _bolt.lifetime));
    _bolt.builded = false;
    _bolt.bActive = false;
    if(_bolt.t) _bolt.t.renderer.enabled = false;
}



/// <summary>
/// Creates boltMaxCount hidden, shadowless ribbon objects under one parent and stores a record for
/// each in bolts. This must run before any InitBolt call.
/// </summary>
public void PoolInit() {

    Transform parent_instance = new GameObject("bolts_pool").transform;
    GameObject instance = null;
    for (int i = 0; i < boltMaxCount; i++) {
        instance = new GameObject("bolt_" + i);
        instance.AddComponent(typeof(MeshFilter));
        instance.AddComponent(typeof(MeshRenderer));
        instance.renderer.enabled = false;
        instance.renderer.castShadows = false;
        instance.renderer.receiveShadows = false;
        bolts[i] = new cBolt();
        bolts[i].t = instance.transform;
        bolts[i].t.parent = parent_instance;
        bolts[i].bActive = false;
    }

}



/// <summary>
/// Runs once per frame from Update for each built trail.
/// </summary>
public IEnumerator UpdateTrail(cBolt _bolt) {
    // The parent is gone, so the trail is switched off (which stops Update from calling this
    // again), faded from 1 to 0 over its lifetime, and freed.
    if(!_bolt.p){
        _bolt.trail = false;
        yield return StartCoroutine(MeshColorFade(_bolt.t, Color.white, 1, 0, _bolt.lifetime));
        _bolt.builded = false;
        _bolt.bActive = false;
        if(_bolt.t) _bolt.t.renderer.enabled = false;
        yield break;
    }
    // Clearing p makes the next call take the fade path above.
    if(_bolt.p.CompareTag("Corpse")) {
        _bolt.p = null;
        yield break;
    }
    if(_bolt.prediction) n = 1;
    else n = 0;
    // The trail shifts only once the parent has moved more than step from the recorded head, which
    // keeps nodes about step apart.
    if(Vector3.Distance(_bolt.nodes[n].point, _bolt.p.position)<=_bolt.step) yield break;
    for(int i = _bolt.trailSegments-1; i>n;i--) _bolt.nodes[i].point = _bolt.nodes[i-1].point;
    _bolt.nodes[n].point = _bolt.p.position;
    // Linear extrapolation: node 0 = node1 + (node1 − node2). With node1 at (2,0,0) and node2 at
    // (1,0,0), node 0 becomes (3,0,0).
    if(_bolt.prediction) _bolt.nodes[0].point = _bolt.nodes[1].point+_bolt.nodes[1].point - _bolt.nodes[2].point;
    BuildTrail(_bolt);

}



/// <summary>
/// Marks every record free for reuse. Renderers and running coroutines are left as they are.
/// </summary>
public void DisableAllBolts() {
    foreach (var bolt in bolts) bolt.bActive = false;
}



/// <summary>
/// t rises from 0 to 1 over _time seconds of game-scaled time. Each frame,
/// Common.tool.MeshColorForceMultiply gets the mesh, its current colors and _c scaled by a factor
/// lerped from _start to _end.
/// </summary>
public IEnumerator MeshColorFade(Transform _t, Color _c, float _start, float _end, float _time) {
    float t = 0;
    Mesh mesh = _t.GetComponent<MeshFilter>().mesh;
    while(t<1){
        t += Common.tool.gameTimeScale*Time.deltaTime*(1/_time);
        if(_t) Common.tool.MeshColorForceMultiply(mesh, mesh.colors, _c*Mathf.Lerp(_start, _end, t));
        yield return null;
    }
}



/// <summary>
/// Starts the trail work for active trails that have been built. It also counts down the timers of
/// self-rebuilding bolts and starts RebuildNode once a timer drops below zero.
/// </summary>
public void Update() {
    foreach (var bolt in bolts) if(bolt.bActive) {
        if(bolt.trail && bolt.builded) StartCoroutine(UpdateTrail(bolt));
        if(bolt.selfRebuild) {
            bolt.selfRebuildTime-=Common.tool.gameTimeScale*Time.deltaTime;
            if(bolt.selfRebuildTime<0){
                // The flag is cleared first so that only one RebuildNode runs for a bolt at a
                // time. RebuildNode sets it back when it finishes.
                bolt.selfRebuild = false;
                StartCoroutine(RebuildNode(bolt));
            }
        }
    }
}



public void Main() {
}

}
