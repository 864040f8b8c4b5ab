/// <summary>
/// A pool that hands out instances and takes them back.
/// </summary>
public interface IPooler<T>
{
    T Get();
    void Return(T instance);
}
