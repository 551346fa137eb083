// Stand-in for the Unity engine: the object tree, positions and scale (no rotation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        // Positions leave out the parents' scale: every parent in the scene keeps scale 1.
        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }

        public Vector3 lossyScale
        {
            get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); }
        }

        // Setting the parent keeps the world position.
        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        //------------------------------------------------------------------------------

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            Attach(newParent);
            if (worldPositionStays)
            {
                position = world;
            }
            Engine.Wake(gameObject);
        }

        internal void Attach(Transform newParent)
        {
            if (parentT != null)
            {
                parentT.children.Remove(this);
            }
            parentT = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
        }

        //------------------------------------------------------------------------------

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        //------------------------------------------------------------------------------

        public int GetSiblingIndex()
        {
            // A root gives 0 here. Unity gives its index among the scene's root objects.
            return parentT == null ? 0 : parentT.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // A root has no parent list here, so this throws for it. Unity reorders root objects.
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Min(Math.Max(index, 0), parentT.children.Count), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(parentT.children.Count);
        }

        //------------------------------------------------------------------------------

        // True for the transform itself and for each of its ancestors.
        public bool IsChildOf(Transform ancestor)
        {
            for (Transform tr = this; tr != null; tr = tr.parentT)
            {
                if (tr == ancestor)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
