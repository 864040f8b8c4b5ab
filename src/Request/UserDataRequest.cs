/*
 * Adds a user id to the authenticated request base; the profile request sends it as an id header.
 */
using System;

namespace Request
{
    public class UserDataRequest<T> : UserRequest<T>
    {
        
        protected string _userId;

        public UserDataRequest(string userId, string url, Action<T> onSuccess, Action<int, string> onError) : base(url, onSuccess, onError)
        {
            _userId = userId;
        }
    }
}
