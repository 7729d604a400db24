using UnityEngine;

/// <summary>
/// The canvas of the overlays every scene shares: input prompts, messages, choices and options.
/// Kept across scene loads as PersistentSingleton says.
/// </summary>
public class UIUtilityCanvas : MonoBehaviour
{
    [SerializeField] private UIPromptPanel promptPanel;
    [SerializeField] private MessagePanelManager messagePanel;
    [SerializeField] private ChoicePanelManager choicePanel;
    [SerializeField] private OptionsPanel optionsPanel;

    /// <summary>
    /// Set in Awake, so scene scripts can use it from their own Awake and Start.
    /// </summary>
    public static UIUtilityCanvas Instance { get; private set; }

    public UIPromptPanel PromptPanel => promptPanel;
    public MessagePanelManager MessagePanel => messagePanel;
    public ChoicePanelManager ChoicePanel => choicePanel;
    public OptionsPanel OptionsPanel => optionsPanel;

    private void Awake()
    {
        if (PersistentSingleton.Keep(this, Instance)) Instance = this;
    }
}
