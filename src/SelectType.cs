using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

public class SelectType : MonoBehaviour
{
    private TypeName NowType;
    public Text Text_Type;

    public string[] TypeNames;

// Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// TypeNum must be a valid index into the TypeNames array set in the inspector.
    /// </summary>
    public void PushTypeButton(int TypeNum)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");
        Text_Type.text = TypeNames[TypeNum];
    }
}
