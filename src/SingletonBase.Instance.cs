/*
 * Lazily finds and caches a scene object of type Type; while none is found, every access searches
 * again.
 */
using UnityEngine;

public partial class SingletonBase<Type>
{
    public static Type Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (Type)FindObjectOfType(typeof(Type));
            }

            return _instance;
        }
    }
}
