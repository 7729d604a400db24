// Stand-in for Odin Inspector (Sirenix.OdinInspector): only what the game calls (inspector attributes; they do nothing).
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Each constructor drops its argument, so reflection finds no group, condition or width here,
    /// unlike Odin's attributes, which keep them.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class BoxGroupAttribute : Attribute { public BoxGroupAttribute(string group) { } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class HorizontalGroupAttribute : Attribute { public HorizontalGroupAttribute(string group = null) { } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class VerticalGroupAttribute : Attribute { public VerticalGroupAttribute(string groupId) { } }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class LabelWidthAttribute : Attribute { public LabelWidthAttribute(float width) { } }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ShowIfAttribute : Attribute { public ShowIfAttribute(string condition) { } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class OnValueChangedAttribute : Attribute { public OnValueChangedAttribute(string action) { } }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class EnumToggleButtonsAttribute : Attribute { }
}
