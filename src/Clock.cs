using UnityEngine;

public class Clock : MonoBehaviour
{
	GameObject hour;
	GameObject minite;

    // Start is called before the first frame update
    void Start()
    {
	    GetClockObject();
    }

    // Update is called once per frame
    void Update()
    {
	    SetNowClock();
    }

    // 時計オブジェクト取得
    private void GetClockObject()
    {
	    hour = transform.Find("hour").gameObject;
	    minite = transform.Find("minite").gameObject;
    }

    // 時刻表示処理
    private void SetNowClock()
    {
	    System.DateTime nowTime = System.DateTime.Now;
        // 30 degrees per hour plus half a degree per minute, negative for clockwise. At 3:30 this
        // is -90 - 15 = -105. Hours 12 to 23 add one full turn, which lands on the same angle.
        hour.transform.eulerAngles = new Vector3(0f,0f,nowTime.Hour / 12f * -360f + nowTime.Minute / 60f * -30f);
        minite.transform.eulerAngles = new Vector3(0f,0f,nowTime.Minute / 60f * -360f);
    }
}
