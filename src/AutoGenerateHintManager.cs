using UnityEngine;

/// <summary>
/// Empty component.
/// </summary>
public class AutoGenerateHintManager:MonoBehaviour {
}
