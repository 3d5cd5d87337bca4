/*
 * Holds a player GameObject reference and a static instance field.
 */
using UnityEngine;

public class Data : MonoBehaviour
{
    public GameObject player;

    public static readonly Data instance = new Data();
}
