namespace Lifeline.GameRequests.Models
{
    /// <summary>
    /// Body of the /karma request: UserId acts on BanUserId.
    /// </summary>
    public class KarmaRequest
    {
        public KarmaOperation Operation { get; set; }
        public int SessionCount { get; set; }
        public string UserId { get; set; }
        public string BanUserId { get; set; }
    }
}
