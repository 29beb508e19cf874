using UnityEngine;

namespace Core
{
    /// <summary>
    /// One T for the whole run, made on first use on a GameObject named _sm_dont_&lt;Type&gt; that is
    /// kept across scenes.
    /// </summary>
    public class PersistentSingleton<T> : MonoBehaviour where T : PersistentSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("_sm_dont_" + typeof(T).Name);
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
                return instance;
            }
        }

        public virtual void clearInfo()
        {
        }
    }
}
