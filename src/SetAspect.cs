using UnityEngine;

public class SetAspect : MonoBehaviour
{
	Camera camera;
	float width = 1080;
	float height = 1920;

	// 起動時に呼ばれる
	private void Awake()
	{
	    SetScreenAspect();
	}

    void SetScreenAspect()
    {
		camera = GetComponent<Camera>();

		// Only the viewport width changes. On a 1536x2048 screen: 0.5625 / 0.75 = 0.75 width, with
		// 0.125 fringe on each side.
		float screenAspect = (float)Screen.width / (float)Screen.height;
		float targetAspect = width / height / screenAspect;
		float fringe = (1.0f - targetAspect) / 2.0f;
		camera.rect = new Rect(fringe, 0, targetAspect, 1);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
