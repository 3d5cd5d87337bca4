using UnityEngine;

public class BackGroundScaler : MonoBehaviour
{
    [SerializeField]
    private bool isPortrait; //縦画面か

    // Start is called before the first frame update
    void Start()
    {
		Vector2 pictureSize = GetComponent<RectTransform>().sizeDelta; //写真サイズを取得(画面サイズのつもり)
		float wRatio = 0; //拡大する比率を代入
		//画面が縦画面
		if (isPortrait)
			wRatio = Screen.height / pictureSize.y; //(画面サイズの)高さを画面サイズで割る
		//画面が横画面
		else
			wRatio = Screen.width / pictureSize.x; //(画面サイズの)幅を画面サイズで割る
		// Both axes use the same ratio, so the aspect ratio is kept and the other axis may not
		// match the screen.
		GetComponent<RectTransform>().sizeDelta = new Vector2(pictureSize.x * wRatio, pictureSize.y * wRatio); //写真サイズを画面サイズに合わせて拡大
    }
}
