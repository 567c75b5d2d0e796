namespace Lifeline.GameRequests.Models
{
    /// <summary>
    /// One entry of the video config: 1-based Order, the video's hash, and the end question and
    /// statistic as "English;French".
    /// </summary>
    public class LockedInVideo
    {
        public int Order { get; set; }
        public string VideoHash { get; set; }
        public string Question { get; set; }
        public string Statistic { get; set; }
    }
}
