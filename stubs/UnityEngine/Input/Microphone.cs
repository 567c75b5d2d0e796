// Stand-in for UnityEngine (plain stand-in of the engine): Microphone.
namespace UnityEngine
{
    public static class Microphone
    {
        /// <summary>One stand-in device. The setter is stand-in only: the host may set no device.</summary>
        public static string[] devices { get; set; } = { "Stand-in microphone" };
    }
}
