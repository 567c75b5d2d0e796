/*
 * Envelope shape for backend JSON replies: an error flag, a string payload and an error code.
 */
using UnityEngine;

namespace TORNENOR.DataProviders.ResponseTypes
{
    public class BaseResponse
    {
        public bool Error{ get; set; }
        public string Data { get; set; }
        public int ErrorCode { get; set; }

    }

    public class TypedResponse<T> : BaseResponse
    {
        public T Data { get; set; }
    }
}
