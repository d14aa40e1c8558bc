using UnityEngine;

public abstract class BaseComponent : MonoBehaviour
{
    /// <summary>The state saved when the pooled object was first initialized, put back on reset.</summary>
    protected IResetComponent<BaseComponent> Snapshot;

    public virtual IResetComponent<BaseComponent> Save() => null;

    protected void Reset<TReset, TComponent>(TComponent component) where TReset : IResetComponent<TComponent>, new()
    {
        if (!(Snapshot is TReset reset))
        {
            reset = new TReset();
            reset.Save(component);
        }
        reset.Reset(component);
    }
}
