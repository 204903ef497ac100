// Stands in for Unity's GameObject, Component, Behaviour, Transform and RectTransform: hierarchy, sibling order, active state, components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        string objectName;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            objectName = name;
            live.Add(this);
            // Every GameObject gets a RectTransform here, whereas a new GameObject in Unity has a
            // plain Transform.
            RectTransform t = new RectTransform();
            t.gameObject = this;
            components.Add(t);
        }

        public override string name { get { return objectName; } set { objectName = value; } }
        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentValue)
                {
                    if (!t.gameObject.activeSelfValue) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            Lifecycle.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = AttachNew(type);
            Lifecycle.Added(c);
            return c;
        }

        internal Component AttachNew(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed) return (T)(object)c;
            }
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        internal override void DestroyNow()
        {
            Lifecycle.Destroying(this);
            Transform p = transform.parentValue;
            if (p != null) p.children.Remove(transform);
            transform.parentValue = null;
            DestroyTree();
        }

        void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component c in components.ToArray()) c.Release();
            components.Clear();
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;

        protected Component()
        {
            live.Add(this);
        }

        public GameObject gameObject { get { return gameObjectValue; } internal set { gameObjectValue = value; } }
        public Transform transform { get { return gameObjectValue.transform; } }
        public override string name { get { return gameObjectValue.name; } set { gameObjectValue.name = value; } }

        public T GetComponent<T>()
        {
            return gameObjectValue.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObjectValue.GetComponentInChildren<T>(includeInactive);
        }

        internal void Release()
        {
            Lifecycle.Released(this);
            base.DestroyNow();
        }

        internal override void DestroyNow()
        {
            // Destroying a Transform destroys its whole GameObject here; Unity refuses to destroy
            // a Transform and logs an error instead.
            if (this is Transform)
            {
                gameObjectValue.DestroyNow();
                return;
            }
            if (this is Behaviour) Lifecycle.Disabling((Behaviour)this);
            gameObjectValue.components.Remove(this);
            Release();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (value) Lifecycle.Enabling(this); else Lifecycle.Disabling(this);
            }
        }

        internal bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
    }

    public class Transform : Component
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        internal Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            // World position is the parent's position plus the local offset, leaving out the
            // parent's rotation and scale, which Unity applies.
            get { return parentValue == null ? localPosition : parentValue.position + localPosition; }
            set { localPosition = parentValue == null ? value : value - parentValue.position; }
        }

        public Vector3 eulerAngles
        {
            // Angles are added axis by axis here; Unity composes the rotations, so results differ
            // once more than one axis is turned.
            get { return parentValue == null ? localEulerAngles : parentValue.eulerAngles + localEulerAngles; }
            set { localEulerAngles = parentValue == null ? value : value - parentValue.eulerAngles; }
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Transform parent { get { return parentValue; } set { SetParent(value); } }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentValue != null) t = t.parentValue;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue) return;
            bool was = gameObject.activeInHierarchy;
            Vector3 world = position;
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = p;
            if (p != null) p.children.Add(this);
            // Only the world position is kept here; in Unity, worldPositionStays also keeps the
            // world rotation and scale.
            if (worldPositionStays) position = world;
            Lifecycle.ActiveChanged(gameObject, was);
        }

        public void SetSiblingIndex(int index)
        {
            // A root object is left where it is here; Unity reorders root objects within their
            // scene.
            if (parentValue == null) return;
            List<Transform> list = parentValue.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        internal virtual void CopyTo(Transform t)
        {
            t.localPosition = localPosition;
            t.localScale = localScale;
            t.localEulerAngles = localEulerAngles;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }

        public Rect rect
        {
            // The size comes from sizeDelta alone and anchors are ignored; in Unity, sizeDelta
            // equals the size only when the anchors coincide.
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        internal override void CopyTo(Transform t)
        {
            base.CopyTo(t);
            RectTransform r = t as RectTransform;
            if (r == null) return;
            r.sizeDelta = sizeDelta;
            r.pivot = pivot;
            r.offsetMin = offsetMin;
        }
    }
}
