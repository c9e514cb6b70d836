// Stand-in for the Unity engine: Transform (parent and children, world and local position, rotation
// and scale) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        Vector3 localPos, localScl = Vector3.one;
        Quaternion localRot = Quaternion.identity;
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        internal void CopyTo(Transform t)
        {
            t.localPos = localPos; t.localRot = localRot; t.localScl = localScl;
            t.parentT = parentT; t.children = children;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = t;
            foreach (var c in children) c.parentT = t;
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = Normal(value); }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);
        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? Normal(value) : Quaternion.Inverse(parentT.rotation) * Normal(value);
        }
        /// <summary>
        /// Read-only in this stub, where Unity's eulerAngles can also be set to rotate the
        /// transform.
        /// </summary>
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 right => rotation * Vector3.right;

        static Quaternion Normal(Quaternion q)
        {
            float n = (float)System.Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n < 1e-6f ? Quaternion.identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRot * q;
            else rotation = q * rotation;
        }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root => parentT == null ? this : parentT.root;
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == parentT) return;
            Vector3 pos = position; Quaternion rot = rotation;
            if (parentT != null) parentT.children.Remove(this);
            else Host.roots.Remove(gameObject);
            parentT = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.asset) Host.roots.Add(gameObject);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.Find(c => c.name == part)) == null) return null;
            return t;
        }
        public Transform FindChild(string path) => Find(path);
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Plain fields with no effect, so setting anchors or offsets here moves nothing, unlike
        /// Unity, where they drive the layout of the rectangle against its parent.
        /// </summary>
        public Vector2 anchorMin, anchorMax, offsetMin, offsetMax;
    }
}
