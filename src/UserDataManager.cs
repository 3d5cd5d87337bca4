/*
 * Runs the name-entry flow and the saving of user data to the server. SetUserName builds one input
 * panel, and its OK button starts DirtyWordCheck. That check loads a banned-keyword list,
 * normalizes the entered name and rejects empty or banned names. On a confirmed Yes it stores the
 * name and runs the caller's action. dontTouchFlg blocks a second OK while the check runs, and
 * DBUpdateUserData saves user, character and item data in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class UserDataManager : SingletonMonoBehaviour<UserDataManager>
{
	[SerializeField] GameObject inputPrefab;
    [SerializeField] GameObject messageBoxPrefab;
    GameObject inputObj;
	bool dontTouchFlg;

    private void Start()
    {
        inputObj = null;
    }

	// 名前入力画面作成
	public void SetUserName(UnityAction action, GameObject parent)
	{
        if(inputObj != null)
        {
            // Only one panel exists at a time. A second call is ignored, leaving the first call's
            // action on the button.
            return;
        }
        inputObj = Instantiate(inputPrefab, parent.transform);
		inputObj.transform.Find("InputField").GetComponent<InputField>().text = GameData.UserData.UserName;
        inputObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        inputObj.transform.Find("OKButton").GetComponent<Button>().onClick.AddListener(() => OKButtonOnClickListener(action));
	}

    // 名前入力画面削除
    public void DestroyInputObj()
    {
        if (inputObj != null)
        {
            Destroy(inputObj);
            inputObj = null;
        }
    }

	// 名前入力時のOKを押したときの処理
	private void OKButtonOnClickListener(UnityAction action)
	{
		// ダブルタップ防止フラグがOFFならOKを押したときの処理が可能
		if (!dontTouchFlg)
		{
			string tmpName = inputObj.transform.Find("InputField").GetComponent<InputField>().text;
			// ダブルタップ防止フラグをON
			dontTouchFlg = true;
            // dontTouchFlg stays set until the coroutine reaches one of its three exits.
            StartCoroutine(DirtyWordCheck(tmpName, action));
        }
    }

    // 不適切な用語検知
    private IEnumerator DirtyWordCheck(string TmpName, UnityAction action)
    {
        var coroutine = SingletonMonoBehaviour<DBAccessManager>.Instance.GetDirtyWord();
        yield return StartCoroutine(coroutine);
        // The list is read from the coroutine's Current, which is the last value GetDirtyWord
        // yielded.
        List<DirtyWordData> dirtyWords = (List<DirtyWordData>)coroutine.Current;

        // Removes full-width and normal spaces and line breaks, so for example "Ta ro\n" becomes
        // "Taro".
        TmpName = TmpName.Replace("　", "").Replace(" ", "").Replace("\r", "").Replace("\n", "");

        string buff = "";
        foreach (var ch in TmpName)
        {
            // Drops both halves of every surrogate pair, so characters outside the Basic
            // Multilingual Plane, such as most emoji, are removed.
            if (char.IsSurrogate(ch)) continue;
            buff += ch.ToString();
        }
        TmpName = buff;

        // 空欄チェック
        if (string.IsNullOrEmpty(TmpName))
        {
            var messageBox = Instantiate(messageBoxPrefab).GetComponent<MessageBoxManager>();
            messageBox.Initialize_OK("名前が入力されていません。", null);
            Debug.Log("名前が入力されていません。");
            InputReset();
            dontTouchFlg = false;
            yield break;
        }

        // 不適切な用語である場合はその旨をメッセージで知らせる。
        foreach (var data in dirtyWords)
        {
            int SearchIndex = 0;
            // A keyword matches anywhere inside the name, so a banned word appearing as a
            // substring rejects the whole name.
            SearchIndex = TmpName.IndexOf(data.Keyword);
            if (SearchIndex != -1)
            {
                var messageBox = Instantiate(messageBoxPrefab).GetComponent<MessageBoxManager>();
                messageBox.Initialize_OK("その名前は使えません。", null);
                Debug.Log("その名前は使えません。");
                InputReset();
                dontTouchFlg = false;
                yield break;
            }
        }

        // Yesを押したときだけ名前を変えて action を実行する
        var messageBoxObject = Instantiate(messageBoxPrefab).GetComponent<MessageBoxManager>();
        // The name changes only if the player answers Yes, and action runs after it is set.
        messageBoxObject.Initialize_YesNo(
            TmpName + "\n\nこの名前でいいですか?",
            () => { GameData.UserData.UserName = TmpName; action(); },
            null);

        // The flag is lowered once the dialog appears, not after the answer, so OK can be pressed
        // again while the dialog is open.
        dontTouchFlg = false;
	}

	void InputReset()
	{
        inputObj.transform.Find("InputField").GetComponent<InputField>().text = "";

        inputObj.transform.Find("InputField").GetComponent<InputField>().ActivateInputField();
	}

    public void UpdateUserData()
    {
        StartCoroutine(DBUpdateUserData());
    }
    /// <summary>
    /// Each step runs only if the previous one left ErrFlg false. On an error, the later saves are
    /// skipped.
    /// </summary>
    public IEnumerator DBUpdateUserData()
    {
        yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateUserData());
        if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg)
        {
            yield break;
        }
        yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateMyCharacterData());
        if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg)
        {
            yield break;
        }
        yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateMyItemData());
        if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg)
        {
            yield break;
        }
    }
}
