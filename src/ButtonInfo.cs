/*
 * Derives a button's overall index by stripping scroll_node's shared prefixes from its own name
 * and its parent's name, then parsing what is left as integers.
 */
using UnityEngine;

public class ButtonInfo : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public int GetButtonNumber()
    {
        GameObject parent = gameObject.transform.parent.gameObject;
        string parent_name = parent.name.Replace(scroll_node.PARENT_COMMON_NAME, "");
        string child_name = gameObject.name;
        child_name = child_name.Replace(scroll_node.CHAR_COMMON_NAME, "");

        // Four buttons per parent row, plus a page offset. For example, parent 2, child 3 and
        // GetCount() 1 give 11 + MAX_BUTTON_NUM.
        return int.Parse(parent_name) * 4 + int.Parse(child_name) + parent.GetComponent<scroll_node>().GetCount()*Pictures.MAX_BUTTON_NUM;
    }
}
