namespace Lifeline.GameRequests.Models
{
    /// <summary>
    /// Body of the /player request.
    /// </summary>
    public class PlayerRequest
    {
        public PlayerOperation Operation { get; set; }
        public string UserId { get; set; }
    }
}
