// Stand-in for Odin Inspector (Sirenix.OdinInspector): only what the game calls (inspector attributes; they do nothing).
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class BoxGroupAttribute : Attribute { public string GroupID; public BoxGroupAttribute(string group) { GroupID = group; } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class HorizontalGroupAttribute : Attribute { public string GroupID; public HorizontalGroupAttribute(string group = "_DefaultHorizontalGroup") { GroupID = group; } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class VerticalGroupAttribute : Attribute { public string GroupID; public VerticalGroupAttribute(string groupId) { GroupID = groupId; } }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class LabelWidthAttribute : Attribute { public float Width; public LabelWidthAttribute(float width) { Width = width; } }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ShowIfAttribute : Attribute { public string Condition; public ShowIfAttribute(string condition) { Condition = condition; } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class OnValueChangedAttribute : Attribute { public string Action; public OnValueChangedAttribute(string action) { Action = action; } }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class EnumToggleButtonsAttribute : Attribute { }
}
