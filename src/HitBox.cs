/*
 * Relay on an attack collider: each 2D trigger event goes to the Player component on parent, which
 * must exist.
 */
using UnityEngine;

public class HitBox : MonoBehaviour
{
    public GameObject parent;

    void OnTriggerEnter2D(Collider2D col)
    {
        parent.GetComponent<Player>().OnTriggerEnter2D_HitBox(col);
    }

    void OnTriggerStay2D(Collider2D col)
    {
        parent.GetComponent<Player>().OnTriggerStay2D_HitBox(col);
    }

    void OnTriggerExit2D(Collider2D col)
    {
        parent.GetComponent<Player>().OnTriggerExit2D_HitBox(col);
    }

}
