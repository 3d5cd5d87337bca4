/*
 * On click, activates the first child of the object named DontDestroy.
 */
using UnityEngine;

public class SecretButton : MonoBehaviour
{
    /// <summary>
    /// DontDestroy配下の最初の子を表示する
    /// </summary>
    public void SecretButtonOnClick()
    {
        GameObject.Find("DontDestroy").transform.GetChild(0).gameObject.SetActive(true);
    }
}
