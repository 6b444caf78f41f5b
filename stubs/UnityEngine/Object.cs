// Stands in for the Unity engine, which can't be had here: its scene objects, written from what
// src/ calls. It renders nothing.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        private bool _destroyed;


        /// <summary>
        /// A destroyed object can't be read, as in the engine.
        /// </summary>
        public string name
        {
            get { return _destroyed ? throw new System.InvalidOperationException("The " + GetType().Name + " has been destroyed") : _name; }
            set { _name = value; }
        }


        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)original.clone();
        }


        public static void Destroy(Object obj)
        {
            obj.destroy();
        }


        public static void DestroyImmediate(Object obj)
        {
            obj.destroy();
        }


        internal virtual Object clone()
        {
            return (Object)MemberwiseClone();
        }


        internal virtual void destroy()
        {
            _destroyed = true;
        }
    }


    public class GameObject : Object
    {
        private List<Component> _components = new List<Component>();


        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
        }


        public Transform transform { get; private set; }


        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            _components.Add(component);
            return component;
        }


        public T GetComponent<T>() where T : Component
        {
            foreach(var e in _components)
            {
                if(e is T found)
                {
                    return found;
                }
            }

            return null;
        }


        /// <summary>
        /// Calls the named method, public or not, on every behaviour of this object, as the engine
        /// calls Start.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach(var e in _components)
            {
                e.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(e, null);
            }
        }


        /// <summary>
        /// Copies the components and, through the copied transform, the children.
        /// </summary>
        internal override Object clone()
        {
            GameObject copy = (GameObject)base.clone();
            copy._components = new List<Component>();

            foreach(var e in _components)
            {
                Component component = (Component)e.clone();
                component.gameObject = copy;
                copy._components.Add(component);
            }

            copy.transform = copy.GetComponent<Transform>();

            for(int i = 0; i < transform.childCount; ++i)
            {
                ((GameObject)transform.GetChild(i).gameObject.clone()).transform.SetParent(copy.transform);
            }

            return copy;
        }


        internal override void destroy()
        {
            base.destroy();
            transform.SetParent(null);

            UI.Toggle toggle = GetComponent<UI.Toggle>();
            if(toggle != null)
            {
                toggle.group = null;
            }
        }
    }


    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }


        public Transform transform
        {
            get { return gameObject.transform; }
        }


        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }


        /// <summary>
        /// This object first, then its children, depth first.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();

            for(int i = 0; found == null && i < transform.childCount; ++i)
            {
                found = transform.GetChild(i).GetComponentInChildren<T>();
            }

            return found;
        }
    }


    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine to its end at once; what it yields (a WWW) is already finished.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            while(routine.MoveNext())
            {
            }
        }


        /// <summary>
        /// Nothing is left to stop, since every routine has run to its end.
        /// </summary>
        public void StopAllCoroutines()
        {
        }
    }
}
