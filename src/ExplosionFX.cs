/*
 * Shows a one-shot billboard flash: Start sets the texture offset, turns the mesh to face the
 * camera, scrolls the texture if a scroll vector is set, then waits for the colour flash to finish
 * before destroying the object. vOffset is divided by 8 with y negated, so (2,1) becomes
 * (0.25,-0.125).
 */
using System.Collections;

using UnityEngine;

using UnityScript.Lang;

//Псевдо-взрыв
[System.Serializable]
public class ExplosionFX : UnityEngine.MonoBehaviour
{
  [System.NonSerialized]public Transform myOwner;//Владелец
  
  private Transform myTransform; //Трансформ обьекта

  public Color cColor;//Цвет меша
  public Vector2 vOffset;//смещение текстуры
  public Vector2 vScrollOffset;//Перемещение текстуры

  //Прикрепить к владельцу
  public virtual void AttachToOwner(Transform _owner)
  {
    myOwner = _owner;
  }

  public virtual void Awake()
  {
    myTransform = transform;
  }

  //При активации
  public virtual IEnumerator Start()
  {
    Common.tool.MeshCustom(myTransform,new Vector2(vOffset.x/8,-vOffset.y/8));
    myTransform.LookAt(Common.@object._camera.transform);
    if(vScrollOffset.magnitude!=0)Common.tool.StartCoroutine_Auto(Common.tool.MeshOffset(myTransform,vScrollOffset,1));
    yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshFlash(myTransform,cColor,0.2f,0.4f,0.5f));
    Destroy(myTransform.gameObject);
  }
}
