/*
 * Declares an empty scene component with no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Initialize_15_EquipSelect : MonoBehaviour {

}
