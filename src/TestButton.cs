/*
 * Each frame, casts a ray from the mouse position and, on a hit, logs the object's name, its
 * texture coordinates scaled to pixels, the texture size and the texel color there. HitTexure
 * instead copies the screen pixel under the mouse into a 1x1 texture created in Start.
 */
using UnityEngine;

public class TestButton : MonoBehaviour {

    public Color color;
    Texture2D tex;
    // Use this for initialization
    void Start () {
        tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
    }
	
	// Update is called once per frame
	void Update () {
        test();
	}

    void HitTexure()
    {
        Vector2 pos = Input.mousePosition;
        tex.ReadPixels(new Rect(pos.x, pos.y, 1, 1), 0, 0);
        color = tex.GetPixel(0, 0);
        Debug.Log(color);
    }

    void test()
    {
        RaycastHit hit = new RaycastHit();
        if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))return;

        Texture2D tex = hit.collider.GetComponent<Renderer>().material.mainTexture as Texture2D;

        var pixelUV = hit.textureCoord;
        Debug.Log(hit.textureCoord);
        // textureCoord runs from 0 to 1, so scaling by the texture size gives pixel positions. For
        // example, u 0.25 on a 256-wide texture gives x 64.
        pixelUV.x *= tex.width;
        pixelUV.y *= tex.height;

        int x = (int)Mathf.Floor(pixelUV.x);
        int y = (int)Mathf.Floor(pixelUV.y);

        Debug.Log("Texture Name : " + hit.transform.gameObject.name + ", u=" + pixelUV.x + ", v=" + pixelUV.y + ", w=" + tex.width + ", h=" + tex.height + ", " + tex.GetPixel(x, y));
    }
}
