/*
 * Parses a top-level JSON array by wrapping it as the list field of Wrapper, because JsonUtility
 * only reads objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
public class Utility : MonoBehaviour
{
    public static List<T> ListFromJson<T>(string json)
    {
        Wrapper<T> temp = new Wrapper<T>();
        try
        {
            // For example, [1,2] is read as { "list": [1,2]}.
            temp = JsonUtility.FromJson<Wrapper<T>>("{ \"list\": " + json + "}");
        }
        catch (Exception e)
        {
            throw e;
        }
        return temp.list;
    }

    [Serializable]
    public class Wrapper<T>
    {
        public List<T> list;
    }
}
