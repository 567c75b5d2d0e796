using System.Collections.Generic;

namespace Lifeline.GameRequests.Models
{
    /// <summary>
    /// Root of Resources/Config/LockedInVideos.config (XML): &lt;VideoArray&gt; with
    /// &lt;SuccessVideos&gt; and &lt;FailureVideos&gt;, each a list of &lt;LockedInVideo&gt;.
    /// </summary>
    public class VideoArray
    {
        public List<LockedInVideo> SuccessVideos { get; set; } = new List<LockedInVideo>();
        public List<LockedInVideo> FailureVideos { get; set; } = new List<LockedInVideo>();
    }
}
