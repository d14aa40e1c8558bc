/*
 * Lets a character interact with objects, and handles only doors. A door gives its state or tries
 * to open; any other object reads as Inactive and fails to open.
 */
using UnityEngine;

public class Interact : MonoBehaviour
{
    public bool IsReady() => enabled;

    public BaseBehaviour GetInteractableBehaviour(GameObject interact) => interact.GetComponent<BaseBehaviour>();

    public InteractableState GetInteractableState(GameObject interact) =>
        GetInteractableBehaviour(interact) is DoorBehaviour door ? door.State : InteractableState.Inactive;

    public bool TryInteract(GameObject interact) => GetInteractableBehaviour(interact) is DoorBehaviour door && door.Open();
}
