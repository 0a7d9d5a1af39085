/*
 * Shows a floating text that appears, drifts and then destroys itself. OnSendValue writes into the
 * TextMesh of the "root" child and caches it. Start reads that cached TextMesh, so OnSendValue
 * must run before Start. Start then applies the language scale and shared font, plays "active",
 * starts a blink and an outward move, and schedules destruction.
 */
using UnityEngine;

[System.Serializable]
public class TextSprite : MonoBehaviour
{
    public Color cColor = new Color(1.0f, 1.0f, 1.0f, 0.1f);
    public float lifetime = 1.5f;
    public float distance = 2.0f;
    private float peakTime = 0.2f;

    private string text = " ";
    private Transform textRoot;
    private Transform myTransform;
    private TextMesh tm;

    public void OnSendValue(string _value)
    {
        // textRoot is null if Awake found no "root" child.
        if (textRoot)
        {
            tm = textRoot.GetComponent<TextMesh>();
            tm.text = _value;
        }
    }

    //Awake function to cahce components
    public void Awake()
    {
        textRoot = transform.Find("root");
        myTransform = transform;
        textRoot.renderer.material.color = cColor;
    }

    public void Start()
    {
        if (Common.tool.localization == Localization.Korean)
            textRoot.localScale = new Vector3(2.0f, 2.0f, 1);
        else if (Common.tool.localization == Localization.Japan)
            textRoot.localScale = new Vector3(1f, 1f, 1f);
        else
            textRoot.localScale = new Vector3(1.0f, 1.0f, 1);

        tm.font = Common.tool.font;
        tm.renderer.material = Common.tool.fontMaterial;

        animation.CrossFade("active");
        // Both coroutines run on Common.tool's MonoBehaviour, not on this one.
        Common.tool.StartCoroutine(Common.tool.Blink(textRoot, 0.0f, 0.5f, lifetime * 0.5f, lifetime * 0.5f, peakTime, OrientType.CameraFace));
        // The target lies along the direction from the world origin: at (3,0,4) with distance 2,
        // the text ends at (4.2,0,5.6). At the origin, normalized is zero and the text stays in
        // place.
        Common.tool.StartCoroutine(Common.tool.ObjectMove(myTransform, myTransform.position + myTransform.position.normalized * distance, lifetime, OrientType.CameraSpace, EaseType.In));
        textRoot.renderer.enabled = true;
        // With the default values, the object is destroyed after 1.5 + 0.2 = 1.7 seconds.
        Destroy(gameObject, lifetime + peakTime);
    }
}
