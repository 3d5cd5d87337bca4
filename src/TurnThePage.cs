/*
 * Turns picture-book pages from horizontal swipes. Flick records the pointer position when the
 * primary mouse button or touch is pressed and when it is released. GetDirection then compares the
 * two positions. A mostly horizontal move of more than 30 pixels turns one page, while vertical
 * moves and taps are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TurnThePage : MonoBehaviour
{
    public PictureBook pictureBook;
    private Vector3 touchStartPos;
    private Vector3 touchEndPos;

    private void Update()
    {
        Flick();
    }

    private void Flick()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            //スワイプした時の座標を格納
            touchStartPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
        }


        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            touchEndPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
            //スワイプ計算用
            GetDirection();
        }
    }

    /// <summary>
    /// 向きを判定する
    /// </summary>
    private void GetDirection()
    {
        var judgementX = touchEndPos.x - touchStartPos.x;
        var judgementY = touchEndPos.y - touchStartPos.y;


        //スワイプの範囲
        var direction = "";


        // Equal absolute offsets, such as a press and release at the same spot, fall through to
        // the touch case.
        if (Mathf.Abs(judgementY) < Mathf.Abs(judgementX))
        {
            // Horizontal moves of 30 pixels or less leave direction empty, and the switch ignores
            // that value.
            if (30 < judgementX)
            {
                direction = "right";
            }
            else if (-30 > judgementX)
            {
                direction = "left";
            }
        }
        else if (Mathf.Abs(judgementX) < Mathf.Abs(judgementY))
        {
            if (30 < judgementY)
            {
                direction = "up";
            }
            else if (-30 > judgementY)
            {
                direction = "down";
            }
        }
        else
        {
            direction = "touch";

        }
        switch (direction)
        {
            case "up":
                break;

            case "down":
                break;

            case "right":
                Debug.Log("右にフリックされました。");
                // A rightward swipe of, say, 50 pixels passes -1 to TurnThePage, and a leftward
                // one passes 1.
                pictureBook.TurnThePage(-1);
                break;

            case "left":
                Debug.Log("左にフリックされました。");
                pictureBook.TurnThePage(1);
                break;

            case "touch":
                break;
        }
    }
}
