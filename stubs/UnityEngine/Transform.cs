// Stands in for the Unity engine's Transform and RectTransform. The game is 2D: a parent's position,
// z rotation and scale carry to its children; x and y angles are kept but turn nothing.
// RectTransform has no layout: anchoredPosition is the local x and y, around a centre pivot.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale of a GameObject, and its place in the hierarchy.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentField;
        internal List<Transform> children = new List<Transform>();
        private Vector3 _localPosition;
        private Vector3 _localEulerAngles;
        private Vector3 _localScale = Vector3.one;

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list in this stub,
        /// where Unity throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        internal Transform root => parentField == null ? this : parentField.root;

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localEulerAngles; set => _localEulerAngles = Normalize(value); }

        public Vector3 position
        {
            get => parentField == null ? _localPosition : parentField.TransformPoint(_localPosition);
            set => _localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
        }

        public Vector3 eulerAngles
        {
            get => parentField == null ? _localEulerAngles : Normalize(parentField.eulerAngles + _localEulerAngles);
            set => localEulerAngles = parentField == null ? value : value - parentField.eulerAngles;
        }

        public Vector3 lossyScale => parentField == null ? _localScale : Vector3.Scale(parentField.lossyScale, _localScale);

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS2D(_localPosition, _localEulerAngles.z, _localScale);
                return parentField == null ? local : parentField.localToWorldMatrix * local;
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = _localPosition + RotateZ(Vector3.Scale(_localScale, point), _localEulerAngles.z);
            return parentField == null ? p : parentField.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = RotateZ((parentField == null ? point : parentField.InverseTransformPoint(point)) - _localPosition, -_localEulerAngles.z);
            return Divide(p, _localScale);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        // With worldPositionStays the world position, rotation and scale are kept.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            for (var t = parent; t != null; t = t.parentField)
            {
                if (ReferenceEquals(t, this)) return;
            }
            if (ReferenceEquals(parent, parentField)) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 worldPosition = position, worldAngles = eulerAngles, worldScale = lossyScale;
            Attach(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                eulerAngles = worldAngles;
                _localScale = Divide(worldScale, parent == null ? Vector3.one : parent.lossyScale);
            }
            Engine.ActivityChanged(gameObject, wasActive);
        }

        // Links into the hierarchy with no other change.
        internal void Attach(Transform parent)
        {
            if (parentField != null) Engine.RemoveReference(parentField.children, this);
            parentField = parent;
            parent?.children.Add(this);
        }

        internal virtual void CopyLocalTo(Transform other)
        {
            other._localPosition = _localPosition;
            other._localEulerAngles = _localEulerAngles;
            other._localScale = _localScale;
        }

        // Takes the place of another transform of the same GameObject.
        internal void TakeOver(Transform old)
        {
            old.CopyLocalTo(this);
            parentField = old.parentField;
            if (parentField != null) parentField.children[parentField.children.IndexOf(old)] = this;
            children = old.children;
            children.ForEach(child => child.parentField = this);
        }

        // Each angle into [0, 360), as Unity reports them.
        private static Vector3 Normalize(Vector3 angles) => new Vector3(Normalize(angles.x), Normalize(angles.y), Normalize(angles.z));

        private static float Normalize(float degrees)
        {
            float a = degrees % 360f + 0f;
            if (a < 0f) a += 360f;
            return a >= 360f ? a - 360f : a;
        }

        private static Vector3 RotateZ(Vector3 v, float degrees)
        {
            if (degrees == 0f) return v;
            double radians = degrees * Math.PI / 180.0, cos = Math.Cos(radians), sin = Math.Sin(radians);
            return new Vector3((float)(v.x * cos - v.y * sin), (float)(v.x * sin + v.y * cos), v.z);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
    }

    /// <summary>
    /// A UI transform: anchoredPosition is the local x and y; sizeDelta the size around a centre pivot.
    /// </summary>
    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }

        public Vector2 offsetMin
        {
            get => anchoredPosition - sizeDelta * 0.5f;
            set => SetOffsets(value, offsetMax);
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + sizeDelta * 0.5f;
            set => SetOffsets(offsetMin, value);
        }

        private void SetOffsets(Vector2 min, Vector2 max)
        {
            sizeDelta = max - min;
            anchoredPosition = (max + min) * 0.5f;
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);

        internal override void CopyLocalTo(Transform other)
        {
            base.CopyLocalTo(other);
            if (other is RectTransform rect) rect.sizeDelta = sizeDelta;
        }
    }
}
