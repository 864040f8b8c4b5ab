/*
 * Holds the username, password and token used for authentication.
 */
using System;

namespace Data
{
    [Serializable]
    public class AuthData
    {
        public string Username;
        public string Password;
        public string Token;

    }
}
