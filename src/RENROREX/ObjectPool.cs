/*
 * Keeps a fixed set of Unity objects in a first-in, first-out queue so callers take one with
 * Acquire and hand it back with Release instead of instantiating new ones. The template
 * constructor clones the template numObjects times, keeps the clones alive across scene loads and
 * records them so Dispose can destroy them. The GameObject subclass makes its own clones, switches
 * them off, and on Acquire places them and switches them back on.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using UnityEngine;

#endregion

namespace RENROREX
{
    public class ObjectPool<T> : IDisposable where T : UnityEngine.Object
    {
        /// <summary>
        /// Filled only by the template constructor; with the count-only constructor it stays null
        /// and Dispose returns at once.
        /// </summary>
        private T[] allocatedObjects;
        private Queue<T> pool;
        private int numObjects;

        public ObjectPool(int numObjects)
        {
            // The count only sets the queue's starting capacity, so this pool is empty until
            // objects are released into it.
            pool = new Queue<T>(numObjects);
        }

        public ObjectPool(T templateObject, int numObjects)
            : this(numObjects)
        {
            allocatedObjects = new T[numObjects];
            for (int i = 0; i < numObjects; i++)
            {
                var obj = UnityEngine.Object.Instantiate(templateObject) as T;
                UnityEngine.Object.DontDestroyOnLoad(obj);
                allocatedObjects[i] = obj;
                pool.Enqueue(obj);
            }
        }

        public T Acquire()
        {
            // An empty pool returns null instead of making a new object.
            if (pool.Count > 0)
                return pool.Dequeue();

            return null;
        }

        public void Release(T t)
        {
            pool.Enqueue(t);
        }

        public void Dispose()
        {
            if (allocatedObjects == null)
                return;

            for (int i = 0; i < allocatedObjects.Length; i++)
            {
                UnityEngine.Object.Destroy(allocatedObjects[i]);
            }
        }
    }

    public class GameObjectPool : ObjectPool<GameObject>
    {
        public GameObjectPool(int numObjects) : base(numObjects)
        {}

        public GameObjectPool(GameObject templateObject, int numObjects) : base(numObjects)
        {
            for (int i = 0; i < numObjects; i++)
            {
                var obj = UnityEngine.Object.Instantiate(templateObject) as GameObject;
                // Clones start inactive and are switched on again when acquired.
                obj.SetActive(false);
                base.Release(obj);
            }
        }

        public GameObject Acquire(Transform parent)
        {
            var obj = base.Acquire();
            obj.transform.parent = parent;
            obj.SetActive(true);
            return obj;
        }

        public GameObject Acquire(GameObject parent)
        {
            return Acquire(parent.transform);
        }

        public GameObject Acquire(Vector3 pos, Quaternion rotation)
        {
            var obj = base.Acquire();
            obj.transform.position = pos;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
            return obj;
        }
    }
}
