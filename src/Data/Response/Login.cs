/*
 * Holds a login reply's token and its token type.
 */
namespace Data.Response {
    public class Login{
        public string token;
        public string token_type;
    }
}
