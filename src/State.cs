/// <summary>
/// A state a StateMachine runs: Enter when it becomes current, Update each frame the owner asks,
/// Exit when it is replaced. Each does nothing unless a state overrides it.
/// </summary>
public class State
{
    public virtual void Enter()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void Exit()
    {
    }
}
