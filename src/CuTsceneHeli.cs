using UnityEngine;

/// <summary>
/// The helicopter cutscene of level 1, child 1 of its level object.
/// </summary>
public class CuTsceneHeli : MonoBehaviour {
    // Called when the objective dialog is dismissed: the cutscene ends.
    public void OKObjective() {
        gameObject.SetActive(false);
    }
}
