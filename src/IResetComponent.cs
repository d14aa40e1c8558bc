/// <summary>
/// Save records a pooled component's state, and Reset clears it before the instance is reused.
/// </summary>
public interface IResetComponent<T>
{
    void Save(T component);
    void Reset(T component);
}
