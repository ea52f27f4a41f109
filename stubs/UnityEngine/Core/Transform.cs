// Stand-in for UnityEngine.Transform and RectTransform: the parent/child tree and local/world
// position, rotation and scale with real Vector3/Quaternion maths. Nothing is laid out.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stores only local position, rotation and scale. World position, rotation and lossy scale are
    /// worked out on every read by walking up through the parents, and the world setters convert a
    /// value back through the parent. SetParent reads the world values first, relinks, then
    /// restores them when worldPositionStays is set, dividing the scale by the new parent's lossy
    /// scale.
    /// </summary>
    public enum Space
    {
        World,
        Self,
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] internal Vector3 localPositionField = Vector3.zero;
        [NonSerialized] internal Quaternion localRotationField = Quaternion.identity;
        [NonSerialized] internal Vector3 localScaleField = Vector3.one;

        public Vector3 localPosition
        {
            get => localPositionField;
            set => localPositionField = value;
        }

        public Quaternion localRotation
        {
            get => localRotationField;
            set => localRotationField = value;
        }

        public Vector3 localScale
        {
            get => localScaleField;
            set => localScaleField = value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotationField.eulerAngles;
            set => localRotationField = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => parentField != null ? parentField.TransformPoint(localPositionField) : localPositionField;
            set => localPositionField = parentField != null ? parentField.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => parentField != null ? parentField.rotation * localRotationField : localRotationField;
            set => localRotationField = parentField != null ? Quaternion.Inverse(parentField.rotation) * value : value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 lossyScale => parentField != null ? Vector3.Scale(parentField.lossyScale, localScaleField) : localScaleField;

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public Transform parent => parentField;

        public Transform root => parentField != null ? parentField.root : this;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentField)
            {
                if (t == p) return true;
            }
            return false;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentField == null) return;
            parentField.children.Remove(this);
            parentField.children.Insert(Mathf.Clamp(index, 0, parentField.children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentField) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (wasActive && p != null && !p.gameObject.activeInHierarchy)
            {
                Engine.Deactivate(gameObject);
            }
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScaleField = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (!wasActive && gameObject.activeInHierarchy)
            {
                Engine.Activate(gameObject);
            }
        }

        static float Div(float a, float b) => b == 0f ? a : a / b;

        internal void SetParentRaw(Transform p)
        {
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
        }

        public void SetPositionAndRotation(Vector3 pos, Quaternion rot)
        {
            position = pos;
            rotation = rot;
        }

        public void SetLocalPositionAndRotation(Vector3 pos, Quaternion rot)
        {
            localPositionField = pos;
            localRotationField = rot;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = localPositionField + localRotationField * Vector3.Scale(localScaleField, p);
            return parentField != null ? parentField.TransformPoint(r) : r;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 lp = parentField != null ? parentField.InverseTransformPoint(p) : p;
            Vector3 d = Quaternion.Inverse(localRotationField) * (lp - localPositionField);
            return new Vector3(Div(d.x, localScaleField.x), Div(d.y, localScaleField.y), Div(d.z, localScaleField.z));
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);

        public void Rotate(Vector3 axis, float angle, Space relativeTo) => Rotate(Quaternion.AngleAxis(angle, axis), relativeTo);

        public void Rotate(Vector3 eulers, Space relativeTo) => Rotate(Quaternion.Euler(eulers), relativeTo);

        void Rotate(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotationField = localRotationField * q;
            else rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// anchoredPosition is a plain field here and moves nothing, unlike Unity, where setting it
        /// moves the transform's local position.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>
        /// The rect comes from sizeDelta alone and is centred on the origin. Unity's rect also
        /// depends on the pivot and anchors, and matches this only for a centred pivot with both
        /// anchors at one point.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);

        // Corners of the rect in world space, clockwise from bottom left; nothing is laid out, so
        // the rect sits at the transform's position.
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }
    }
}
