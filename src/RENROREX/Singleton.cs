/*
 * Two lazy singletons: a plain class built with new on first access, and a MonoBehaviour that on
 * first access creates a persistent host GameObject and adds itself to it.
 */
#region Using Directives

using UnityEngine;

#endregion

namespace RENROREX
{
    public class Singleton<T> where T : new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }
    }

    public class BehaviourSingleton<T> : MonoBehaviour where T : BehaviourSingleton<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // Unity's == treats a destroyed component as null, so a destroyed instance is
                // replaced by a new host.
                if (_instance == null)
                {
                    var go = new GameObject("Singleton_" + typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
                return _instance;
            }
        }
    }
}
