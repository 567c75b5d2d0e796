namespace Lifeline.GameRequests.Models
{
    /// <summary>
    /// A voice server given out by the backend.
    /// </summary>
    public class ServerInfo
    {
        public string Address { get; set; }
    }
}
