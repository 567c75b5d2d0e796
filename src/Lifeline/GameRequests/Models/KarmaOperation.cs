using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lifeline.GameRequests.Models
{
    /// <summary>
    /// Operations of the /karma request, sent by name.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum KarmaOperation
    {
        BAN_USER
    }
}
