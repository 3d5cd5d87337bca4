/*
 * Toggles interactable on each direct child's Button. GetComponentInChildren<Transform>() returns
 * this object's own transform, and enumerating that transform yields its direct children.
 */
using UnityEngine;

public class Buttons : MonoBehaviour {

    public void Enable()
    {
        foreach(Transform item in gameObject.GetComponentInChildren<Transform>())
        {
            item.GetComponent<UnityEngine.UI.Button>().interactable = true;
        }
    }

    public void Disable()
    {
        foreach(Transform item in gameObject.GetComponentInChildren<Transform>())
        {
            item.GetComponent<UnityEngine.UI.Button>().interactable = false;
        }
    }
}
