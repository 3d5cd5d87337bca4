/*
 * Sets the font of the TextMeshPro text on this object at startup. It uses a Resources font when
 * isNikumaru is true, or otherwise an asset bundle loaded through Autoya. It also reloads the
 * active scene whenever Space is pressed.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.Networking;

public class SetTextMeshPro : MonoBehaviour
{
    [SerializeField] private bool isNikumaru = true;

    private TextMeshProUGUI textMeshProUGUI;
    void Start()
    {
        textMeshProUGUI = GetComponent<TextMeshProUGUI>();
        if(isNikumaru)
        {
            textMeshProUGUI.font = Resources.Load("07_nukumaru SDF", typeof(TMP_FontAsset)) as TMP_FontAsset;
            textMeshProUGUI.UpdateFontAsset();
            textMeshProUGUI.ForceMeshUpdate();
        }
        else
        {
            // アセットバンドル読み込み
            AutoyaFramework.Autoya.AssetBundle_LoadAsset<TMP_FontAsset>(
                "Assets/AssetBundleMaterials/Fonts/GenEiNuGothic-EB SDF.asset",
                // 成功したときの処理
                (name, tmp_font) =>
                {
                    // The font is replaced only once the bundle load succeeds; on failure the text
                    // keeps its current font and only a log is written.
                    Debug.Log(name + "アセットの読み込み 成功");
                    textMeshProUGUI.font = tmp_font;
                },
                // 失敗したときの処理
                (name, err, reason, status) =>
                {
                    Debug.LogFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
                }
            );

        }

        // These run straight after the load is requested, which can be before the success callback
        // sets the bundle font.
        textMeshProUGUI.UpdateFontAsset();
        textMeshProUGUI.ForceMeshUpdate();
    }

    void Update()
    {
        // 押した瞬間の一度だけ、アクティブなシーンを読み直す
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
