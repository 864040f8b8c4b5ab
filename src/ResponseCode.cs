/// <summary>
/// HTTP status codes the server's answers are told apart by.
/// </summary>
public enum ResponseCode
{
    UNAUTHORIZED = 401,
    UNPROCESSABLE_ENTITY = 422
}
