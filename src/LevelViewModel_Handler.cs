using System.Collections;
using UnityEngine;

/// <summary>
/// The data of one level object under totalLevels_Parent: its objective texts and whether it opens
/// with a cutscene. Child 0 of the level object is the spawn point, child 1 its cutscene if any.
/// </summary>
public class LevelViewModel_Handler : MonoBehaviour {
    public bool containsCutScene;
    public string objectiveText;
    public string[] secObjective;
    public float cutSceneLength;

    // Started by the gameplay handler in place of the objective dialog. The cutscene stays active
    // until the objective dialog is dismissed.
    public IEnumerator cutSceneInitilized() {
        transform.GetChild(1).gameObject.SetActive(true);
        yield return new WaitForSeconds(cutSceneLength);
        Gameplay_Script_Handler.gsh.showPrimaryObjectives();
    }
}
