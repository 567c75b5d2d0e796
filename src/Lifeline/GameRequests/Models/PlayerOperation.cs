using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lifeline.GameRequests.Models
{
    /// <summary>
    /// Operations of the /player request, sent by name.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PlayerOperation
    {
        GET_VOICE_SERVER
    }
}
