/*
 * Exposes a public method that writes a given message to the Unity console.
 */
using UnityEngine;

/* Log表示のテスト用 */
public class Test_Log : MonoBehaviour
{
    public void ton(string messeage)
    {
        Debug.Log(messeage);
    }

}
