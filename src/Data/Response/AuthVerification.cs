/*
 * Models an auth response that holds a success flag and an object carrying a token.
 */
namespace Data.Response {
    public class AuthVerification
    {
        public bool Success { get; set; }
        public DataObject Data { get; set; }
    }

    public class DataObject
    {
        public string Token { get; set; }
    }
}
