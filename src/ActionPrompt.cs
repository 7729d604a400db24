/*
 * On start, replaces wildcards in its own TextMeshPro label via GameCore.ReplaceWildcards, using
 * the inspector-set separator.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class ActionPrompt : MonoBehaviour {
    [SerializeField]
    private string separator;

    TextMeshProUGUI prompt;

    void Start() {
        prompt = GetComponent<TextMeshProUGUI>();
        prompt.text = GameCore.ReplaceWildcards(prompt.text, separator);
    }
}
