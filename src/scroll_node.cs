/*
 * Exposes a page number set in the Inspector and the name prefixes for its rows and the buttons in
 * them.
 */
using UnityEngine;

//図鑑のスクロールのページ(ボタンの行の親)
public class scroll_node : MonoBehaviour
{
    public const string PARENT_COMMON_NAME = "node_";   // 行の名前("node_" + 行番号)
    public const string CHAR_COMMON_NAME = "char_";     // ボタンの名前("char_" + 列番号)

    [SerializeField] private int count;                 // ページ番号

    public int GetCount()
    {
        return count;
    }
}
