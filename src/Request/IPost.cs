/*
 * A request that sends itself with one argument-free Post call, returning nothing.
 */
namespace Request
{
    public interface IPost
    {
        void Post();
    }
}
