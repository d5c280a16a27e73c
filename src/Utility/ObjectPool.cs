using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utility
{
    /// <summary>
    /// Hands out instances of the prefabs it holds, by prefab name, and takes them back for reuse.
    /// It sits in the Master scene; pooled instances that lived in an unloaded scene are destroyed
    /// with it and are skipped.
    /// </summary>
    public class ObjectPool : MonoBehaviour
    {
        /// <summary>
        /// Inactive templates, looked up by their name.
        /// </summary>
        [SerializeField]
        private GameObject[] prefabs;

        private static ObjectPool instance;

        /// <summary>
        /// Pooled (inactive) instances of each type, and the type of every instance this pool made.
        /// </summary>
        private readonly Dictionary<string, List<GameObject>> pooled = new Dictionary<string, List<GameObject>>();
        private readonly Dictionary<GameObject, string> typeOfInstance = new Dictionary<GameObject, string>();

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Returns an active instance of the named prefab, parented (null puts it at the root) and
        /// placed as given. Its Awake/OnEnable have run by the time it is returned. An unknown or
        /// empty name logs an error and returns null.
        /// </summary>
        public static GameObject GetObjectForType(string objectType, Transform parent = null, Vector3? position = null, Quaternion? rotation = null)
        {
            GameObject obj = instance.TakeOrCreate(objectType);
            if (obj == null)
            {
                Debug.LogError("ObjectPool has no prefab named '" + objectType + "'");
                return null;
            }

            obj.transform.parent = parent;
            if (position.HasValue)
            {
                obj.transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                obj.transform.rotation = rotation.Value;
            }
            obj.SetActive(true);
            return obj;
        }

        /// <summary>
        /// Deactivates the object and keeps it for reuse. Pooling it again is harmless; an object
        /// the pool did not make is only deactivated.
        /// </summary>
        public static void PoolObject(GameObject obj)
        {
            obj.SetActive(false);

            string objectType;
            if (instance.typeOfInstance.TryGetValue(obj, out objectType))
            {
                List<GameObject> list = instance.pooled[objectType];
                if (!list.Contains(obj))
                {
                    list.Add(obj);
                }
            }
        }

        private GameObject TakeOrCreate(string objectType)
        {
            List<GameObject> list;
            if (!string.IsNullOrEmpty(objectType) && pooled.TryGetValue(objectType, out list))
            {
                while (list.Count > 0)
                {
                    GameObject obj = list[list.Count - 1];
                    list.RemoveAt(list.Count - 1);
                    // Destroyed instances (their scene was unloaded) and instances switched back on
                    // by something else are dropped from the pool.
                    if (obj != null && !obj.activeSelf)
                    {
                        return obj;
                    }
                }
            }

            GameObject prefab = FindPrefab(objectType);
            if (prefab == null)
            {
                return null;
            }

            // The template is inactive, so the clone stays inactive until it is placed.
            GameObject clone = Instantiate(prefab);
            typeOfInstance[clone] = objectType;
            if (!pooled.ContainsKey(objectType))
            {
                pooled[objectType] = new List<GameObject>();
            }
            return clone;
        }

        private GameObject FindPrefab(string objectType)
        {
            if (string.IsNullOrEmpty(objectType))
            {
                return null;
            }
            foreach (GameObject prefab in prefabs)
            {
                if (prefab.name == objectType)
                {
                    return prefab;
                }
            }
            return null;
        }
    }
}
