// Stand-in for Unity's Transform, RectTransform and RectTransformUtility: a parent's position,
// rotation and scale carry to its children, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;
        Transform p;
        List<Transform> children = new List<Transform>();

        public Transform parent => p;

        public Vector3 localPosition
        {
            get => lp;
            set => lp = value;
        }

        // A zero quaternion turns into identity, as Unity does on assignment.
        public Quaternion localRotation
        {
            get => lr;
            set => lr = Quaternion.Normalize(value);
        }

        public Vector3 localScale
        {
            get => ls;
            set => ls = value;
        }

        public Vector3 position
        {
            get => p == null ? lp : p.TransformPoint(lp);
            set => lp = p == null ? value : p.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => p == null ? lr : p.rotation * lr;
            set => localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * Quaternion.Normalize(value);
        }

        public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        internal List<Transform> Children => children;

        internal Vector3 TransformPoint(Vector3 v)
        {
            Vector3 w = lp + lr * Vector3.Scale(ls, v);
            return p == null ? w : p.TransformPoint(w);
        }

        internal Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 v = Quaternion.Inverse(lr) * ((p == null ? w : p.InverseTransformPoint(w)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        // Keeps the world position, rotation and scale (worldPositionStays). An object put under a
        // prefab becomes part of that asset.
        public void SetParent(Transform parent)
        {
            if (ReferenceEquals(parent, p))
                return;
            bool was = gameObject.activeInHierarchy;
            Vector3 wp = position, wl = lossyScale;
            Quaternion wr = rotation;
            p?.children.Remove(this);
            p = parent;
            parent?.children.Add(this);
            Vector3 s = parent == null ? Vector3.one : parent.lossyScale;
            ls = new Vector3(Div(wl.x, s.x), Div(wl.y, s.y), Div(wl.z, s.z));
            rotation = wr;
            position = wp;
            if (parent != null && parent.gameObject.isAsset)
                Engine.MakeAsset(gameObject);
            gameObject.ActiveChanged(was);
        }

        // Rotates in local space, as Unity's Rotate(eulers).
        public void Rotate(Vector3 eulers)
        {
            localRotation = lr * Quaternion.Euler(eulers);
        }

        // Hands this transform's place in the hierarchy to a replacement (a RectTransform).
        internal void MoveTo(Transform t)
        {
            t.lp = lp;
            t.lr = lr;
            t.ls = ls;
            t.p = p;
            t.children = children;
            foreach (Transform c in children)
                c.p = t;
            if (p != null)
                p.children[p.children.IndexOf(this)] = t;
            go.components[0] = t;
            destroyed = true;
        }

        // Links a fresh clone under its parent without any world-space correction.
        internal void Link(Transform parent)
        {
            p = parent;
            parent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Taken as localPosition in this stub; in Unity it is measured from the anchors' reference
        /// point, so the two differ unless the anchors sit at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Subtracts only the rect's world position and always returns true; Unity also undoes the
        /// rect's rotation and scale and returns false when the point's ray misses the rect's
        /// plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector2 world = cam != null ? (Vector2)cam.ScreenToWorldPoint(screenPoint) : screenPoint;
            localPoint = world - (Vector2)rect.position;
            return true;
        }
    }
}
