/*
 * Holds the last value passed to Start, Perform or Cancel and raises the matching event; the value
 * is stored first, so handlers calling GetValue see it, and it is default(T) before any call.
 */
using System;

public class ValueInput<T> : IValueInput<T>
{
    public event Action<T> OnStarted;
    public event Action<T> OnPerformed;
    public event Action<T> OnCanceled;
    private T _value;
    public void Start(T value)
    {
        _value = value;
        OnStarted?.Invoke(value);
    }
    public void Perform(T value)
    {
        _value = value;
        OnPerformed?.Invoke(value);
    }
    public void Cancel(T value)
    {
        _value = value;
        OnCanceled?.Invoke(value);
    }
    public T GetValue()
    {
        return _value;
    }
}
