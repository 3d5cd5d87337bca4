using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AutoyaFramework;
using AutoyaFramework.AssetBundles;
using System.Linq;

/// <summary>
/// Waits for Autoya authentication, downloads and preloads every listed asset bundle, then loads
/// three sprites into images.
/// </summary>
public class Test : MonoBehaviour
{
    public Renderer m_renderer;

    /// <summary>
    /// The size of 3 must match the loops below, and images needs at least three entries.
    /// </summary>
    public Sprite[] sprites = new Sprite[3];

    public Image[] images;

    private IEnumerator Start()
    {
        // this sample uses AssetBundle feature of Autoya.
        // so, we await Autoya authentication and AssetBundleList.
        while (!Autoya.Auth_IsAuthenticated())
        {
            yield return null;
        }

        // next, download AssetBundle. read all list of AssetBundles, then preload all AssetBundles.
        bool listFailed = false;
        Autoya.AssetBundle_DownloadAssetBundleListsIfNeed
        (
            (status) =>
            {
                return;
            },
            (code, reason, autoyaStatus) =>
            {
                Debug.LogError("list download failed. code:" + code + " reason:" + reason);
                listFailed = true;
            },
            10
        );

        while (!Autoya.AssetBundle_IsAssetBundleFeatureReady())
        {
            // 一覧が取れなければ待たずに終える
            if (listFailed) yield break;
            yield return null;
        }

        // get all of listed assetbundle infos.
        var assetBundleNames = Autoya.AssetBundle_AssetBundleLists().SelectMany(list => list.assetBundles).Select(abInfo => abInfo.bundleName).ToArray();
        Autoya.AssetBundle_PreloadByList
        (
            new PreloadList("samplePreloadList", assetBundleNames),

            // autoyaWillLoadBundles(string[] load, Action proceed, Action cancel)
            // if you want to ask user to start download, you can.
            (willLoadBundleNames, proceed, cancel) =>
            {
                // otherwise, start download without check.
                proceed();
            },

            // onProgress(double)
            (progress) =>
            {
                Debug.Log("progress:" + progress);
            },

            // onSucceeded
            () =>
            {
                Debug.Log("preloading all listed assetBundles is finished.");
            },

            // onError(int code, string reason, AutoyaStatus autoyaStatus)
            (code, reason, autoyaStatus) =>
            {
                Debug.LogError("preload failed. code:" + code + " reason:" + reason);
            },

            // onFailedToLoadAssetBundle(downloadFailedAssetBundleName, AssetBundleLoadError code, reason, AutoyaStatus)
            (downloadFailedAssetBundleName, code, reason, autoyaStatus) =>
            {
                Debug.LogError("failed to preload assetBundle:" + downloadFailedAssetBundleName + ". code:" + code + " reason:" + reason);
            },

            10,
            0
        );

        // The preload is asynchronous, so these loads may start before it finishes. The log that
        // follows does not mean the sprites have loaded.
        for (int i = 0; i < 3; i++)
        {
            StartCoroutine(LoadAsset(i));
            Debug.Log(i);
        }
        Debug.Log("アセット展開完了");

    }



    private IEnumerator LoadAsset(int num)
    {
        // load asset from AssetBundles
        Autoya.AssetBundle_LoadAsset<Sprite>
        (
            "Assets/CharacterTexture/01_01_" + string.Format("{0:00}", num+1) + ".png",
            (name, sprite) =>
            {
                Debug.Log("アセットの読み込み 成功");
                sprites[num] = sprite;
                images[num].sprite = sprites[num];
            },
            (name, err, reason, status) =>
            {
                Debug.LogFormat("アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
            }
        );

        yield return null;

    }

    void Update()
    {
        // Reapplies the cached sprites. Slots that have not loaded yet assign null.
        if (Input.GetKeyDown("space"))
        {
            for (int i = 0; i < 3; i++)
            {
                images[i].sprite = sprites[i];

            }
        }
    }

}
