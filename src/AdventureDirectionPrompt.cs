/*
 * Shows or hides four direction indicators for leaving the current adventure stage. An indicator
 * is active only when the neighbouring stage is unlocked, and any indicator left unassigned is
 * skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdventureDirectionPrompt : UIPanel {
    [SerializeField]
    private GameObject DirUp;
    [SerializeField]
    private GameObject DirDown;
    [SerializeField]
    private GameObject DirLeft;
    [SerializeField]
    private GameObject DirRight;

    public void DisplayDirections(AdventureData data, StageIconList[] stages) {
        if (DirUp != null) {
            // Up means the next stage in the same area. The length check runs first, so
            // List[StageIndex + 1] is only read when that index exists.
            DirUp.SetActive(data.StageIndex < stages[data.AreaIndex].List.Length - 1 && stages[data.AreaIndex].List[data.StageIndex + 1].IsUnlocked);
        }

        if (DirDown != null) {
            DirDown.SetActive(data.StageIndex > 0 && stages[data.AreaIndex].List[data.StageIndex - 1].IsUnlocked);
        }

        if (DirLeft != null) {
            // Areas wrap around: from area 0, left looks at the last area, and right from the last
            // area looks at area 0. Both keep the same StageIndex in the neighbouring area.
            DirLeft.SetActive(stages[(data.AreaIndex == 0 ? stages.Length - 1 : data.AreaIndex - 1)].List[data.StageIndex].IsUnlocked);
        }

        if (DirRight != null) {
            DirRight.SetActive(stages[(data.AreaIndex == stages.Length - 1 ? 0 : data.AreaIndex + 1)].List[data.StageIndex].IsUnlocked);
        }
    }
}
