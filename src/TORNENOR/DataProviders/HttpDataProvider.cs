/*
 * Sends a request as a JSON POST to BackendManager's base URL plus a path and registers itself
 * with BackendManager. Once the WWW finishes, CheckProgress reports transport errors or decodes
 * the reply. Replies are a BaseResponse envelope whose Data string holds the JSON for TResult,
 * which is decoded in a second pass. Subscribers are cleared after either outcome.
 */
using UnityEngine;
using System;
using TORNENOR.DataProviders.ResponseTypes;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TORNENOR.DataProviders
{
    public abstract class HttpDataProvider<TRequest, TResult> : DataProvider<TRequest, TResult>, IProvider
    {
        /// <summary>
        /// Camel-case names apply both ways, so a property Error matches the JSON key "error".
        /// </summary>
        protected JsonSerializerSettings serializeSettings = new JsonSerializerSettings()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        /// <summary>
        /// Static in a generic class, so there is one dictionary per TRequest/TResult pair, filled
        /// on the first construction; the API key is read only at that moment.
        /// </summary>
        static Dictionary<string, string> CommonHeadersPost = null;

        public HttpDataProvider()
        {
            if (CommonHeadersPost == null)
            {
                CommonHeadersPost = new Dictionary<string, string>();
                CommonHeadersPost["Content-type"] = "application/json";
                CommonHeadersPost["Accept"] = "application/json";
                CommonHeadersPost["x-api-key"] = BackendManager.Instance.ApiKey;
            }
        }

        public abstract void Send(TRequest data);

        protected override void SendRequest(string url, TRequest data)
        {
            m_url = url;
            // Sends compact JSON as UTF-8 bytes; giving WWW a body makes it a POST.
            var jsonRequest = JsonConvert.SerializeObject(data, Formatting.None, serializeSettings);
            UTF8Encoding encoding = new UTF8Encoding();
            m_wwwRequest = new WWW(BackendManager.Instance.GameServicesBaseUrl +
                    m_url,encoding.GetBytes(jsonRequest), CommonHeadersPost);
                    
               

            BackendManager.Instance.RegisterRequest(this);

        }
        byte[] pData;

        WWWForm m_wwwRequestParameters = null;

        public override bool CheckProgress()
        {
            // Returns false while the request is still running or was never sent.
            if (m_wwwRequest != null && m_wwwRequest.isDone)
            {
                if (!string.IsNullOrEmpty(m_wwwRequest.error))
                {
                    RaiseError(m_wwwRequest.error);
                }
                else
                {
                    GetData();
                }

                ClearReferences();
                
                return true;
            }
            else
                
            return false;
            
        }
        protected override void GetData()
        {
            try
            {
                // Example: the body {"error":false,"data":"{\"score\":5}"} yields Data
                // "{\"score\":5}", which is then decoded as TResult; ErrorCode is not read.
                BaseResponse response = JsonConvert.DeserializeObject<BaseResponse>(m_wwwRequest.text, serializeSettings);

                if (response != null)
                {
                    if (response.Error)
                    {

                        // On a server-reported error, the Data string is passed on as the message.
                        RaiseError(response.Data);
                    }
                    else
                    {
                        RaiseComplete(JsonConvert.DeserializeObject<TResult>(response.Data, serializeSettings));
                    }
                }
                else
                {
                    // A body of "null" or an empty body deserializes to null.
                    RaiseError("Empty Response");
                }
            }
            catch (Exception ex)
            {
                // Catches malformed JSON at either stage, logs the URL and raw body, then reports
                // the exception text.
                Logger.LogErrorFormat("Error Deserializing Call Url: " + m_url + " " + ex);
                Logger.LogErrorFormat("CallResponse: " + m_wwwRequest.text);
                RaiseError(ex.ToString());
            }

        }
    }
}
