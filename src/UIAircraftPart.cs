using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using TMPro;

/// <summary>
/// Base class for UIs that show the description and stats of an aircraft part / attack ability.
/// <para>Any UI that inherits from this class MUST have its component enabled before trying to set the data with SetData()</para>
/// </summary>
public abstract class UIAircraftPart : MonoBehaviour
{
    //config:
    [SerializeField] protected List<UIAircraftStat> statSlots = new List<UIAircraftStat>(); //Belongs to the base class since all child classes have stat slots that need to be cleared and activated. Also, the max pages calculation needs to know how many slots there are at Awake before it's even initialized.
    /// <summary>
    /// Filled with a name and the levels; the compare fill always shows the second part's name.
    /// </summary>
    [SerializeField] protected UIPartMainInfo mainInfo;
    [SerializeField] protected GameObject footer;
    [SerializeField] protected TextMeshProUGUI currentPageText;
    [SerializeField] protected TextMeshProUGUI maxPagesText;
    [SerializeField] protected TextMeshProUGUI upgradeCostText;
    /// <summary>
    /// When set, every ShowData call also rewrites the upgrade cost for the first part at its
    /// level.
    /// </summary>
    public bool DisplayUpgrade;

    //data:
    public enum DisplayModes { Single, Compare }
    protected DisplayModes displayMode;
    /// <summary>
    /// Pages are 1-based; the first stat index of a page is (currentPage - 1) * statSlots.Count.
    /// </summary>
    protected int currentPage = 1;
    /// <summary>
    /// Stays 1 unless a subclass sets it before base.Awake runs.
    /// </summary>
    protected int maxPages = 1;

    #region INITIALIZE
    protected virtual void Awake()
    {
        if (currentPageText != null) currentPageText.text = currentPage.ToString();
        if (maxPagesText != null) maxPagesText.text = maxPages.ToString();
    }

    protected virtual void Start()
    {
        // Subscribes to the shared input actions; OnDestroy removes the same handlers so a
        // destroyed panel is not called.
        GameCore.PlayerInput.Menu.NextPage.performed += NextPage;
        GameCore.PlayerInput.Menu.PrevPage.performed += PrevPage;
    }
    #endregion
    #region INPUT FUNCTIONS
    void PrevPage(InputAction.CallbackContext obj) => PrevPage();
    void NextPage(InputAction.CallbackContext obj) => NextPage();
    #endregion

    /// <summary> Clears the whole UI (which can only be rebuilt again by entering SetData() functions). </summary>
    protected void Clear()
    {
        if (mainInfo != null) mainInfo.Clear();
        if (footer != null) footer.SetActive(false);
        foreach (UIAircraftStat slot in statSlots) slot.Hide();
    }

    abstract protected void ShowData();

    /// <summary> Updates the Item Description UI to show the data in the next page. </summary>
    public void NextPage()
    {
        // Every panel subscribed to the shared actions gets the event, so a disabled or hidden
        // panel must ignore it.
        if (!enabled || !gameObject.activeInHierarchy) return;

        // Clamps at the last page; the page is still redrawn even when it does not move.
        if (currentPage != maxPages) currentPage++;
        if (currentPageText != null) currentPageText.text = currentPage.ToString();
        ShowData();
    }

    /// <summary> Updates the Item Description UI to show the data in the previous page. </summary>
    public void PrevPage()
    {
        if (!enabled || !gameObject.activeInHierarchy) return;

        if (currentPage != 1) currentPage--;
        if (currentPageText != null) currentPageText.text = currentPage.ToString();
        ShowData();
    }

    /// <summary> Displays the upgrade cost for a certain aircraft part data and returns that cost. </summary>
    public int SetUpgradeCost(AircraftPartData partData, int level)
    {
        int cost = 0;
        // Level 10 or more is treated as the top level, where no cost is looked up and 0 is
        // returned.
        if (level < GameCore.MaxAircraftPartLevel)
        {
            // Needs a non-null partData; a null part here throws.
            cost = partData.Family.GetLevelUpCostAtLevel(level);
            upgradeCostText.text = "Upgrade Cost: " + cost.ToString("N0");
        }
        else
        {
            upgradeCostText.text = "Maximum Level Reached!";
        }
        return cost;
    }

    protected virtual void OnDestroy()
    {
        GameCore.PlayerInput.Menu.NextPage.performed -= NextPage;
        GameCore.PlayerInput.Menu.PrevPage.performed -= PrevPage;
    }
}
