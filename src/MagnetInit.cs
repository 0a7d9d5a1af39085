using UnityEngine;

using UnityScript.Lang;

//Класс для администрирования магнита
[System.Serializable]
public class MagnetInit : UnityEngine.MonoBehaviour
{
  private Transform myTransform; //Трансформ обьекта
  private UnitInit unitScript;//Скрипт "очка/юнита"
  private SphereCollider myCollider;//Коллайдер
  
  //Обновить
  public virtual void RebuildMagnet(float _size) 
  {
    // Radius is in the collider's local units, so the object's scale also applies.
    myCollider.radius = _size;
  } 

  public virtual void Awake()
  {
    myTransform = transform;//Трансформ магнита
    //Добавляем необходимые компоненты
    myCollider = gameObject.AddComponent("SphereCollider") as SphereCollider;
    myCollider.isTrigger=true;
    myCollider.center =new Vector3(0,0,0);
    // A kinematic body lets the trigger report overlaps without physics moving the magnet.
    gameObject.AddComponent("Rigidbody");
    gameObject.rigidbody.isKinematic =true;
    gameObject.rigidbody.useGravity =false;
  }
}
