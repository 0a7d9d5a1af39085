using UnityEngine;
using System.Collections;
using UnityScript.Lang;

//Класс для аптечек
[System.Serializable]
public class CollectableInit : UnityEngine.MonoBehaviour
{
  public Color cColor;//Цвет
  public Color cSpawnColor;//Цвет сутки
  public Color cPickupColor;//Цвет пыли
  public int value = 1;//значение +50/+15

  private bool bountyValue;//Бонти
  private kb targetScript;//скрипт цели

  private Transform myTransform;//Трансформ владельца

  public GameObject prefabFx;//Префаб для эффекта
  public bool beaconFx;//Маяк эффект
  public Color cFxColor;//Цвет эффекта
  public Vector2 vFxOffset;//Смещение
  private GameObject Fx;//Эффект
  public bool canCargo;//Кардо
  public bool canBlend;//Фейдится

  private bool spawned;//Заспавнен
  private Transform owner;//Владелец

  //При спавне
  public virtual void OnSpawned(Transform _owner)
  {
    spawned=true;
    owner =_owner;
  }
  

  //Зафейдится и умереть
  public virtual IEnumerator FadeOutAndDestroy(float busyNodeTime)
  {
    // Without blending the mesh vanishes at once. Either way the object lingers busyNodeTime
    // seconds before removal.
    if(canBlend) Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(myTransform,cColor,1f,0f,0.5f));//Фэйд-аут
    else renderer.enabled=false;//Выключаем обычный рендер
    
    //Удаляем эффект
    if(Fx) Destroy(Fx.gameObject);

    yield return new WaitForSeconds(busyNodeTime);
    Destroy(gameObject);//Удаляем
  }
  
  //Умереть
  public virtual void KillMe(float time)
  {
    GameObject clone;
    clone =(GameObject) Instantiate(Global.use.pickupPrefab,myTransform.position,myTransform.rotation);
    clone.SendMessage("Spawn",cPickupColor);//Зажигаем эффект пыли
    StartCoroutine_Auto(FadeOutAndDestroy(time));//Умираем     
  }

  //Подобрали
  public virtual void Collect(Transform _target)
  {
    //Если даём кардо
    if(canCargo) {
      // Declared only in the cargo branch; the bar blink below relies on it.
      bool targetIsPlayer = _target.CompareTag("Player");
  
    //Скрипт цели
    targetScript =_target.root.GetComponent<kb>();
    //Если его трюм не полон
    if(targetScript.cargo_cur < targetScript.cargo_max)
    {
      if(value!=0)//Если аптечка или зелёная аптечка 
      {
        // A negative value still fills cargo by its size.
        value=Mathf.Abs(value);
        Common.sound.OnSound(15,!targetIsPlayer?1.8f+(Random.value*0.1f):0.8f,myTransform.position);//Коллект в трюм  
        Destroy(collider);
        Destroy(rigidbody);
        //Добавляем кишки
        targetScript.cargo_cur = Mathf.Clamp(targetScript.cargo_cur+value,0,targetScript.cargo_max);
        // Off the Collectable tag, the trigger handlers ignore it, so it cannot be collected
        // twice.
        myTransform.tag="Corpse";
        // A spawner-owned item goes through its spawner's Cleanup instead of KillMe.
        if(!spawned)KillMe(2f);
        else owner.GetComponent<SpawnerInit>().Cleanup();
        //Если бот подобрал
        if(!targetIsPlayer)_target.SendMessage("CargoCollected");
      }
      else if(targetIsPlayer)
      {
        // A zero value fills the player's cargo to max and leaves the item in place.
        Common.sound.OnSound(15,0.8f+(Random.value*0.1f));//Коллект не в трюм
        targetScript.cargo_cur=targetScript.cargo_max;
      }  
    }
    //Если подобрал игрок
    if(targetIsPlayer)_target.SendMessage("OnBarBlink",Bar.Cargo);
    }
    //Если даём здоровье
    else {
      // A negative value is ignored here and the item stays.
      if(value<0)return;
      if(value!=0 && _target.CompareTag("Player")) Global.use.GainBounty(value,true,true);//Бонти
    
      Common.sound.OnSound(16,0.8f+(Random.value*0.1f));//Коллект здоровья
      Destroy(collider);
      Destroy(rigidbody);
      myTransform.tag="Corpse";
      if(!spawned)KillMe(2f);
      else owner.GetComponent<SpawnerInit>().Cleanup();
    }

  }
  

  public virtual void OnTriggerStay(Collider result)
  {
    // The tag is off during FadeIn and after collection.
    if(!myTransform.CompareTag("Collectable"))return;
    //игрок или бот
    if(result.gameObject.tag=="Player" || result.gameObject.tag=="Enemy") result.GetComponent<kb>().OnCollect(myTransform);
  }

  public virtual void OnTriggerEnter(Collider result)
  {
    if(!myTransform.CompareTag("Collectable"))return;
    //игрок или бот
    if(result.gameObject.tag=="Player" || result.gameObject.tag=="Enemy") result.GetComponent<kb>().OnCollect(myTransform);
  }

  public virtual void Awake()
  {
    myTransform=transform;
  }

  public virtual IEnumerator FadeIn()
  {
    // Not collectable while fading in or for 0.33 s afterwards.
    myTransform.tag="Untagged";
    yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(myTransform,cColor,0f,1f,0.5f));
    yield return new WaitForSeconds(0.33f);
    myTransform.tag="Collectable";   
  }

  public virtual void Start()
  {
    //Если есть эффект
    if(prefabFx)
    {
      //Зажигаем эффект
      Fx =(GameObject) Instantiate(prefabFx, myTransform.position+(myTransform.up*0.45f),Quaternion.identity);
      Fx.transform.parent=myTransform;
      Common.tool.MeshCustom(Fx.transform,cFxColor,new Vector2(vFxOffset.x/8,-vFxOffset.y/8));
      // A beacon stays attached and blinks. Any other effect moves under the billboards and no
      // longer follows the item.
      if(beaconFx)Common.tool.StartCoroutine_Auto(Common.tool.MeshBlinker(Fx.transform,cFxColor,0.1f,0.7f,0.2f,0.5f));
      else Fx.transform.parent=Global.use._billboards.transform;
    }
    //если не взорван
    if(canBlend)StartCoroutine_Auto(FadeIn());
  }  
}
