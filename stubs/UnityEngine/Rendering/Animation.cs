// Stand-in for UnityEngine (plain stand-in of the engine): Animator, Animation (state recorded, nothing animated).
namespace UnityEngine
{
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
    }

    /// <summary>Legacy animation: nothing is animated here.</summary>
    public class Animation : Behaviour
    {
        public bool Play(string animation)
        {
            return true;
        }

        /// <summary>Clip times are not kept, so there is nothing to reset.</summary>
        public void Rewind() { }
    }
}
