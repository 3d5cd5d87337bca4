/*
 * Marks its GameObject to survive scene loads, starting from its own Start call.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    //初期シーンから最後まで破棄したくないものはこれを継承する
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
