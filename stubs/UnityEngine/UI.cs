// Stands in for the Unity engine, which can't be had here: the UI components that src/ uses. They
// draw nothing; a tap is whatever sets isOn or invokes onClick.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
    }


    public class RawImage : Component
    {
        public Texture2D texture;
    }


    public class CanvasScaler : Component
    {
        public Vector2 referenceResolution;
    }


    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();


        internal override Object clone()
        {
            Button copy = (Button)base.clone();
            copy.onClick = new UnityEvent();
            return copy;
        }
    }


    public class ToggleGroup : Component
    {
        internal List<Toggle> toggles = new List<Toggle>();


        public bool AnyTogglesOn()
        {
            return toggles.Any(e => e.isOn);
        }


        public IEnumerable<Toggle> ActiveToggles()
        {
            return toggles.Where(e => e.isOn);
        }
    }


    public class Toggle : Component
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        private bool _isOn;
        private ToggleGroup _group;


        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                _group?.toggles.Remove(this);
                _group = value;
                _group?.toggles.Add(this);
            }
        }


        /// <summary>
        /// Raises onValueChanged only on a change. Turning on a grouped toggle first turns the
        /// group's others off, each raising its own event, while this one already reads as on.
        /// </summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if(_isOn == value)
                {
                    return;
                }

                _isOn = value;

                if(_isOn && _group != null)
                {
                    foreach(var e in _group.ActiveToggles().ToArray())
                    {
                        if(e != this)
                        {
                            e.isOn = false;
                        }
                    }
                }

                onValueChanged.Invoke(_isOn);
            }
        }


        internal override Object clone()
        {
            Toggle copy = (Toggle)base.clone();
            copy.onValueChanged = new UnityEvent<bool>();
            copy.group = _group;
            return copy;
        }
    }
}
