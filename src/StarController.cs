/*
 * Writes the stored star count into the StarText child once at start, with no later refresh.
 */
using UnityEngine;
using TMPro;

public class StarController : MonoBehaviour
{
    TextMeshProUGUI StarText;
    void Start()
    {
        StarText = transform.Find("StarText").GetComponent<TextMeshProUGUI>();
        StarText.text = GameData.UserData.StarCount.ToString();
    }
    void Update()
    {
    }

}
