// Stand-in for UnityEngine (plain stand-in of the engine): Animator, AnimatorStateInfo, Animation (state recorded, nothing animated).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string name) { m_Name = name; }

        public bool IsName(string name) { return m_Name == name; }
    }

    /// <summary>Records the state last played on each layer.</summary>
    public class Animator : Behaviour
    {
        private string[] m_States = new string[8];

        public void Play(string stateName, int layer = -1)
        {
            string[] states = (string[])m_States.Clone();
            states[layer < 0 ? 0 : layer] = stateName;
            m_States = states;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_States[layerIndex]);
        }
    }

    /// <summary>Legacy animation: records which clip plays; it plays until stopped.</summary>
    public class Animation : Behaviour
    {
        private string m_Playing;

        public bool isPlaying { get { return m_Playing != null; } }

        public bool Play(string animation)
        {
            m_Playing = animation;
            return true;
        }

        public bool IsPlaying(string name) { return m_Playing == name; }

        public void Stop() { m_Playing = null; }

        /// <summary>Clip times are not kept, so there is nothing to reset.</summary>
        public void Rewind() { }
    }
}
