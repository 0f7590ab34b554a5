using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Inactive copies of a template kept under a parent; an object is back in the pool once it is
    /// deactivated.
    /// </summary>
    public class DynamicGameObjectPool
    {
        private GameObject _prefab;
        private int _growBy;
        private Transform _parent;
        private List<GameObject> _objects = new List<GameObject>();

        public DynamicGameObjectPool(GameObject prefab, int initialCount, int growBy, Transform parent)
        {
            _prefab = prefab;
            _growBy = growBy;
            _parent = parent;
            Grow(initialCount);
        }

        private void Grow(int count)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject obj = Object.Instantiate(_prefab, _parent);
                obj.SetActive(false);
                _objects.Add(obj);
            }
        }

        /// <summary>
        /// Returns an active object, growing the pool when every object is in use.
        /// </summary>
        public GameObject AcquireObject()
        {
            _objects.RemoveAll(o => o == null);
            GameObject free = _objects.Find(o => !o.activeSelf);
            if (free == null)
            {
                Grow(Mathf.Max(1, _growBy));
                free = _objects[_objects.Count - 1];
            }
            free.SetActive(true);
            return free;
        }
    }
}
