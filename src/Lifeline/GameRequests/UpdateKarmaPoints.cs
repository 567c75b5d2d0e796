using Lifeline.GameRequests.Models;
using TORNENOR.DataProviders;

namespace Lifeline.GameRequests
{
    /// <summary>
    /// Sends a karma operation (such as banning the last partner); the answer is the player's
    /// updated user record.
    /// </summary>
    public class UpdateKarmaPoints : HttpDataProvider<KarmaRequest, LockedInUser>
    {
        public override void Send(KarmaRequest data)
        {
            SendRequest("/karma", data);
        }
    }
}
