/*
 * Shows one upgrade stat row: a localized name, the current value, an arrow and the next value.
 */
using TMPro;
using UnityEngine;

public class UIPowerUpStat : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI currentValueText;
    [SerializeField] private TextMeshProUGUI arrowText;
    [SerializeField] private TextMeshProUGUI nextValueText;

    public void Fill(UnityEngine.Localization.LocalizedString name, float currValue, float nextValue)
    {
        nameText.text = name.GetLocalizedString();
        // The 0.#### format keeps up to four decimals and drops trailing zeros, so 1.50 shows as
        // 1.5.
        currentValueText.text = currValue.ToString("0.####");
        nextValueText.text = nextValue.ToString("0.####");
        arrowText.gameObject.SetActive(true);
    }
}
