/*
 * Dresses a layered 2D character model by swapping the SpriteMesh on tagged child objects and by
 * tinting its skin and hair. Each Change* coroutine turns an equipment number into zero-padded
 * asset paths, one per part tag, and starts ChangeSpriteMesh for each path. Those loads report
 * back through a counting callback, and the Change* coroutine calls its own callback once all of
 * its parts have answered. InitEquipData and the SetEntryDataEquip variants start several Change*
 * coroutines at once and wait on a shared counter. With tmpFlag set, each change is also recorded
 * in tmpEquipData, which CheckEquipDifference compares with the user data and ConfirmEquip copies
 * into it, saves and sends on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Anima2D;
using DG.Tweening;
using AutoyaFramework;
using AutoyaFramework.AssetBundles;

/// <summary>
/// Every coroutine in this class is started on this component through StartCoroutine, so pending
/// waits stop if its GameObject is deactivated or destroyed.
/// </summary>
public class EquipManager : SingletonMonoBehaviour<EquipManager> {

    #region "アニメーション関係

    public RuntimeAnimatorController Basic;
    public RuntimeAnimatorController Battle;

    #endregion

    #region "パーツの名称"

    /// <summary>
    /// Each value must equal a Unity tag set on a direct child of the model, because
    /// ChangeSpriteMesh, ChangeColor and ChangeHue find parts by tag. Every value except skin also
    /// forms part of an asset file name, e.g. tag_tops_L gives "..._tops_L_spritemesh.asset", so
    /// renaming a tag means renaming assets too.
    /// </summary>
    public const string tag_tops_body = "tops_body";
    public const string tag_tops_L = "tops_L";
    public const string tag_tops_R = "tops_R";
    public const string tag_tops_body_opt = "tops_body_opt";
    public const string tag_hair_acc = "hair_acc";
    public const string tag_hair_acc_opt = "hair_acc_opt";
    public const string tag_face_acc = "face_acc";
    public const string tag_eye = "eye";
    public const string tag_mouth = "mouth";
    public const string tag_bottoms_skirt = "bottoms_skirt";
    public const string tag_bottoms_L = "bottoms_L";
    public const string tag_bottoms_R = "bottoms_R";
    public const string tag_shoes_L = "shoes_L";
    public const string tag_shoes_R = "shoes_R";
    public const string tag_socks_L = "socks_L";
    public const string tag_socks_R = "socks_R";
    public const string tag_skin = "skin";
    public const string tag_hair_front = "hair_front";
    public const string tag_hair_front_opt = "hair_front_opt";
    public const string tag_hair_back_01 = "hair_back_01";
    public const string tag_hair_back_02 = "hair_back_02";
    public const string tag_hair_back_opt = "hair_back_opt";

    #endregion

    #region "装備変更関係

    /// <summary>
    /// Staging copy of the outfit being edited. Change* methods write to it only when tmpFlag is
    /// true. CheckEquipDifference compares it with GameData.UserData.EquipData, and ConfirmEquip
    /// commits it.
    /// </summary>
    private EquipData tmpEquipData = new EquipData();

    /// <summary>
    /// ゲーム起動時にユーザーデータのEquipDataの内容をモデルに反映させる
    /// </summary>
    /// <returns></returns>
    public IEnumerator InitEquipData() {

        // Shared by the ten Change* coroutines below; each one adds exactly one here, and only
        // after every part it loads has reported.
        int count = 0;
        Action callback = () => {
            count++;
        };

        // ローカル保存データからデータを取得してユーザー装備データにセットする
        // データが存在しない場合は初期値を使用する
        GameData.UserData.EquipData = SaveData.GetClass("EquipData", new EquipData());

        // 装備変更
        StartCoroutine(ChangeTops(GameData.PlayerMeshObject, GameData.UserData.EquipData.Tops, callback, true));
        // Like the Tops call, these pass tmpFlag true, so tmpEquipData picks up each saved
        // equipment number and starts out matching the saved outfit for these fields.
        StartCoroutine(ChangeFaceAcc(GameData.PlayerMeshObject, GameData.UserData.EquipData.Face_Acc, callback, true));
        StartCoroutine(ChangeHairAcc(GameData.PlayerMeshObject, GameData.UserData.EquipData.Hair_Acc, callback, true));
        StartCoroutine(ChangeHairFront(GameData.PlayerMeshObject, GameData.UserData.EquipData.Hair_Front, callback, true));
        StartCoroutine(ChangeHairBack(GameData.PlayerMeshObject, GameData.UserData.EquipData.Hair_Back, callback, true));
        StartCoroutine(ChangeEye(GameData.PlayerMeshObject, GameData.UserData.EquipData.Eye, callback, true));
        StartCoroutine(ChangeMouth(GameData.PlayerMeshObject, GameData.UserData.EquipData.Mouth, callback, true));
        StartCoroutine(ChangeBottoms(GameData.PlayerMeshObject, GameData.UserData.EquipData.Bottoms, callback, true));
        StartCoroutine(ChangeShoes(GameData.PlayerMeshObject, GameData.UserData.EquipData.Shoes, callback, true));
        StartCoroutine(ChangeSocks(GameData.PlayerMeshObject, GameData.UserData.EquipData.Socks, callback, true));
        // 髪色・肌色を変更する
        ChangeHairColor(GameData.PlayerMeshObject, GameData.UserData.EquipData.HairHueParam, true);
        // The hair and skin colours are applied at once, with no loading, so they do not count
        // toward the ten callbacks awaited below.
        ChangeSkinColor(GameData.PlayerMeshObject, GameData.UserData.EquipData.SkinColor, true);

        // Ten must equal the number of Change* coroutines started above. Tops, for instance, adds
        // one only after all four of its loads report. Every tag those coroutines use must
        // therefore exist on a direct child of the model, since a part with no matching child
        // never reports.
        yield return new WaitUntil(() => count == 10);
    }

    /// <summary>
    /// SpriteMeshを変更する
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="path">切り替え先のSpriteMeshのパス</param>
    /// <param name="tag">変更するSpriteMeshの部位</param>
    /// <param name="callback">変更完了後のコールバック</param>
    /// <returns></returns>
    IEnumerator ChangeSpriteMesh(GameObject mesh, string path, string tag, Action callback) {

        // Enumerating a Transform yields only its immediate children, so tagged objects nested
        // deeper are not found. The callback runs once per matching child: a tag on two children
        // reports twice, and a tag on none never reports.
        foreach (Transform child in mesh.transform) {

            if (child.tag == tag) {

                // The load is asynchronous. Both the success and the failure handler call
                // callback, so waiters count a failed part as finished.
                Autoya.AssetBundle_LoadAsset<SpriteMesh>(path, (string name, SpriteMesh spritemesh) => {

                    Debug.Log("アセットの読み込み 成功");
                    child.GetComponent<SpriteMeshInstance>().spriteMesh = spritemesh;

                    if (callback != null) {
                        callback();
                    }

                }, (string name, AssetBundleLoadError err, string reason, AutoyaStatus status) => {

                    Debug.LogFormat("アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
                    // On failure the part's mesh is cleared, so that part renders nothing rather
                    // than keeping the previous equipment.
                    child.GetComponent<SpriteMeshInstance>().spriteMesh = null;

                    if (callback != null) {
                        callback();
                    }

                });
            }
        }
        // Ends at once; the loads started above finish later and signal only through callback, so
        // a caller cannot wait on this coroutine itself to know the mesh is in place.
        yield break;
    }

    /// <summary>
    /// SpriteMeshの色を変更する
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="tag">変更するSpriteMeshの部位</param>
    /// <param name="color">変更する色</param>
    public void ChangeColor(GameObject mesh, string tag, Color color) {

        // Synchronous and callback-free; it uses the same direct-child, tag-match rule as
        // ChangeSpriteMesh and tints every matching child.
        foreach (Transform child in mesh.transform) {

            if (child.tag == tag) {
                child.GetComponent<SpriteMeshInstance>().color = color;
            }
        }
    }

    /// <summary>
    /// SpriteMeshの色相を変更する
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="tag">変更するSpriteMeshの部位</param>
    /// <param name="param">色相パラメータ</param>
    public void ChangeHue(GameObject mesh, string tag, HueParam param) {

        foreach (Transform child in mesh.transform) {

            if (child.tag == tag) {
                // 部位ごとのマテリアルを変更する（共有マテリアルだと同時に表示している他のモデルの色相も変わる）
                Material mat = child.GetComponent<SpriteMeshInstance>().material;

                // Writes the three HSV parameters onto the part's material; they take effect only
                // if its shader reads _Hue, _Sat and _Val.
                mat.SetFloat("_Hue", param.hue);
                mat.SetFloat("_Sat", param.saturation);
                mat.SetFloat("_Val", param.value);
            }
        }
    }

    /// <summary>
    /// モデルの装備変更を行う（各パーツ個別の変更も可能）
    /// トップスは上半身・左腕・右腕を一つの装備種別と見なして一度に変更を行う
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="num">変更対象のトップス番号</param>
    /// <param name="callback2">変更終了後のコールバック</param>
    /// <returns></returns>
    public IEnumerator ChangeTops(GameObject mesh, int num, Action callback2, bool tmpFlag = false) {

        // Counts finished parts of this one item only. It is separate from any counter the caller
        // keeps through callback2.
        int count = 0;
        Action callback = () => {
            count++;
        };

        var parts = new string[] {
            tag_tops_body,
            tag_tops_L,
            tag_tops_R,
            tag_tops_body_opt
        };

        // 装備写真登録番号を0000形式に変換する
        string str = string.Format("{0:0000}", num);

        // テンポラリユーザーデータに保持しておく
        if (tmpFlag) {
            // Recorded before any load starts, so tmpEquipData holds the chosen number even if a
            // load later fails and clears the part.
            tmpEquipData.Tops = num;
        }

        for (var i = 0; i < parts.Length; ++i) {
            // For num 7, str is "0007" and the first path ends
            // ".../tops/0007_tops_body_spritemesh.asset". Numbers above 9999 keep all their
            // digits, e.g. 12345 gives "12345".
            string path = "Assets/AssetBundleMaterials/EquipData/SpriteMesh/tops/" +
                            str + "_" + parts[i] + "_spritemesh.asset";
            // The four loads run side by side; the order of parts does not fix the order in which
            // they finish.
            StartCoroutine(ChangeSpriteMesh(mesh, path, parts[i], callback));
        }

        // With no callback2, the coroutine ends right after starting the loads and nothing waits
        // for them. Callers that need completion, such as InitEquipData, pass a counting callback.
        if (callback2 != null) {
            // parts.Length is 4 here, so this resumes once body, both arms and the body option
            // have all reported, whether each load succeeded or failed.
            yield return new WaitUntil(() => count == parts.Length);

            Debug.Log("トップスの変更が完了しました。");

            if (callback2 != null) {
                callback2();
            }
        }
    }

    /// <summary>
    /// モデルの装備変更を行う（各パーツ個別の変更も可能）
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="num">変更対象のフェイス番号</param>
    /// <param name="callback2">変更終了後のコールバック</param>
    /// <returns></returns>
    public IEnumerator ChangeFaceAcc(GameObject mesh, int num, Action callback2, bool tmpFlag = false) {

        // One part only, so the wait below needs a single report.
        int count = 0;
        Action callback = () => {
            count++;
        };

        // 装備写真登録番号を0000形式に変換する
        string str = string.Format("{0:0000}", num);

        // For num 3 this gives ".../face_acc/0003_face_acc_spritemesh.asset". The file suffix is
        // written literally but matches tag_face_acc.
        string path = "Assets/AssetBundleMaterials/EquipData/SpriteMesh/face_acc/" +
                            str + "_face_acc_spritemesh.asset";

        // テンポラリユーザーデータに保持しておく
        if (tmpFlag) {
            // Written before loading, as in ChangeTops, so a failed load still leaves the number
            // staged.
            tmpEquipData.Face_Acc = num;
        }

        StartCoroutine(ChangeSpriteMesh(mesh, path, tag_face_acc, callback));

        if (callback2 != null) {
            yield return new WaitUntil(() => count == 1);

            Debug.Log("フェイスアクセサリーの変更が完了しました。");

            if (callback2 != null) {
                callback2();
            }
        }
    }

    /// <summary>
    /// モデルの装備変更を行う（各パーツ個別の変更も可能）
    /// ヘアアクセサリーは基本と装飾の2つパーツ種別があるが、一つの装備種別とみ見なして一度に変更を行う
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="num">変更対象のヘアアクセサリー番号</param>
    /// <param name="callback2">変更終了後のコールバック</param>
    /// <returns></returns>
    public IEnumerator ChangeHairAcc(GameObject mesh, int num, Action callback2, bool tmpFlag = false) {

        int count = 0;
        Action callback = () => {
            count++;
        };

        // Both tags share one equipment number: 12 loads ".../hair_acc/0012_hair_acc_..." and
        // ".../hair_acc/0012_hair_acc_opt_...".
        var parts = new string[] {
            tag_hair_acc,
            tag_hair_acc_opt
        };

        // 装備写真登録番号を0000形式に変換する
        string str = string.Format("{0:0000}", num);

        // テンポラリユーザーデータに保持しておく
        if (tmpFlag) {
            tmpEquipData.Hair_Acc = num;
        }

        for (var i = 0; i < parts.Length; ++i) {
            string path = "Assets/AssetBundleMaterials/EquipData/SpriteMesh/hair_acc/" +
                            str + "_" + parts[i] + "_spritemesh.asset";
            StartCoroutine(ChangeSpriteMesh(mesh, path, parts[i], callback));
        }

        if (callback2 != null) {
            // Resumes after both the base part and the option part report, whether each load
            // succeeded or failed.
            yield return new WaitUntil(() => count == parts.Length);

            Debug.Log("ヘアアクセサリーの変更が完了しました。");

            if (callback2 != null) {
                callback2();
            }
        }
    }

    /// <summary>
    /// モデルの装備変更を行う（各パーツ個別の変更も可能）
    /// 前髪は基本と装飾の2つパーツ種別があるが、一つの装備種別とみ見なして一度に変更を行う
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="num">変更対象の前髪番号</param>
    /// <param name="callback2">変更終了後のコールバック</param>
    /// <returns></returns>
    public IEnumerator ChangeHairFront(GameObject mesh, int num, Action callback2, bool tmpFlag = false) {

        int count = 0;
        Action callback = () => {
            count++;
        };

        // The front hair and its option share one number. ChangeHairColor later tints these same
        // tags, so the hue survives a mesh swap only if the new mesh uses the same material.
        var parts = new string[] {
            tag_hair_front,
            tag_hair_front_opt
        };

        // 装備写真登録番号を0000形式に変換する
        string str = string.Format("{0:0000}", num);

        // テンポラリユーザーデータに保持しておく
        if (tmpFlag) {
            tmpEquipData.Hair_Front = num;
        }

        for (var i = 0; i < parts.Length; ++i) {
            string path = "Assets/AssetBundleMaterials/EquipData/SpriteMesh/hair_front/" +
                            str + "_" + parts[i] + "_spritemesh.asset";
            StartCoroutine(ChangeSpriteMesh(mesh, path, parts[i], callback));
        }

        if (callback2 != null) {
            yield return new WaitUntil(() => count == parts.Length);

            Debug.Log("前髪の変更が完了しました。");

            if (callback2 != null) {
                callback2();
            }
        }
    }

    /// <summary>
    /// モデルの装備変更を行う（各パーツ個別の変更も可能）
    /// 後ろ髪は01、02、オプションの3つパーツ種別があるが、一つの装備種別とみ見なして一度に変更を行う
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="num">変更対象の後ろ髪番号</param>
    /// <param name="callback2">変更終了後のコールバック</param>
    /// <returns></returns>
    public IEnumerator ChangeHairBack(GameObject mesh, int num, Action callback2, bool tmpFlag = false) {

        int count = 0;
        Action callback = () => {
            count++;
        };

        // Three parts share one number, so the wait below expects three reports.
        var parts = new string[] {
            tag_hair_back_01,
            tag_hair_back_02,
            tag_hair_back_opt
        };

        // 装備写真登録番号を0000形式に変換する
        string str = string.Format("{0:0000}", num);

        // テンポラリユーザーデータに保持しておく
        if (tmpFlag) {
            tmpEquipData.Hair_Back = num;
        }

        for (var i = 0; i < parts.Length; ++i) {
            string path = "Assets/AssetBundleMaterials/EquipData/SpriteMesh/hair_back/" +
                            str + "_" + parts[i] + "_spritemesh.asset";
            StartCoroutine(ChangeSpriteMesh(mesh, path, parts[i], callback));
        }

        if (callback2 != null) {
            yield return new WaitUntil(() => count == parts.Length);

            Debug.Log("後ろ髪の変更が完了しました。");

            if (callback2 != null) {
                callback2();
            }
        }
    }

    /// <summary>
    /// モデルの装備変更を行う（各パーツ個別の変更も可能）
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="num">変更対象の目番号</param>
    /// <param name="callback2">変更終了後のコールバック</param>
    /// <returns></returns>
    public IEnumerator ChangeEye(GameObject mesh, int num, Action callback2, bool tmpFlag = false) {

        int count = 0;
        Action callback = () => {
            count++;
        };

        // 装備写真登録番号を0000形式に変換する
        string str = string.Format("{0:0000}", num);

        // For num 0 this gives ".../eye/0000_eye_spritemesh.asset".
        string path = "Assets/AssetBundleMaterials/EquipData/SpriteMesh/eye/" +
                            str + "_eye_spritemesh.asset";

        // テンポラリユーザーデータに保持しておく
        if (tmpFlag) {
            tmpEquipData.Eye = num;
        }

        StartCoroutine(ChangeSpriteMesh(mesh, path, tag_eye, callback));

        if (callback2 != null) {
            yield return new WaitUntil(() => count == 1);

            Debug.Log("目の変更が完了しました。");

            if (callback2 != null) {
                callback2();
            }
        }
    }

    /// <summary>
    /// モデルの装備変更を行う（各パーツ個別の変更も可能）
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="num">変更対象の口番号</param>
    /// <param name="callback2">変更終了後のコールバック</param>
    /// <returns></returns>
    public IEnumerator ChangeMouth(GameObject mesh, int num, Action callback2, bool tmpFlag = false) {

        int count = 0;
        Action callback = () => {
            count++;
        };

        // 装備写真登録番号を0000形式に変換する
        string str = string.Format("{0:0000}", num);

        // As with the eye, this is a single part whose file suffix matches tag_mouth.
        string path = "Assets/AssetBundleMaterials/EquipData/SpriteMesh/mouth/" +
                            str + "_mouth_spritemesh.asset";

        // テンポラリユーザーデータに保持しておく
        if (tmpFlag) {
            tmpEquipData.Mouth = num;
        }

        StartCoroutine(ChangeSpriteMesh(mesh, path, tag_mouth, callback));

        if (callback2 != null) {
            yield return new WaitUntil(() => count == 1);

            Debug.Log("口の変更が完了しました。");

            if (callback2 != null) {
                callback2();
            }
        }
    }

    /// <summary>
    /// モデルの装備変更を行う（各パーツ個別の変更も可能）
    /// ボトムスはスカートと左脚・右脚の三つパーツ種別があるが、一つの装備種別とみ見なして一度に変更を行う
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="num">変更対象のボトムス番号</param>
    /// <param name="callback2">変更終了後のコールバック</param>
    /// <returns></returns>
    public IEnumerator ChangeBottoms(GameObject mesh, int num, Action callback2, bool tmpFlag = false) {

        int count = 0;
        Action callback = () => {
            count++;
        };

        // Both legs and the skirt load from one number. The order here only decides which load
        // starts first.
        var parts = new string[] {
            tag_bottoms_L,
            tag_bottoms_R,
            tag_bottoms_skirt
        };

        // 装備写真登録番号を0000形式に変換する
        string str = string.Format("{0:0000}", num);

        // テンポラリユーザーデータに保持しておく
        if (tmpFlag) {
            tmpEquipData.Bottoms = num;
        }

        for (var i = 0; i < parts.Length; ++i) {
            string path = "Assets/AssetBundleMaterials/EquipData/SpriteMesh/bottoms/" +
                            str + "_" + parts[i] + "_spritemesh.asset";
            StartCoroutine(ChangeSpriteMesh(mesh, path, parts[i], callback));
        }

        if (callback2 != null) {
            yield return new WaitUntil(() => count == parts.Length);

            Debug.Log("ボトムスの変更が完了しました。");

            if (callback2 != null) {
                callback2();
            }
        }
    }

    /// <summary>
    /// モデルの装備変更を行う（各パーツ個別の変更も可能）
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="num">変更対象の靴番号</param>
    /// <param name="callback2">変更終了後のコールバック</param>
    /// <returns></returns>
    public IEnumerator ChangeShoes(GameObject mesh, int num, Action callback2, bool tmpFlag = false) {

        int count = 0;
        Action callback = () => {
            count++;
        };

        // Left and right shoes share one number and complete as a pair.
        var parts = new string[] {
            tag_shoes_L,
            tag_shoes_R
        };

        // 装備写真登録番号を0000形式に変換する
        string str = string.Format("{0:0000}", num);

        // テンポラリユーザーデータに保持しておく
        if (tmpFlag) {
            tmpEquipData.Shoes = num;
        }

        for (var i = 0; i < parts.Length; ++i) {
            string path = "Assets/AssetBundleMaterials/EquipData/SpriteMesh/shoes/" +
                            str + "_" + parts[i] + "_spritemesh.asset";
            StartCoroutine(ChangeSpriteMesh(mesh, path, parts[i], callback));
        }

        if (callback2 != null) {
            yield return new WaitUntil(() => count == parts.Length);

            Debug.Log("靴の変更が完了しました。");

            if (callback2 != null) {
                callback2();
            }
        }
    }

    /// <summary>
    /// モデルの装備変更を行う（各パーツ個別の変更も可能）
    /// ソックスは左脚・右脚の2つパーツ種別があるが、一つの装備種別とみ見なして一度に変更を行う
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="num">変更対象のソックス番号</param>
    /// <param name="callback2">変更終了後のコールバック</param>
    /// <returns></returns>
    public IEnumerator ChangeSocks(GameObject mesh, int num, Action callback2, bool tmpFlag = false) {

        int count = 0;
        Action callback = () => {
            count++;
        };

        // Left and right socks share one number and complete as a pair.
        var parts = new string[] {
            tag_socks_L,
            tag_socks_R
        };

        // 装備写真登録番号を0000形式に変換する
        string str = string.Format("{0:0000}", num);

        // テンポラリユーザーデータに保持しておく
        if (tmpFlag) {
            tmpEquipData.Socks = num;
        }

        for (var i = 0; i < parts.Length; ++i) {
            string path = "Assets/AssetBundleMaterials/EquipData/SpriteMesh/socks/" +
                            str + "_" + parts[i] + "_spritemesh.asset";
            StartCoroutine(ChangeSpriteMesh(mesh, path, parts[i], callback));
        }

        if (callback2 != null) {
            yield return new WaitUntil(() => count == parts.Length);

            Debug.Log("靴下の変更が完了しました。");

            if (callback2 != null) {
                callback2();
            }
        }
    }

    /// <summary>
    /// モデルの肌色を変更する
    /// ※パレット番号はないので色を直接指定する
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="color">色設定要素</param>
    public void ChangeSkinColor(GameObject mesh, Color color, bool tmpFlag = false) {

        // Sets the colour on every direct child tagged skin. No asset loads here, so the change is
        // visible at once.
        ChangeColor(mesh, tag_skin, color);

        // テンポラリユーザーデータに保持しておく
        if (tmpFlag) {
            tmpEquipData.SkinColor = color;
        }
    }

    /// <summary>
    /// モデルの髪色を変更する
    /// ※パレット番号はないので色相を直接指定する
    /// </summary>
    /// <param name="mesh">変更対象のメッシュオブジェクト</param>
    /// <param name="hueParam">色相設定要素</param>
    public void ChangeHairColor(GameObject mesh, HueParam hueParam, bool tmpFlag = false) {

        // 髪部位のタグ
        string[] tags = {
            tag_hair_front,
            tag_hair_front_opt,
            tag_hair_back_01,
            tag_hair_back_02,
            tag_hair_back_opt,
        };

        // 髪の色相を変更する
        for (var i = 0; i < tags.Length; ++i) {
            // The same HueParam is applied to all five hair tags. The hair accessory tags are not
            // in the list, so accessories keep their own hue.
            ChangeHue(mesh, tags[i], hueParam);
        }

        // テンポラリユーザーデータに保持しておく
        if (tmpFlag) {
            // Stores the reference itself. CheckEquipDifference compares this field by reference,
            // so passing a new HueParam with equal values still counts as a change.
            tmpEquipData.HairHueParam = hueParam;
        }
    }

    /// <summary>
    /// テンポラリユーザーデータとユーザーデータを比較して差異があるかどうか判定する
    /// </summary>
    /// <returns>テンポラリユーザーデータとユーザーデータを比較して差異があるか</returns>
    public bool CheckEquipDifference() {
        // Returns true as soon as any field differs from the committed outfit. HairHueParam is
        // compared by reference, so it counts as a difference unless both fields refer to
        // the same instance.
        if (tmpEquipData.Hair_Front != GameData.UserData.EquipData.Hair_Front ||
            tmpEquipData.Hair_Back != GameData.UserData.EquipData.Hair_Back ||
            tmpEquipData.Eye != GameData.UserData.EquipData.Eye ||
            tmpEquipData.Mouth != GameData.UserData.EquipData.Mouth ||
            tmpEquipData.Hair_Acc != GameData.UserData.EquipData.Hair_Acc ||
            tmpEquipData.Face_Acc != GameData.UserData.EquipData.Face_Acc ||
            tmpEquipData.Tops != GameData.UserData.EquipData.Tops ||
            tmpEquipData.Bottoms != GameData.UserData.EquipData.Bottoms ||
            tmpEquipData.Socks != GameData.UserData.EquipData.Socks ||
            tmpEquipData.Shoes != GameData.UserData.EquipData.Shoes ||
            tmpEquipData.HairColor != GameData.UserData.EquipData.HairColor ||
            tmpEquipData.SkinColor != GameData.UserData.EquipData.SkinColor ||
            tmpEquipData.HairHueParam != GameData.UserData.EquipData.HairHueParam) {

            return true;

        }
        // Reached only when all thirteen comparisons above match.
        return false;

    }

    /// <summary>
    /// テンポラリユーザーデータで変更された内容をユーザーデータと画面に書き出す
    /// </summary>
    public void ConfirmEquip() {

        // ユーザーデータの更新（テンポラリと同じオブジェクトにならないよう複製する。髪色は参照で比べるので同じものを渡す）
        GameData.UserData.EquipData = JsonUtility.FromJson<EquipData>(JsonUtility.ToJson(tmpEquipData));
        // The JSON round trip produces a separate EquipData, so later staged edits to tmpEquipData
        // do not reach the committed data. The JSON round trip would also produce a new HueParam
        // instance, which would never compare equal by reference; copying the reference back keeps
        // CheckEquipDifference false right after a confirm.
        GameData.UserData.EquipData.HairHueParam = tmpEquipData.HairHueParam;

        // ユーザーデータのローカル保存
        SaveData.SetClass("EquipData", GameData.UserData.EquipData);
        // The key must match the "EquipData" key that InitEquipData reads back on the next start.
        SaveData.Save();

        // 開催回
        int period = 0;

        // 開催中の場合は現在の開催回、それ以外の場合は次の開催回を適用する
        if (GameData.CurrentPeriodData.Enable == 1) {
            // Example: with Period 5 and Enable 1 the entry goes to period 5; with any other
            // Enable value it goes to period 6.
            period = GameData.CurrentPeriodData.Period;
        } else {
            period = GameData.CurrentPeriodData.Period + 1;
        }

        // Started without waiting, so ConfirmEquip returns before the entry update finishes. The
        // update runs as a coroutine on this component.
        StartCoroutine(DBAccessManager.Instance.UpdateEntryData(period));
    }

    /// <summary>
    /// 出場データのユーザーの装備データをモデルに反映させる
    /// </summary>
    /// <param name="entryData">出場データ</param>
    /// <returns></returns>
    public IEnumerator SetEntryDataEquip(GameObject mesh, EntryData entryData) {

        // Counts completed Change* coroutines, exactly as in InitEquipData.
        int count = 0;
        Action callback = () => {
            count++;
        };

        // No tmpFlag is passed, so showing an entry's outfit leaves tmpEquipData and the user's
        // own data untouched. Colours arrive as strings and are converted by GameData first.
        ChangeHairColor(mesh, GameData.ConvertStringToHue(entryData.HairColorStr));
        ChangeSkinColor(mesh, GameData.ConvertStringToColor(entryData.SkinColorStr));

        // 装備変更
        StartCoroutine(ChangeTops(mesh, entryData.Tops, callback));
        StartCoroutine(ChangeFaceAcc(mesh, entryData.Face_Acc, callback));
        StartCoroutine(ChangeHairAcc(mesh, entryData.Hair_Acc, callback));
        StartCoroutine(ChangeHairFront(mesh, entryData.Hair_Front, callback));
        StartCoroutine(ChangeHairBack(mesh, entryData.Hair_Back, callback));
        StartCoroutine(ChangeEye(mesh, entryData.Eye, callback));
        StartCoroutine(ChangeMouth(mesh, entryData.Mouth, callback));
        StartCoroutine(ChangeBottoms(mesh, entryData.Bottoms, callback));
        StartCoroutine(ChangeShoes(mesh, entryData.Shoes, callback));
        StartCoroutine(ChangeSocks(mesh, entryData.Socks, callback));

        // Ten matches the number of Change* coroutines started above; each reports once after all
        // of its parts have loaded or failed.
        yield return new WaitUntil(() => count == 10);
    }

    /// <summary>
    /// 出場データのユーザーの装備データをモデルに反映させる
    /// </summary>
    /// <param name="entryData">出場データ</param>
    /// <returns></returns>
    public IEnumerator SetEntryDataEquip_Ranking(GameObject mesh, EntryData entryData) {

        // Same counting scheme as SetEntryDataEquip, but fewer items are changed.
        int count = 0;
        Action callback = () => {
            count++;
        };

        ChangeHairColor(mesh, GameData.ConvertStringToHue(entryData.HairColorStr));
        ChangeSkinColor(mesh, GameData.ConvertStringToColor(entryData.SkinColorStr));

        // 装備変更
        StartCoroutine(ChangeTops(mesh, entryData.Tops, callback));
        StartCoroutine(ChangeFaceAcc(mesh, entryData.Face_Acc, callback));
        StartCoroutine(ChangeHairAcc(mesh, entryData.Hair_Acc, callback));
        StartCoroutine(ChangeHairFront(mesh, entryData.Hair_Front, callback));
        StartCoroutine(ChangeHairBack(mesh, entryData.Hair_Back, callback));
        StartCoroutine(ChangeEye(mesh, entryData.Eye, callback));
        StartCoroutine(ChangeMouth(mesh, entryData.Mouth, callback));

        // Only seven items are started: bottoms, shoes and socks are not changed here, so those
        // parts keep whatever meshes the model already shows. This count must stay equal to the
        // number of Change* calls above.
        yield return new WaitUntil(() => count == 7);

    }

    #endregion
}
