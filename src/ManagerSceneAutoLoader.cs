/*
 * Before the first scene loads, adds the 00_Manager scene additively unless GetSceneByName already
 * finds it loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// マネージャーシーンを読み込ませる
/// </summary>
public class ManagerSceneAutoLoader
{
    //ゲーム起動時に自動で呼ばれる
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void LoadManagerScene()
    {
        //マネージャーのシーン名
        const string sceneName = "00_Manager";

        //マネージャーのシーンが読み込まれていない場合は読み込む
        if (!SceneManager.GetSceneByName(sceneName).IsValid())
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }
    }
}
