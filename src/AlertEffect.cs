using UnityEngine;

/// <summary>Alerts every character within its radius: once, or each frame while Continuous until despawned.</summary>
public class AlertEffect : MonoBehaviour
{
    public bool Continuous;
    public float AlertRadius { get; set; }
    public GameObject Alerter { get; set; }

    private void Update()
    {
        foreach (var character in FindObjectsOfType<Character>())
            if (Vector3.Distance(character.transform.position, transform.position) <= AlertRadius)
                character.Behaviour.OnAlert(Alerter);
        if (!Continuous) GamePoolManager.Instance.Despawn(transform);
    }
}
