using UnityEngine;
using UnityEngine.SceneManagement;

public class GoToPicture : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Fades into the picture book over 0.3 seconds.
    /// </summary>
    public void LoadPicturetScene()
    {
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("09_PictureBook", 0.3f, true);
    }
}
