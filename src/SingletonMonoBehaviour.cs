/*
 * Generic base that keeps one live instance of each derived component type T, either found lazily
 * or claimed in Awake.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour
         where T : SingletonMonoBehaviour<T>
{
    // singleton instance
    private static T instance;
    
    // instance property
    public static T Instance
    {
        get
        {
            if( instance == null )
            {
                // Falls back to a scene search when no instance has registered yet. If none
                // exists, it logs an error and still returns null.
                instance = (T)FindObjectOfType( typeof( T ) );
                
                if( instance == null )
                {
                    Debug.LogError( typeof( T ) + " is nothing" );
                }
            }
            return instance;
        }
    }

    // Awake
    protected void Awake()
    {
        CheckInstance();
    }
    
    // is instance existent
    protected bool CheckInstance()
    {
        if( instance == null )
        {
            Debug.Log( "Singleton: " + this.name );
            instance = (T)this;
            return true;
        }
        else if( Instance == this )
        {
            return true;
        }
        // A second copy destroys its whole GameObject, so the first registered one survives.
        Destroy( this.gameObject );
        return false;
    }
}
