/*
 * Shows one shop card for an in-run upgrade and handles buying it. Fill picks the item, builds a
 * stats panel from the matching prefab as a child of the card, compares the current part level
 * with the next, and stores the cost that panel reports. Selected then checks that cost against
 * the run's score, raises the matching level modifier on the aircraft (or lowers the run's used
 * credits for the coin item), spends the score and locks the card. Fill must run before Selected,
 * since Selected reads the item, aircraft and cost that Fill stores.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPowerUpCard : MonoBehaviour
{
    [SerializeField]
    private GameObject lockImage;
    [SerializeField]
    private UIAircraftPartBody bodyStatsPrefab;
    [SerializeField]
    private UIAircraftPartWings wingsStatsPrefab;
    [SerializeField]
    private UIAircraftPartWeapon weapon1StatsPrefab;
    [SerializeField]
    private UIAircraftPartWeapon weapon2StatsPrefab;
    [SerializeField]
    private UIAircraftPartShield shieldStatsPrefab;
    [SerializeField]
    private UIAircraftPartSpecial specialStatsPrefab;

    /// <summary>
    /// Stored by Fill for Selected; part stays null for the coin and empty items, which build no
    /// panel.
    /// </summary>
    private UIStagePowerUpManager.ShopItems item;
    private UIAircraftPart part;
    private Aircraft aircraft;

    public event Action ScoreSpent;

    private Animator animator;

    /// <summary>
    /// Price returned by the panel's SetUpgradeCost; the coin and empty items never set it, so on a
    /// card filled once it stays 0 for them.
    /// </summary>
    private int cost;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void Fill(UIStagePowerUpManager.ShopItems item, Aircraft aircraft)
    {
        int currentLevel = 0;
        this.item = item;
        this.aircraft = aircraft;

        switch (item)
        {
            case UIStagePowerUpManager.ShopItems.Body:
                UIAircraftPartBody body = Instantiate(bodyStatsPrefab.gameObject, transform).GetComponent<UIAircraftPartBody>();
                // Instantiate names the copy with a "(Clone)" suffix, so the panel is given the
                // fixed name "Details" instead.
                body.gameObject.name = "Details";
                currentLevel = aircraft.Data.BodyLevel;
                // The current level is shown against the next one, so a body at level 2 shows its
                // level-2 stats beside level 3; the other part cases follow the same pattern.
                body.SetComparisonData(aircraft.Data.Body, currentLevel, aircraft.Data.Body, currentLevel + 1);
                cost = body.SetUpgradeCost(aircraft.Data.Body, currentLevel);
                part = body;
                break;

            case UIStagePowerUpManager.ShopItems.Wings:
                UIAircraftPartWings wings = Instantiate(wingsStatsPrefab.gameObject, transform).GetComponent<UIAircraftPartWings>();
                wings.gameObject.name = "Details";
                currentLevel = aircraft.Data.WingsLevel;
                wings.SetComparisonData(aircraft.Data.Wings, currentLevel, false, aircraft.Data.Wings, currentLevel + 1);
                cost = wings.SetUpgradeCost(aircraft.Data.Wings, currentLevel);
                part = wings;
                break;

            case UIStagePowerUpManager.ShopItems.PrimaryWeapon:
                UIAircraftPartWeapon weapon1 = Instantiate(weapon1StatsPrefab.gameObject, transform).GetComponent<UIAircraftPartWeapon>();
                weapon1.gameObject.name = "Details";
                currentLevel = aircraft.Data.PrimaryWeaponLevel;
                weapon1.SetComparisonData(aircraft.Data.PrimaryWeapon, currentLevel, aircraft.Data.PrimaryWeapon, currentLevel + 1);
                cost = weapon1.SetUpgradeCost(aircraft.Data.PrimaryWeapon, currentLevel);
                part = weapon1;
                break;

            case UIStagePowerUpManager.ShopItems.SecondaryWeapon:
                UIAircraftPartWeapon weapon2 = Instantiate(weapon2StatsPrefab.gameObject, transform).GetComponent<UIAircraftPartWeapon>();
                weapon2.gameObject.name = "Details";
                currentLevel = aircraft.Data.SecondaryWeaponLevel;
                weapon2.SetComparisonData(aircraft.Data.SecondaryWeapon, currentLevel, aircraft.Data.SecondaryWeapon, currentLevel + 1);
                cost = weapon2.SetUpgradeCost(aircraft.Data.SecondaryWeapon, currentLevel);
                part = weapon2;
                break;

            case UIStagePowerUpManager.ShopItems.Shield:
                UIAircraftPartShield shield = Instantiate(shieldStatsPrefab.gameObject, transform).GetComponent<UIAircraftPartShield>();
                shield.gameObject.name = "Details";
                currentLevel = aircraft.Data.ShieldLevel;
                shield.SetComparisonData(aircraft.Data.Shield, currentLevel, aircraft.Data.Shield, currentLevel + 1);
                cost = shield.SetUpgradeCost(aircraft.Data.Shield, currentLevel);
                part = shield;
                break;

            case UIStagePowerUpManager.ShopItems.SpecialAction:
                UIAircraftPartSpecial special = Instantiate(specialStatsPrefab.gameObject, transform).GetComponent<UIAircraftPartSpecial>();
                special.gameObject.name = "Details";
                currentLevel = aircraft.Data.SpecialActionLevel;
                special.SetComparisonData(aircraft.Data.SpecialAction, currentLevel, aircraft.Data.SpecialAction, currentLevel + 1);
                cost = special.SetUpgradeCost(aircraft.Data.SpecialAction, currentLevel);
                part = special;
                break;

            case UIStagePowerUpManager.ShopItems.Coin:
                currentLevel = 5;
                break;

            case UIStagePowerUpManager.ShopItems.Empty:
                // An empty slot can't be clicked and shows the lock, with no panel and no cost.
                GetComponent<Button>().enabled = false;
                lockImage.SetActive(true);
                break;

            default:
                break;
        }

        // Rebind rebuilds the Animator's bindings against the card's hierarchy, which now includes
        // the new Details child.
        animator.Rebind();
    }

    public void Selected()
    {
        // Refuses the purchase while the card is inactive or when stored and stage score together
        // fall short: a cost of 300 against 200 available plus 50 stage gives 250, so nothing
        // happens.
        if (!gameObject.activeInHierarchy || cost > GameCore.CurrentRunData.AvailableScore + GameCore.CurrentRunData.StageScore)
        {
            return;
        }

        switch (item)
        {
            case UIStagePowerUpManager.ShopItems.Body:
                // Each part purchase raises the aircraft's matching level modifier by one.
                aircraft.BodyLevelModifier++;
                break;

            case UIStagePowerUpManager.ShopItems.Wings:
                aircraft.WingsLevelModifier++;
                break;

            case UIStagePowerUpManager.ShopItems.PrimaryWeapon:
                aircraft.PrimaryWeaponLevelModifier++;
                break;

            case UIStagePowerUpManager.ShopItems.SecondaryWeapon:
                aircraft.SecondaryWeaponLevelModifier++;
                break;

            case UIStagePowerUpManager.ShopItems.Shield:
                aircraft.ShieldLevelModifier++;
                break;

            case UIStagePowerUpManager.ShopItems.SpecialAction:
                aircraft.SpecialActionLevelModifier++;
                break;

            case UIStagePowerUpManager.ShopItems.Coin:
                // The coin item changes no part; it lowers the run's used-credit count by one.
                GameCore.CurrentRunData.UsedCredits--;
                break;

            default:
                break;
        };

        GameCore.CurrentRunData.SpendAvailableScore(cost);
        // Listeners are told only after the score is spent, so they read the new totals.
        ScoreSpent?.Invoke();
        // The card then locks itself as an empty slot does: button off, panel hidden, lock shown,
        // so it sells only once.
        GetComponent<Button>().enabled = false;
        if (part != null)
        {
            part.gameObject.SetActive(false);
        }
        lockImage.SetActive(true);
        AudioManager.Instance.PlaySFX(AudioManager.Instance.ConfirmSFX);
    }
}
