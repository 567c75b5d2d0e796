// Stand-in for PlayMaker (plain FSM runtime): the editor attributes on actions (no effect here).
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// PlayMaker's ActionCategory and UIHint enums have many more members. This stub has only these
    /// two of each, so other values cannot be used here.
    /// </summary>
    public enum ActionCategory { Transform, Particle }

    public enum UIHint { None, Variable }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public string Category { get; }
        public ActionCategoryAttribute(string category) { Category = category; }
        public ActionCategoryAttribute(ActionCategory category) { Category = category.ToString(); }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        public string Text { get; }
        public TooltipAttribute(string text) { Text = text; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHint Hint { get; }
        public UIHintAttribute(UIHint hint) { Hint = hint; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ArrayEditorAttribute : Attribute
    {
        public VariableType ElementType { get; }
        public ArrayEditorAttribute(VariableType elementType) { ElementType = elementType; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HasFloatSliderAttribute : Attribute
    {
        public float Min { get; }
        public float Max { get; }
        public HasFloatSliderAttribute(float min, float max) { Min = min; Max = max; }
    }
}
