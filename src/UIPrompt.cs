/*
 * Renders an input prompt on the attached text component as the action's sprite text, a colon and
 * a label, then shows the object.
 */
using static GameCore;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(TextMeshProUGUI))]
public class UIPrompt : MonoBehaviour
{
    private TextMeshProUGUI textField;

    private void Awake()
    {
        textField = GetComponent<TextMeshProUGUI>();
    }

    public void Display(InputAction action, string separator, string actionText, Restrictions restriction = Restrictions.None)
    {
        string sprite = SetSprites(action, separator, restriction);
        // Display can run before Awake when the object starts inactive, so the component is
        // fetched here if it is still missing.
        if (textField == null) textField = GetComponent<TextMeshProUGUI>();

        textField.text = sprite + ": " + actionText;

        gameObject.SetActive(true);
    }
}
