// Stand-in for UnityEngine (plain stand-in of the engine): Transform, RectTransform, Space.
// Local pose (position, rotation, scale) relative to the parent; world values are computed
// through the parent chain (scale is applied per axis, without shear).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos = Vector3.zero;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        internal Transform() { }

        // ---------------------------------------------------------------- hierarchy

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p != null && p.destroyed)
            {
                p = null;
            }
            if (ReferenceEquals(p, parentTransform))
            {
                return;
            }
            for (Transform t = p; (object)t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot parent a Transform to one of its children.");
                    return;
                }
            }
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            bool wasLive = owner.IsLive;
            if ((object)parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = p;
            if ((object)p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            EngineHost.LiveChanged(owner, wasLive);
            if (!owner.isAsset && root.owner.isAsset)
            {
                // parented into a prefab asset: the moved objects become part of the asset
                EngineHost.MakeAsset(owner);
            }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from List here. Unity throws a
        /// UnityException saying the Transform child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        /// <summary>Child by name, or by a path "a/b/c" (inactive children included).</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (!c.destroyed && c.owner.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if ((object)next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        // ---------------------------------------------------------------- pose

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value.normalized; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position
        {
            get { return (object)parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = (object)parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = ((object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value).normalized; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return (object)parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPos, localRot, localScl);
                return (object)parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
            }
        }

        // ---------------------------------------------------------------- conversions

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
            return (object)parentTransform == null ? v : parentTransform.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = (object)parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRot) * (v - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        private static float Div(float a, float b) { return Math.Abs(b) < 1e-12f ? 0f : a / b; }

        // ---------------------------------------------------------------- motion

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = localRot * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }

        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                localRotation = localRot * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f)
            {
                rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }

        /// <summary>Turns this Transform into a RectTransform with the same pose and place in the hierarchy.</summary>
        internal void ReplaceWithRect()
        {
            Component.constructingOwner = owner;
            RectTransform rt = new RectTransform();
            rt.owner = owner;
            rt.localPos = localPos;
            rt.localRot = localRot;
            rt.localScl = localScl;
            rt.parentTransform = parentTransform;
            rt.children = children;
            foreach (Transform c in children)
            {
                c.parentTransform = rt;
            }
            if ((object)parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = rt;
            }
            owner.components[owner.components.IndexOf(this)] = rt;
            owner.transformComponent = rt;
            children = new List<Transform>();
            parentTransform = null;
            destroyed = true;
        }
    }

    /// <summary>UI transform: anchoredPosition is the local x/y, rect is sizeDelta around the pivot.</summary>
    public sealed class RectTransform : Transform
    {
        internal Vector2 size = new Vector2(100f, 100f);
        internal Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }

        /// <summary>
        /// There are no anchors in this stub, so sizeDelta is always the whole size of the rect. In
        /// Unity, sizeDelta is added to the part of the parent's size that lies between the
        /// anchors, so it equals the size only when the anchors meet.
        /// </summary>
        public Vector2 sizeDelta
        {
            get { return size; }
            set { size = value; }
        }

        public Rect rect
        {
            // Unity works out the rect from the anchors and the parent's rect. Here it is only
            // sizeDelta placed around the pivot, so with the default pivot (0.5, 0.5) and size 100
            // by 100 it gives x = -50, y = -50, width 100, height 100.
            get { return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y); }
        }
    }
}
