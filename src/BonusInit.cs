/*
 * Runs a dropped bonus: on creation it tints its effect mesh and starts three coroutines that
 * blink it toward self-destruction, spin its icon and settle it onto the ground. The first trigger
 * contact with an object tagged Magnet starts one homing flight toward that object's root unit,
 * after which the bonus is applied by its type and the object destroyed. The magneted flag is
 * shared by the flight and the blink timer.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

//Класс для заклепок и инструментов
[System.Serializable]
public class BonusInit : UnityEngine.MonoBehaviour
{
  public Vector2 vOffset;//Смещение
  public Color cColor = Color.white;//Цвет

  public int bonusType;//Тип бонуса
  public int bonusValue;//Значение бонуса

  private UnitInit targetScript;//Скрипт цели
  private kb targetCommonScript;//Скрипт цели

  private float lifetime = 5f;//Время жизни
  private float blinktime = 0.5f;//Время "глюка"

  private Transform childFx;//Эффект
  private Transform childIcon;//"Иконка"
  
  private bool magneted;//Подлетает

  private Transform myTransform;//Трансформ обьекта

  //Жить
  public virtual IEnumerator Life()
  {
    yield return new WaitForSeconds(lifetime);
  
    // After the idle lifetime the icon blinks with a gap shrinking by 0.82 per cycle; from 0.5 it
    // drops below 0.02 after 17 cycles, then the object dies. While magneted the gap stops
    // shrinking, so only Magnet ends it.
    while(blinktime > 0.02f)
    {
      childIcon.renderer.enabled = false;
      yield return new WaitForSeconds(0.1f);
      childIcon.renderer.enabled = true;
      yield return new WaitForSeconds(blinktime);
      if(!magneted)blinktime *=0.82f;
    }
    Destroy(gameObject);
  }
  
  //притянуться на цель
  public virtual IEnumerator Magnet(Transform _target)
  {
    // Both trigger callbacks keep firing, so the flag lets only the first call run; removing
    // collider and rigidbody stops further contacts and physics during the flight.
    if(magneted) yield break;
    magneted = true;
    Destroy(collider);
    Destroy(rigidbody);
    
    targetScript = (UnitInit)_target.root.GetComponent(typeof(UnitInit));
    targetCommonScript = (kb)_target.root.GetComponent(typeof(kb));

    yield return new WaitForSeconds(0.2f);
    childFx.gameObject.layer = 10;
    
    float mod = 0.33f;
    float coeff=0;
    // The aim point sits half a unit above the target along its up axis; coeff grows by 0.33 per
    // scaled second, so the Lerp closes faster over time and lands on the point once coeff reaches
    // 1.
    while(Vector3.Distance(myTransform.position,_target.position+_target.up*0.5f)>0.4f) 
    {
      myTransform.position = Vector3.Lerp(myTransform.position, _target.position+_target.up*0.5f, coeff);
      coeff+=mod*Common.tool.gameTimeScale*Time.deltaTime;
      yield return null;
    }

    // After the sound the bonus is applied: type 2 multiplies by the current level, with level 0
    // counted as 1, so 10 at level 3 gives 30; type 3 heals bonusValue percent of max health, so
    // 25 of 200 gives 50, capped at max.
    Common.sound.OnSound(19,0.8f+(Random.value*0.1f));

    //Применяем бонус
    if(bonusType==1) Global.use.GainXP(bonusValue);
    else if(bonusType==2)Global.use.GainBounty(bonusValue * ((Common.@object.levelCurrent==0)?1:Common.@object.levelCurrent),true); 
    else if(bonusType==3)targetCommonScript.health_cur = Mathf.Min(targetCommonScript.health_cur + (targetCommonScript.health_max*(float)bonusValue*0.01f), targetCommonScript.health_max);
    else if(bonusType==4)
    {
      targetCommonScript.cargo_cur = Mathf.Min(targetCommonScript.cargo_cur + 1, targetCommonScript.cargo_max);
      if(_target.root.tag=="Player") Global.use._player.SendMessage("OnBarBlink",Bar.Cargo);
    }
    else if(bonusType==5)Global.use.GainRank(true); 

    Destroy(gameObject);
  }
  
  //Вращать иконку
  public virtual IEnumerator Twister()
  {
    while(myTransform)
    {
      Vector3 angles = childIcon.transform.localEulerAngles;
      angles.y = childIcon.transform.localEulerAngles.y + Common.tool.gameTimeScale*Time.deltaTime*270;
      childIcon.transform.localEulerAngles = angles;
      childFx.rotation = Common.@object._camera.rotation;
      yield return null;
    }
  }
  
  //Держаться на высоте
  public virtual IEnumerator CheckHeight()
  {
    Vector3 vPos = Global.use.PointOnGround(myTransform.position, Vector3.zero, 0.25f);
    
    while(Vector3.Distance(myTransform.position, vPos) > 0.1f)
    {
      myTransform.position = Vector3.Lerp(myTransform.position, vPos, 2f*Common.tool.gameTimeScale*Time.deltaTime);
      yield return null;
    }
  }

  public virtual void Awake()
  {
    myTransform = transform.transform;
      childFx =myTransform.Find("fx");
      childIcon =myTransform.Find("icon");
      Common.tool.MeshCustom(childFx,cColor,new Vector2(vOffset.x/8,-vOffset.y/8));
    StartCoroutine_Auto(Life());
    StartCoroutine_Auto(Twister());
    StartCoroutine_Auto(CheckHeight());
  }  

  public virtual void OnTriggerStay(Collider result)
  {
    if(result.gameObject.tag=="Magnet") StartCoroutine_Auto(Magnet(result.transform));
  }

  public virtual void OnTriggerEnter(Collider result)
  {
    if(result.gameObject.tag=="Magnet") StartCoroutine_Auto(Magnet(result.transform));
  }
}
