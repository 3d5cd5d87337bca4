/*
 * Handles the first outfit choice. A button passes an outfit number, and a yes/no message box asks
 * for confirmation. On yes, SetInitialEquip equips that number in all eight slots and resets the
 * owned-item lists. It then inserts them on the server and, only if that succeeds, saves the
 * equipment locally and fades to Home. Choosing no does nothing, since that callback is null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 衣装選択画面
/// </summary>
public class EquipSelect : MonoBehaviour
{
        /// <summary>
        /// 選択ボタンが押された時の挙動
        /// </summary>
        public void OnClickNumButton(int num)
    {
        // A fresh message box is built from the Resources prefab on each click. The lambda
        // captures num, so the confirmed value is the one that was clicked.
        GameObject msgBoxObj = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
        msgBoxObj.GetComponent<MessageBoxManager>().Initialize_YesNo("この衣装で\nいいですか？",
            ()=>
            {
                StartCoroutine(SetInitialEquip(num));
            },
            null);
        
    }

    private IEnumerator SetInitialEquip(int num)
    {
        GameData.UserData.EquipData.Tops = num;
        GameData.UserData.EquipData.Hair_Front = num;
        GameData.UserData.EquipData.Hair_Back = num;
        GameData.UserData.EquipData.Eye = num;
        GameData.UserData.EquipData.Mouth = num;
        GameData.UserData.EquipData.Bottoms = num;
        GameData.UserData.EquipData.Shoes = num;
        GameData.UserData.EquipData.Socks = num;

        // 決定をやり直しても重複しないよう、選んだものだけのリストにする
        GameData.UserData.MyItemData.PossessionItemList_Tops = new List<int> { num };
        GameData.UserData.MyItemData.PossessionItemList_Hair_Front = new List<int> { num };
        GameData.UserData.MyItemData.PossessionItemList_Hair_Back = new List<int> { num };
        GameData.UserData.MyItemData.PossessionItemList_Eye = new List<int> { num };
        GameData.UserData.MyItemData.PossessionItemList_Mouth = new List<int> { num };
        GameData.UserData.MyItemData.PossessionItemList_Bottoms = new List<int> { num };
        GameData.UserData.MyItemData.PossessionItemList_Shoes = new List<int> { num };
        GameData.UserData.MyItemData.PossessionItemList_Socks = new List<int> { num };
        // Both accessory lists start with 0 only, not with the chosen number.
        GameData.UserData.MyItemData.PossessionItemList_Face_Acc = new List<int> { 0 };
        GameData.UserData.MyItemData.PossessionItemList_Hair_Acc = new List<int> { 0 };

        // Inserts rather than updates the item data. On ErrFlg the coroutine ends before the local
        // save and the scene change, leaving only GameData changed.
        yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.InsertMyItemData());

        if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg) yield break;

        // The local save runs after the server insert has succeeded, so a failed insert leaves the
        // stored equipment as it was.
        SaveData.SetClass<EquipData>("EquipData", GameData.UserData.EquipData);
        SaveData.Save();
        
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home", 0.3f);
    }
}
