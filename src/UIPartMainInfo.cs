using TMPro;
using UnityEngine;
using UnityEngine.Localization;

/// <summary>
/// Header of a part-stats panel: the part's name and its level, or two levels when two parts are
/// compared ("3 > 4").
/// </summary>
public class UIPartMainInfo : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI nameText;
    /// <summary>
    /// Shows the StatsStrings level label followed by the level(s).
    /// </summary>
    [SerializeField] private TextMeshProUGUI levelText;

    public void Fill(LocalizedString name, int level)
    {
        nameText.text = name != null ? name.GetLocalizedString() : "";
        levelText.text = LevelLabel() + level;
    }

    /// <summary>
    /// Compares two levels; equal levels are shown once.
    /// </summary>
    public void Fill(LocalizedString name, int level1, int level2)
    {
        Fill(name, level1);
        if (level1 != level2) levelText.text += " > " + level2;
    }

    public void Clear()
    {
        nameText.text = "";
        levelText.text = "";
    }

    /// <summary>
    /// The localized level label and a space, or nothing when the label is blank.
    /// </summary>
    public static string LevelLabel()
    {
        string text = GameCore.StatsDictionary.StatLevel.GetLocalizedString();
        return string.IsNullOrWhiteSpace(text) ? "" : text + " ";
    }
}
