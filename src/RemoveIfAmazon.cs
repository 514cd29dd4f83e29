using UnityEngine;

public class RemoveIfAmazon : MonoBehaviour {
    /// <summary>
    /// Awake is empty, so this component does nothing at runtime.
    /// </summary>
    private void Awake() {
    }
}
