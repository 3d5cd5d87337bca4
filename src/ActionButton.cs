/*
 * Each Action call finds the face model by its clone name and fires that model's Animator Attack
 * trigger.
 */
using UnityEngine;

public class ActionButton : MonoBehaviour
{
    private const string objName = "human006h4_face001(Clone)";
    Animator anim;
    // Use this for initialization
    void Start()
    {
       
    }

    public void Action()
    {
        anim = GameObject.Find(objName).GetComponent<Animator>();

        anim.SetTrigger("Attack");
    }
}
