/*
 * Sets the Rigidbody2D's center of mass to com's local position on enable.
 */
using UnityEngine;

public class CenterOfMass : MonoBehaviour
{
    public Transform com;

    void OnEnable()
    {
        GetComponent<Rigidbody2D>().centerOfMass = com.localPosition;    
    }

}
