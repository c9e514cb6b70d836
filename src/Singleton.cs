/*
 * Generic base that gives each MonoBehaviour subclass T one instance, found or created on first
 * access and cached in a static field per T.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T:Singleton<T>
{
    private static T instance;
    
    public static T Instance
	{
        get {
            if (instance == null) {
                // Exactly one live object is adopted and its GameObject renamed to the type name;
                // duplicates are all destroyed and, like the no-object case, replaced by a new
                // GameObject carrying T.
                T[] objects = FindObjectsOfType(typeof(T)) as T[];
                if (objects.Length > 0)
				{
                    if (objects.Length == 1)
					{
                        instance = objects[0];
                        instance.gameObject.name = typeof(T).Name;
                        return instance;
                    } 
					else 
					{
                        Debug.LogError("Class " + typeof(T).Name +" exists multiple times in violation of singleton pattern. Destroying all copies");
                        for (int i = 0; i < objects.Length; i++)
						{
                            Destroy(objects[i].gameObject);
                        }
                    }
                }
                var go = new GameObject(typeof(T).Name, typeof(T));
                instance = go.GetComponent<T>();
            }
            return instance;
        }

        set { Singleton<T>.instance = value; }
    }
}
