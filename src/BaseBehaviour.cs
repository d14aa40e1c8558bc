/*
 * Base for components that act as behaviours: Awake runs the OnCreate hook, and Initialize takes
 * the reset snapshot.
 */
using UnityEngine;

[RequireComponent(typeof(Tags))]
public abstract class BaseBehaviour : BaseComponent
{
    public BehaviourAssetLink Asset { get; set; } = new BehaviourAssetLink();
    public Tags Tags => GetComponent<Tags>();
    public bool CanExecute => gameObject.activeInHierarchy;

    private void Awake() => OnCreate();

    protected virtual void OnCreate() { }

    /// <summary>
    /// The snapshot is taken only on the first Initialize; later calls keep it, so resets go back
    /// to the first state.
    /// </summary>
    public virtual void Initialize() => Snapshot = Snapshot ?? Save();

    public virtual void OnGameObjectDeserialized() { }
}
