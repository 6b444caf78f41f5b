// Stands in for the Unity engine, which can't be had here: the scene's hierarchy and layout.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform _parent;
        private List<Transform> _children = new List<Transform>();


        public int childCount
        {
            get { return _children.Count; }
        }


        public void SetParent(Transform parent)
        {
            _parent?._children.Remove(this);
            _parent = parent;
            _parent?._children.Add(this);
        }


        public Transform GetChild(int index)
        {
            return _children[index];
        }


        /// <summary>
        /// A direct child by its name, or null.
        /// </summary>
        public Transform FindChild(string name)
        {
            return _children.Find(e => e.gameObject.name == name);
        }


        /// <summary>
        /// Instantiate on a Transform here gives a lone copy with no parent or children, still on
        /// the original GameObject; Unity's Instantiate copies the whole object and its children.
        /// </summary>
        internal override Object clone()
        {
            Transform copy = (Transform)base.clone();
            copy._parent = null;
            copy._children = new List<Transform>();
            return copy;
        }
    }


    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
    }


    public struct Vector2
    {
        public float x;
        public float y;


        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }


    public struct Vector3
    {
        public float x;
        public float y;
        public float z;


        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }


    /// <summary>
    /// The device's screen, of a fixed size.
    /// </summary>
    public static class Screen
    {
        /// <summary>
        /// Fixed values in this stub; in Unity, Screen.width and height are read-only properties
        /// giving the actual screen or window size.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }


    public class CanvasGroup : Component
    {
        public float alpha = 1.0f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }


    public class Texture2D : Object
    {
        public static Texture2D whiteTexture = new Texture2D { name = "white" };

        // The downloaded image, which nothing draws here.
        internal byte[] data;
    }


    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }
    }
}
