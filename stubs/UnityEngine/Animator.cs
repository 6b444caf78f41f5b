// Stands in for the Unity engine, which can't be had here: an animator that plays no frames. Which
// state a clip ends in is the scene's data.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Component
    {
        // Scene data: the state that each clip ends in.
        public Dictionary<string, string> EndStates = new Dictionary<string, string>();

        private string _state = string.Empty;


        public void Play(string stateName)
        {
            _state = stateName;
        }


        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_state);
        }


        /// <summary>
        /// A frame passing: a clip that is playing has finished and moves on to its end state.
        /// </summary>
        public void Update(float deltaTime)
        {
            string endState;
            if(EndStates.TryGetValue(_state, out endState))
            {
                _state = endState;
            }
        }
    }


    public struct AnimatorStateInfo
    {
        private string _name;


        public AnimatorStateInfo(string name)
        {
            _name = name;
        }


        public bool IsName(string name)
        {
            return _name == name;
        }
    }
}
