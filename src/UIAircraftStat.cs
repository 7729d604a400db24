/*
 * Draws one stat row as a number on a slider, two numbers compared on stacked sliders, or one or
 * two localized texts. Each public Fill sets the row name through its LocalizeStringEvent, then
 * calls a protected Fill that turns on the matching container, writes the value text and colours
 * name and value as valid or greyed. Comparison rows colour the second value and the back slider
 * by whether it is better or worse than the first. Hide removes the row entirely, while the Clear
 * methods leave an empty numeric row.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using TMPro;
using static GameCore;

// ========================================================================================
public class UIAircraftStat : MonoBehaviour
{
    [SerializeField]
    private GameObject statNameLabel;

    [SerializeField]
    private TextMeshProUGUI statNameText;

    [SerializeField]
    private TextMeshProUGUI statValueText;

    [SerializeField]
    private GameObject numericStatContainer;

    [SerializeField]
    private Slider numStatValueSlider;

    [SerializeField]
    private GameObject compareStatContainer;

    [SerializeField]
    private Slider compStatValueSliderBack;

    [SerializeField]
    private Slider compStatValueSliderFront;

    [SerializeField]
    private Color validColor;

    [SerializeField]
    private Color invalidColor;

    [SerializeField]
    private Color betterColor;

    [SerializeField]
    private Color worstColor;

    [SerializeField]
    private Color sliderBetterColor;

    [SerializeField]
    private Color sliderWorstColor;

    /// <summary>
    /// The back slider's fill image, looked up once and cached; its colour marks a gain or loss in
    /// numeric comparisons.
    /// </summary>
    protected Image compStatSliderBackFill;

    // ----------------------------------------------------------------------------------------
    private void Start()
    {
        GetSliderBackFill();
    }

    // ----------------------------------------------------------------------------------------
    protected void GetSliderBackFill()
    {
        // The lookup runs only once; the comparison Fill calls this again so the image is there
        // even if that Fill runs before Start.
        if (compStatSliderBackFill == null)
        {
            compStatSliderBackFill = compStatValueSliderBack.fillRect.GetComponent<Image>();
        }
    }

    // ----------------------------------------------------------------------------------------
    public void SetName(LocalizedString name)
    {
        // The label text is driven by this localization component; the other Fill methods then
        // read statNameText.text to decide whether the row has a name.
        statNameText.GetComponent<LocalizeStringEvent>().StringReference = name;
    }

    // ----------------------------------------------------------------------------------------
    public void Fill(EquipParameter parameter, float value, bool used = true)
    {
        // Only float parameters are drawn, using their own range and decimals; any other parameter
        // leaves the row unchanged.
        EquipFloatParameter floatParameter = parameter as EquipFloatParameter;
        if (floatParameter != null)
        {
            Fill(parameter.Name, value, floatParameter.MinValue, floatParameter.MaxValue,
                 used, floatParameter.NumDecimals);
            return;
        }
    }

    // ----------------------------------------------------------------------------------------
    public void Fill(LocalizedString name, float value, float min, float max,
                     bool used = true, int numDecimals = 0)
    {
        SetName(name);
        Fill(value, min, max, used, numDecimals);
    }

    // ----------------------------------------------------------------------------------------
    protected void Fill(float value, float min, float max, bool used = true, int numDecimals = 0)
    {
        statNameLabel.SetActive(true);
        compareStatContainer.SetActive(false);
        numericStatContainer.SetActive(true);

        // An unused stat keeps its label but shows an empty, greyed row with the slider at 0 on a
        // 0 to 1 range.
        if (!used)
        {
            numStatValueSlider.minValue = 0;
            numStatValueSlider.maxValue = 1;
            numStatValueSlider.value = 0;
            statValueText.text = "";
            statNameText.color = invalidColor;
            statValueText.color = invalidColor;
            return;
        }

        numStatValueSlider.minValue = min;
        numStatValueSlider.maxValue = max;
        numStatValueSlider.value = value;
        // The N format adds group separators and the given number of decimals, e.g. 1234.5 with 0
        // decimals shows as 1,235 under an English culture.
        statValueText.text =  value.ToString("N" + numDecimals);
        statNameText.color = validColor;
        statValueText.color = validColor;
    }

    // ----------------------------------------------------------------------------------------
    public void Fill(LocalizedString name, float? value_1, float? value_2, float min, float max,
                     bool greaterIsBetter = true)
    {
        SetName(name);
        Fill(value_1, value_2, min, max, greaterIsBetter);
    }

    // ----------------------------------------------------------------------------------------
    protected void Fill(float? value_1, float? value_2, float min, float max, bool greaterIsBetter = true)
    {
        statNameLabel.SetActive(true);
        numericStatContainer.SetActive(false);
        compareStatContainer.SetActive(true);

        // A row whose name text is blank is greyed and left empty instead of compared.
        if (string.IsNullOrWhiteSpace(statNameText.text))
        {
            compStatValueSliderFront.minValue = 0;
            compStatValueSliderFront.maxValue = 1;
            compStatValueSliderFront.value = 0;
            compStatValueSliderBack.minValue = 0;
            compStatValueSliderBack.maxValue = 1;
            compStatValueSliderBack.value = 0;
            statValueText.text = "";
            statNameText.color = invalidColor;
            statValueText.color = invalidColor;
            return;
        }

        GetSliderBackFill();

        // Missing values compare as 0, e.g. no second item makes its side 0.
        value_1 = value_1 ?? 0;
        value_2 = value_2 ?? 0;

        compStatValueSliderFront.minValue = min;
        compStatValueSliderFront.maxValue = max;
        compStatValueSliderBack.minValue = min;
        compStatValueSliderBack.maxValue = max;
        // First value larger: the front slider shows the smaller second value and the back slider
        // the first, so the visible gap is the drop. With greaterIsBetter, 10 vs 8 shows 10 > 8
        // with 8 in worstColor and the gap in sliderWorstColor; when lower is better the colours
        // swap.
        if (value_1 > value_2 && value_1 != null && value_2 != null)
        {
            Color htmlWorstColor = greaterIsBetter? worstColor : betterColor;
            string worstStr = GetHtmlColor(htmlWorstColor);
            compStatValueSliderFront.value = value_2.Value;
            compStatValueSliderBack.value = value_1.Value;
            compStatSliderBackFill.color = greaterIsBetter? sliderWorstColor : sliderBetterColor;
            // The 0.## format prints at most two decimals, e.g. 1.5 as 1.5 and 2.0 as 2.
            statValueText.text = value_1.Value.ToString("0.##") + " > <color=" + worstStr + ">" + value_2.Value.ToString("0.##") + "</color>";
        }
        else if (value_1 < value_2 && value_1 != null && value_2 != null)
        {
            // Second value larger: the back slider reaches the second value, and with
            // greaterIsBetter the gap and text count as a gain, e.g. 8 vs 10 shows 8 > 10 with 10
            // in betterColor.
            Color htmlBestColor = greaterIsBetter? betterColor : worstColor;
            string bestStr = GetHtmlColor(htmlBestColor);
            compStatValueSliderFront.value = value_1.Value;
            compStatValueSliderBack.value = value_2.Value;
            compStatSliderBackFill.color = greaterIsBetter? sliderBetterColor : sliderWorstColor;
            statValueText.text = value_1.Value.ToString("0.##") + " > <color=" + bestStr + ">" + value_2.Value.ToString("0.##") + "</color>";
        }
        else
        {
            // Equal values show one number with both sliders at it; the back fill keeps the colour
            // from its last comparison.
            compStatValueSliderFront.value = value_1.Value;
            compStatValueSliderBack.value = value_1.Value;
            statValueText.text = value_1.Value.ToString("0.##");
        }

        statNameText.color = validColor;
        statValueText.color = validColor;
    }

    // ----------------------------------------------------------------------------------------
    public void Fill(LocalizedString name, LocalizedString value, bool used = true)
    {
        SetName(name);
        Fill(value, used);
    }

    // ----------------------------------------------------------------------------------------
    protected void Fill(LocalizedString value, bool used = true)
    {

        statNameLabel.SetActive(true);
        numericStatContainer.SetActive(false);
        compareStatContainer.SetActive(false);

        // A blank name or an unused stat greys the row and shows no value.
        if (string.IsNullOrWhiteSpace(statNameText.text) || !used)
        {
            statValueText.text = "";
            statNameText.color = invalidColor;
            statValueText.color = invalidColor;
            return;
        }

        statValueText.text = value.GetLocalizedString();
        statNameText.color = validColor;
        statValueText.color = validColor;
    }

    // ----------------------------------------------------------------------------------------
    public void Fill(LocalizedString name, LocalizedString value_1, LocalizedString value_2)
    {
        SetName(name);
        Fill(value_1, value_2);
    }

    // ----------------------------------------------------------------------------------------
    protected void Fill(LocalizedString value_1, LocalizedString value_2)
    {
        statNameLabel.SetActive(true);
        numericStatContainer.SetActive(false);
        compareStatContainer.SetActive(false);

        if (string.IsNullOrWhiteSpace(statNameText.text))
        {
            statValueText.text = "";
            statNameText.color = invalidColor;
            statValueText.color = invalidColor;
            return;
        }

        // A missing text falls back to StatsDictionary.Empty before it is localized.
        string locString_1 = (value_1 ?? StatsDictionary.Empty).GetLocalizedString();
        string locString_2 = (value_2 ?? StatsDictionary.Empty).GetLocalizedString();
 
        string bestColor = GetHtmlColor(betterColor);
        // This local shares the field's name, so the field is read through this.
        string worstColor = GetHtmlColor(this.worstColor);
        // Different texts: a value only on the second side is shown as better, one only on the
        // first side as worse, and two different values as first > second, in the worse and then
        // the better colour.
        if (locString_1 != locString_2)
        {
            if (string.IsNullOrEmpty(locString_1) && !string.IsNullOrEmpty(locString_2))
            {
                statValueText.text = "<color=" + bestColor + ">" + locString_2 + "</color>";
            }
            else if (!string.IsNullOrEmpty(locString_1) && string.IsNullOrEmpty(locString_2))
            {
                statValueText.text = "<color=" + worstColor + ">" + locString_1 + "</color>";
            }
            else
            {
                statValueText.text = "<color=" + worstColor + ">" + locString_1 + "</color>"
                                     + " > "
                                     + "<color=" + bestColor + ">" + locString_2 + "</color>";
            }
        }
        else
        {
            // Equal texts are shown once, uncoloured.
            statValueText.text = locString_1;
        }

        statNameText.color = validColor;
        statValueText.color = validColor;
    }

    // ----------------------------------------------------------------------------------------
    protected string GetHtmlColor(Color color)
    {
        // ColorUtility gives RRGGBB without alpha; the # prefix makes it usable in the rich-text
        // colour tags above.
        return "#" + ColorUtility.ToHtmlStringRGB(color);
    }

    // ----------------------------------------------------------------------------------------
    public void ClearName()
    {
        SetName(StatsDictionary.Empty);
    }

    // ----------------------------------------------------------------------------------------
    public void ClearValue(bool used)
    {
        // A numeric row at 0 on a 0 to 1 slider with no decimals; when used it shows 0, otherwise
        // it is greyed and empty.
        Fill(0, 0, 1, used, 0);
    }

    // ----------------------------------------------------------------------------------------
    public void ClearAll(bool used)
    {
        ClearName();
        ClearValue(used);
    }

    // ----------------------------------------------------------------------------------------
    public void Hide()
    {
        // Unlike the unused state, the label is hidden as well, so the row shows nothing.
        statValueText.text = "";
        statNameLabel.SetActive(false);
        compareStatContainer.SetActive(false);
        numericStatContainer.SetActive(false);
    }
}
