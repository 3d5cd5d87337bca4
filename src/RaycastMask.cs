/*
 * Lets UI raycasts hit only where the Image's sprite pixel has alpha above zero. The screen point
 * is converted to rect coordinates measured from the bottom-left, mapped to a texel inside the
 * sprite's texture area and then tested. If the texture can't be read, an error is logged, this
 * component is removed and the hit is rejected.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{

    private Image _image;
    private Sprite _sprite;

    private void Start()
    {
        _image = this.GetComponent<Image>();
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        _sprite = _image.sprite;
        RectTransform t = (RectTransform)transform;
        Vector2 lp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
                            (RectTransform)transform, sp, eventCamera, out lp
                        );
        // Local points are relative to the pivot, so adding pivot times size moves the origin to
        // the bottom-left. For example, pivot 0.5 and width 200 turn lp.x -40 into 60.
        Vector2 p = new Vector2(lp.x + t.pivot.x * t.rect.width, lp.y + t.pivot.y * t.rect.height);

        Rect textureRect = _sprite.textureRect;
        Rect maskRect = t.rect;
        int x = 0, y = 0;
        switch (_image.type)
        {
            // マスクがSimpleの場合のテクスチャの参照位置を求める
            case Image.Type.Simple:
            // Tiled, Filled and any other types use the same stretched mapping as Simple.
            default:
                // Scales linearly across the rect. For example, a 100-wide texture area at x 0
                // with a 200-wide rect and p.x 60 gives texel 30.
                x = Mathf.FloorToInt(textureRect.x + textureRect.width * p.x / maskRect.width);
                y = Mathf.FloorToInt(textureRect.y + textureRect.height * p.y / maskRect.height);
                break;

            // マスクが9Slicedの場合のテクスチャの参照位置を求める
            case Image.Type.Sliced:
                Vector4 bd = _sprite.border;
                // Points inside the left or right border map one to one onto texels, and the
                // middle stretches between the borders, so the corners keep their own pixels.
                if (p.x < bd.x)
                    x = Mathf.FloorToInt(textureRect.x + p.x);
                else if (p.x > maskRect.width - bd.z)
                    x = Mathf.FloorToInt(textureRect.x + textureRect.width - (maskRect.width - p.x));
                else
                    x = Mathf.FloorToInt(textureRect.x + bd.x + (p.x - bd.x) / (maskRect.width - bd.x - bd.z) * (textureRect.width - bd.x - bd.z));

                // The vertical mapping works the same way, using the bottom border y and the top
                // border w.
                if (p.y < bd.y)
                    y = Mathf.FloorToInt(textureRect.y + p.y);
                else if (p.y > maskRect.height - bd.w)
                    y = Mathf.FloorToInt(textureRect.y + textureRect.height - (maskRect.height - p.y));
                else
                    y = Mathf.FloorToInt(textureRect.y + bd.y + (p.y - bd.y) / (maskRect.height - bd.y - bd.w) * (textureRect.height - bd.y - bd.w));
                break;
        }

        try
        {
            return _sprite.texture.GetPixel(x, y).a > 0;
        }
        catch (UnityException)
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            Destroy(this);
            return false;
        }
    }
}
