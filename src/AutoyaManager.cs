/*
 * Declares an empty scene singleton that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoyaManager : SingletonMonoBehaviour<AutoyaManager>
{

}
