/*
 * Shows one child panel at a time. MenuButtonOnclick hides every child and then shows the one at
 * index, while OnCategoryButton hides them all.
 */
using UnityEngine;

public class MenuObjects : MonoBehaviour
{
    private GameObject MenuScrollView;
    private void Start()
    {
        MenuScrollView = GameObject.Find("Canvas/SafeArea/MenuScrollView");
    }

    //タイプ（ヘアースタイルの前・後ろ、アクセサリー、おようふくの上・下）選択画面に飛ぶ
    public void MenuButtonOnclick(int index)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);//全部消す
        }
        // index is a child position, and values outside 0 to childCount - 1 throw.
        transform.GetChild(index).gameObject.SetActive(true);//indexのやつを表示
    }

    public void OnCategoryButton()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);//ちがうカテゴリボタンを押したとき、MenuObjectsをすべて消す
        }
    }
}
