using Lifeline.GameRequests.Models;
using TORNENOR.DataProviders;

namespace Lifeline.GameRequests
{
    /// <summary>
    /// Asks the backend for a voice server for a match; the answer holds its address.
    /// </summary>
    public class GetVoiceServer : HttpDataProvider<PlayerRequest, ServerInfo>
    {
        public override void Send(PlayerRequest data)
        {
            SendRequest("/player", data);
        }
    }
}
