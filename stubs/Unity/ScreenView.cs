// Stand-in for the rendered screen (Unity UI on the display): only what the host and tests call, a text view of what a player sees.
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine.UI
{
    internal static class ScreenView
    {
        static readonly Regex spriteTag = new Regex(@"<sprite\b[^>]*?\bname=""?([^"">\s]+)""?[^>]*>", RegexOptions.IgnoreCase);
        static readonly Regex richTag = new Regex(@"</?[a-zA-Z#][^<>]*>");
        static readonly Regex spaces = new Regex(@"\s+");

        /// <summary>The scene's name, then each visible element that shows something, in hierarchy order;
        /// "> " marks the selected element (or an open dropdown's highlighted option), two spaces the others.</summary>
        internal static string Render()
        {
            var sb = new StringBuilder();
            sb.Append("== ").Append(SceneManager.GetActiveScene().name).Append(" ==\n");
            var es = EventSystem.current;
            var selected = es != null ? es.currentSelectedGameObject : null;
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy || ScaledAway(go.transform)) continue;
                bool marked = selected != null && go.transform.IsChildOf(selected.transform);
                foreach (var c in go.GetComponents<Component>())
                {
                    if (c is Behaviour b && !b.enabled) continue;
                    var line = Describe(c);
                    if (line == null) continue;
                    var dropdown = c as TMP_Dropdown;
                    bool open = dropdown != null && dropdown.IsExpanded;
                    sb.Append(marked && !open ? "> " : "  ").Append(line).Append('\n');
                    if (open)
                        for (int i = 0; i < dropdown.options.Count; i++)
                            sb.Append(i == dropdown.highlighted ? "> - " : "  - ").Append(Clean(dropdown.options[i].text)).Append('\n');
                }
            }
            return sb.ToString();
        }

        static string Describe(Component c)
        {
            switch (c)
            {
                case TMP_Text t:
                    if (!Visible(t) || t.GetComponentInParent<TMP_InputField>() != null || t.GetComponentInParent<TMP_Dropdown>() != null) return null;
                    return Clean(t.text);
                case Slider s:
                    return $"{s.name}: {s.value.ToString("0.00", CultureInfo.InvariantCulture)}";
                case TMP_Dropdown d:
                    return $"{d.name}: {(d.value >= 0 && d.value < d.options.Count ? Clean(d.options[d.value].text) : "")}";
                case TMP_InputField f:
                    return $"[{f.text}]";
                case Selectable other:
                    // A button with no text of its own (an avatar tile, an icon) shows its picture's name.
                    if (other.GetComponentsInChildren<TMP_Text>().Any(Visible)) return null;
                    var image = other.GetComponentsInChildren<Image>().FirstOrDefault(i => i.enabled && i.sprite != null);
                    return $"[{(image != null ? image.sprite.name : other.name)}]";
                default:
                    return null;
            }
        }

        static bool Visible(TMP_Text t) => t.enabled && t.color.a > 0 && !string.IsNullOrEmpty(Clean(t.text));

        static bool ScaledAway(Transform t)
        {
            for (; t != null; t = t.parent)
                if (t.localScale.x == 0 || t.localScale.y == 0) return true;
            return false;
        }

        // Rich text on one line: <sprite="UIKeyboard" name="Keyboard_enter"> becomes [enter], other tags go.
        internal static string Clean(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            text = spriteTag.Replace(text, m => "[" + m.Groups[1].Value.Substring(m.Groups[1].Value.IndexOf('_') + 1) + "]");
            text = richTag.Replace(text, "");
            return spaces.Replace(text, " ").Trim();
        }
    }
}
