// Stand-in for Unity's Animator and its controller asset: records the state played; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    /// <summary>
    /// Play records the state. A played state's length comes from
    /// stateLengths (seconds, by state name), else defaultStateLength; it is 0 before any Play.
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public string state;
        public Dictionary<string, float> stateLengths = new Dictionary<string, float>();
        public float defaultStateLength = 1f;

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            if (state != null)
            {
                float length;
                info.length = stateLengths.TryGetValue(state, out length) ? length : defaultStateLength;
            }
            return info;
        }
    }
}
