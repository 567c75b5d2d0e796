using System.Collections.Generic;

namespace Lifeline.GameRequests.Models
{
    /// <summary>
    /// The backend's record of a player: id, name, the users they banned and the users who
    /// banned them.
    /// </summary>
    public class LockedInUser
    {
        public string UserHash { get; set; }
        public string UserName { get; set; }
        public List<string> BannedUserList { get; set; }
        public List<string> BannedMeUserList { get; set; }

        public override string ToString()
        {
            return string.Format("{0} ({1}), banned: [{2}], banned by: [{3}]", UserName, UserHash,
                BannedUserList == null ? string.Empty : string.Join(", ", BannedUserList),
                BannedMeUserList == null ? string.Empty : string.Join(", ", BannedMeUserList));
        }
    }
}
