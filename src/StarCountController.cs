/*
 * Mirrors the stored star count into the StarText label and plays the attached animation whenever
 * that count changes.
 */
using UnityEngine;
using TMPro;

public class StarCountController : MonoBehaviour
{
    TextMeshProUGUI StarCountText;
    int workStar;
    Animation anim;
    bool updateFlg;
    void Start()
    {
        workStar = GameData.UserData.StarCount;
        StarCountText = transform.Find("StarText").GetComponent<TextMeshProUGUI>();
        // The format groups thousands, so 12345 shows as 12,345.
        StarCountText.text = string.Format("{0:#,0}",workStar);
        anim = this.GetComponent<Animation>();
    }
    void Update()
    {
        if (GameData.UserData != null)
        {
            if (GameData.UserData.StarCount != workStar)
            {
                // 前のフレームで更新したときはフラグを戻し、次のフレームで表示する
                if (updateFlg == false)
                {
                    updateFlg = true;
                    workStar = GameData.UserData.StarCount;
                    StarCountText.text = string.Format("{0:#,0}",workStar);
                    anim.Play();
                }
                else
                {
                    // The frame after a refresh only clears the flag, so a count that keeps
                    // changing updates at most every other frame.
                    updateFlg = false;
                }
            }
            else
            {
                updateFlg = false;

            }

        }
    }
}
