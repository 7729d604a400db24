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
        SetName(name);
        if (levelText != null) levelText.text = LevelLabel() + level;
    }

    /// <summary>
    /// Compares two levels; equal levels are shown once.
    /// </summary>
    public void Fill(LocalizedString name, int level1, int level2)
    {
        SetName(name);
        if (levelText != null)
            levelText.text = LevelLabel() + (level1 == level2 ? level1.ToString() : level1 + " > " + level2);
    }

    public void Clear()
    {
        if (nameText != null) nameText.text = "";
        if (levelText != null) levelText.text = "";
    }

    private void SetName(LocalizedString name)
    {
        if (nameText != null) nameText.text = name != null ? name.GetLocalizedString() : "";
    }

    /// <summary>
    /// The localized level label and a space, or nothing when the label is missing or blank.
    /// </summary>
    private static string LevelLabel()
    {
        LocalizedString label = GameCore.StatsDictionary != null ? GameCore.StatsDictionary.StatLevel : null;
        string text = label != null ? label.GetLocalizedString() : "";
        return string.IsNullOrWhiteSpace(text) ? "" : text + " ";
    }
}
