using UnityEngine;

/// <summary>Reports whether the character is alerted, while it is active.</summary>
public class AlertReporter : MonoBehaviour
{
    public bool IsActive { get; set; } = true;
    public bool Alerted { get; private set; }

    public void ReportAlertStart() => Alerted = IsActive;
    public void ReportAlertEnd() => Alerted = false;
}
