/*
 * Holds the target URL and the two callbacks every request shares: onSuccess gets the parsed
 * result, and onError gets a numeric code and a message.
 */
using System;

namespace Request
{
    public class Request <T>
    {
        protected string _url;
        protected Action<T> _onSuccess;
        protected Action<int, string> _onError;
        public Request(string url, Action<T> onSuccess, Action<int, string> onError)
        {
            _url = url;
            _onSuccess = onSuccess;
            _onError = onError;
        }
    }
}
