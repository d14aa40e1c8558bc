/*
 * A bag of values keyed by string; GetValue gives default for a missing key or a value of the
 * wrong type.
 */
using System.Collections.Generic;

public class Parameters : Dictionary<string, object>
{
    public T GetValue<T>(string key) => TryGetValue(key, out var value) && value is T typed ? typed : default;
}
