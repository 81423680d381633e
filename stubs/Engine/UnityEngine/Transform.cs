// Stand-in for UnityEngine.Transform: not Unity. Position is the parent's position plus the local
// one; rotation and scale are kept as set, not composed down the hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 eulerAngles;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.position + localPosition;
            set => localPosition = parentValue == null ? value : value - parentValue.position;
        }

        public Transform parent
        {
            get => parentValue;
            set => SetParent(value);
        }

        public int childCount => children.Count;

        /// <summary>
        /// An index outside the children gives ArgumentOutOfRangeException here, where Unity throws
        /// a UnityException about the child being out of bounds.
        /// </summary>
        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Keeps the world position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            SetParentLocal(newParent);
            position = world;
            gameObject.UpdateActivation();
        }

        internal void SetParentLocal(Transform newParent)
        {
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
        }

        public void DetachChildren()
        {
            foreach (Transform child in children.ToArray())
            {
                child.SetParent(null);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }
}
