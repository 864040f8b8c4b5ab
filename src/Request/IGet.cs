/*
 * A request that sends itself with one argument-free Get call, returning nothing.
 */
namespace Request
{
    public interface IGet
    {
        void Get();
    }
}
