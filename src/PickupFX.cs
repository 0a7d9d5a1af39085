/*
 * Plays a dust puff: Awake hides the renderer and lifts the object 0.2 along its up axis, and
 * Spawn, sent with a colour, applies tint and texture offset, shows the mesh, then starts colour
 * fade and ScaleAndKill coroutines on Common.tool.
 */
using UnityEngine;

using UnityScript.Lang;

//Псевдо-пылесос
[System.Serializable]
public class PickupFX : UnityEngine.MonoBehaviour
{
  private Transform myTransform;//Трансформ обьекта
  public Vector2 vFxOffset;//смещение текстуры

  public virtual void Awake()
  {
    //Начальный вид
    renderer.enabled=false;
    myTransform =transform;
    myTransform.position = myTransform.position + (myTransform.up*0.2f);
  }
  
  //Зажечь
  public virtual void Spawn(Color _c)
  {
    Common.tool.MeshCustom(myTransform,_c,new Vector2(vFxOffset.x/8,-vFxOffset.y/8));
    renderer.enabled=true;
    Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(myTransform,_c,1f,0f,0.7f));
    Common.tool.StartCoroutine_Auto(Common.tool.ScaleAndKill(myTransform,0.3f,2f,0.7f,180));
  }
}
