/*
 * Passes trigger entry on a damage collider to the parent's Player.
 */
using UnityEngine;

public class HurtBox : MonoBehaviour
{
    public GameObject parent;

    void OnTriggerEnter2D(Collider2D col)
    {
        parent.GetComponent<Player>().OnTriggerEnter2D_HurtBox(col);
    }
}
