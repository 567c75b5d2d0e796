/*
 * Base for one-shot asynchronous requests that report a TResult through OnComplete or a message
 * through OnError. Subclasses send via SendRequest, decode in GetData and report completion from
 * CheckProgress; Dispose releases the underlying WWW request.
 */
using UnityEngine;
using System;
namespace TORNENOR.DataProviders
{
    public abstract class DataProvider<TRequest, TResult> : IProvider
    {
        public event Action<TResult> OnComplete;
        public event Action<string> OnError;

        public float Progress { get; protected set; }

        protected string m_url;

        protected WWW m_wwwRequest;

        protected void RaiseComplete(TResult data)
        {
            if (OnComplete != null)
                OnComplete(data);
        }

        protected void RaiseError(string errorMessage)
        {
            if (OnError != null)
                OnError(errorMessage);
        }

        /// <summary>
        /// Drops every subscriber so handlers are released once the request has finished.
        /// </summary>
        public void ClearReferences()
        {
            OnComplete = null;
            OnError = null;
        }

        protected abstract void SendRequest(string url, TRequest data);

        protected abstract void GetData();
        
        public void Dispose()
        {
            if (m_wwwRequest != null)
                m_wwwRequest.Dispose();
        }

        public abstract bool CheckProgress();
    }
}
