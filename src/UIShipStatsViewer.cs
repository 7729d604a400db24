/*
 * Displays an aircraft's name, family logo, per-part widgets and overall stats, either for one
 * aircraft or as a comparison of two, and slides its side and bottom panels in and out.
 * Single-aircraft updates come from the AircraftChanged events of a WorkshopHandler and an
 * AircraftsNavigator found in the scene; these are subscribed in Awake and removed in OnDestroy.
 * Callers push comparisons in through the public overload. Page steps are forwarded to all six
 * part widgets together.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIShipStatsViewer : MonoBehaviour
{
    [SerializeField] private RectTransform leftPanel, rightPanel, bottomPanel;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private Image familyLogo;
    [SerializeField] private UIAircraftPartBody body;
    [SerializeField] private UIAircraftPartWings wings;
    [SerializeField] private UIAircraftPartShield shield;
    [SerializeField] private UIAircraftPartWeapon primWeapon, secWeapon;
    [SerializeField] private UIAircraftPartSpecial special;
    [SerializeField] private UIAircraftStats aircraftStats;

    /// <summary>
    /// Either reference stays null when the scene has no such object, and every use checks for
    /// that.
    /// </summary>
    private WorkshopHandler workshopHandler;
    private AircraftsNavigator aircraftsNavigator;

    private void Awake()
    {
        workshopHandler = FindObjectOfType<WorkshopHandler>();
        if(workshopHandler != null) workshopHandler.AircraftChanged += UpdateValues;

        aircraftsNavigator = FindObjectOfType<AircraftsNavigator>();
        if (aircraftsNavigator != null) aircraftsNavigator.AircraftChanged += UpdateValues;
    }

    private void UpdateValues(AircraftData aircraftData)
    {
        // A null aircraft clears the name and hides the logo by scaling it to zero rather than
        // deactivating it, so the object stays active.
        if (aircraftData == null)
        {
            nameText.text = "";
            familyLogo.transform.localScale = Vector3.zero;
        }
        else
        {
            nameText.text = aircraftData.Name;
            familyLogo.transform.localScale = Vector3.one;
            familyLogo.sprite = aircraftData.Family.Logo;
        }

        // Each part widget receives the part and its level, or null and level 0 when there is no
        // aircraft, so the same calls clear the widgets that fill them.
        body.SetSingleData(aircraftData?.Body, aircraftData != null ? aircraftData.BodyLevel : 0);
        // The wings widget also receives whether a shield is equipped.
        wings.SetSingleData(aircraftData?.Wings, aircraftData != null ? aircraftData.WingsLevel : 0, aircraftData?.Shield != null);
        shield.SetSingleData(aircraftData?.Shield, aircraftData != null ? aircraftData.ShieldLevel : 0);
        primWeapon.SetSingleData(aircraftData?.PrimaryWeapon, aircraftData != null ? aircraftData.PrimaryWeaponLevel : 0);
        secWeapon.SetSingleData(aircraftData?.SecondaryWeapon, aircraftData != null ? aircraftData.SecondaryWeaponLevel : 0);
        special.SetSingleData(aircraftData?.SpecialAction, aircraftData != null ? aircraftData.SpecialActionLevel : 0);
        aircraftStats.SetData(aircraftData);
    }

    /// <summary>
    /// Comparison view: data_1 and data_2 go side by side to every part widget and to the stats
    /// panel. Either may be null, which passes a null part with level 0 on that side. Only data_1's
    /// shield flag is passed to the wings widget.
    /// </summary>
    public void UpdateValues(AircraftData data_1, AircraftData data_2)
    {
        body.SetComparisonData(data_1?.Body, data_1 != null ? data_1.BodyLevel : 0, data_2?.Body, data_2 != null ? data_2.BodyLevel : 0);
        wings.SetComparisonData(data_1?.Wings, data_1 != null ? data_1.WingsLevel : 0, data_1?.Shield != null, data_2?.Wings, data_2 != null ? data_2.WingsLevel : 0);
        shield.SetComparisonData(data_1?.Shield, data_1 != null ? data_1.ShieldLevel : 0, data_2?.Shield, data_2 != null ? data_2.ShieldLevel : 0);
        primWeapon.SetComparisonData(data_1?.PrimaryWeapon, data_1 != null ? data_1.PrimaryWeaponLevel : 0, data_2?.PrimaryWeapon, data_2 != null ? data_2.PrimaryWeaponLevel : 0);
        secWeapon.SetComparisonData(data_1?.SecondaryWeapon, data_1 != null ? data_1.SecondaryWeaponLevel : 0, data_2?.SecondaryWeapon, data_2 != null ? data_2.SecondaryWeaponLevel : 0);
        special.SetComparisonData(data_1?.SpecialAction, data_1 != null ? data_1.SpecialActionLevel : 0, data_2?.SpecialAction, data_2 != null ? data_2.SpecialActionLevel : 0);
        aircraftStats.SetData(data_1, data_2);
    }


    /// <summary>
    /// Starts the side and bottom slide-ins as separate coroutines that run in parallel, and
    /// restores the logo scale at once without waiting for them.
    /// </summary>
    public void ShowAllPanels()
    {
        StartCoroutine(ShowSidePanels());
        StartCoroutine(ShowBottomPanel());
        familyLogo.transform.localScale = Vector3.one;
    }

    public void HideAllPanels()
    {
        StartCoroutine(HideSidePanels());
        StartCoroutine(HideBottomPanel());
        familyLogo.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Slides both side panels to x = 0 over 0.2 seconds, starting from wherever they are now and
    /// keeping each panel's y. Vector2.Lerp clamps t / 0.2 to 1, so the last frame lands exactly on
    /// the target; at 60 fps this takes about 12 frames. The do-while takes at least one step.
    /// </summary>
    public IEnumerator ShowSidePanels()
    {
        float t = 0;
        var leftStartPosition = leftPanel.anchoredPosition;
        var rightStartPosition = rightPanel.anchoredPosition;
        var leftFinalPosition = new Vector2(0, leftPanel.anchoredPosition.y);
        var rightFinalPosition = new Vector2(0, rightPanel.anchoredPosition.y);

        do
        {
            t += Time.deltaTime;

            leftPanel.anchoredPosition = Vector2.Lerp(leftStartPosition, leftFinalPosition, t / 0.2f);
            rightPanel.anchoredPosition = Vector2.Lerp(rightStartPosition, rightFinalPosition, t / 0.2f);

            yield return null;
        } while (t < 0.2f);
    }

    /// <summary>
    /// Moves the left panel left by its own width and the right panel right by its own width, with
    /// the same 0.2-second timing. A 300-wide left panel ends at x = -300 and a 300-wide right
    /// panel at x = 300.
    /// </summary>
    public IEnumerator HideSidePanels()
    {
        float t = 0;
        var leftStartPosition = leftPanel.anchoredPosition;
        var rightStartPosition = rightPanel.anchoredPosition;
        var leftFinalPosition = new Vector2(-leftPanel.rect.width, leftPanel.anchoredPosition.y);
        var rightFinalPosition = new Vector2(rightPanel.rect.width, rightPanel.anchoredPosition.y);

        do
        {
            t += Time.deltaTime;

            leftPanel.anchoredPosition = Vector2.Lerp(leftStartPosition, leftFinalPosition, t / 0.2f);
            rightPanel.anchoredPosition = Vector2.Lerp(rightStartPosition, rightFinalPosition, t/0.2f);

            yield return null;
        } while(t < 0.2f);
    }

    /// <summary>
    /// Raises the bottom panel to y = 50 with the same 0.2-second timing, keeping its x.
    /// </summary>
    public IEnumerator ShowBottomPanel()
    {
        float t = 0;
        var botStartPosition = bottomPanel.anchoredPosition;
        var botFinalPosition = new Vector2(bottomPanel.anchoredPosition.x, 50);

        do
        {
            t += Time.deltaTime;

            bottomPanel.anchoredPosition = Vector2.Lerp(botStartPosition, botFinalPosition, t / 0.2f);

            yield return null;
        } while (t < 0.2f);
    }

    /// <summary>
    /// Lowers the bottom panel to y = -150, keeping its x.
    /// </summary>
    public IEnumerator HideBottomPanel()
    {
        float t = 0;
        var botStartPosition = bottomPanel.anchoredPosition;
        var botFinalPosition = new Vector2(bottomPanel.anchoredPosition.x, -150);

        do
        {
            t += Time.deltaTime;

            bottomPanel.anchoredPosition = Vector2.Lerp(botStartPosition, botFinalPosition, t / 0.2f);

            yield return null;
        } while (t < 0.2f);
    }

    /// <summary>
    /// Forwards the page step to all six part widgets in one call, so they page together.
    /// </summary>
    public void PrevPage()
    {
        body.PrevPage();
        wings.PrevPage();
        primWeapon.PrevPage();
        secWeapon.PrevPage();
        shield.PrevPage();
        special.PrevPage();
    }

    /// <summary>
    /// Same forwarding as PrevPage, in the forward direction.
    /// </summary>
    public void NextPage()
    {
        body.NextPage();
        wings.NextPage();
        primWeapon.NextPage();
        secWeapon.NextPage();
        shield.NextPage();
        special.NextPage();
    }

    /// <summary>
    /// Unsubscribes from both events so their publishers stop calling a destroyed viewer.
    /// </summary>
    private void OnDestroy()
    {
        if(workshopHandler != null) workshopHandler.AircraftChanged -= UpdateValues;
        if (aircraftsNavigator != null) aircraftsNavigator.AircraftChanged -= UpdateValues;
    }
}
