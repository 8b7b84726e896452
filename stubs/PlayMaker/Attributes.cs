// Stand-in for PlayMaker's action attributes and the enums they take (editor hints; ArrayEditor also sets an FsmArray's element type).
using System;

namespace HutongGames.PlayMaker
{
    public enum ActionCategory { StateMachine }

    public enum VariableType { Unknown, Float, String }

    public class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { }
        public ActionCategoryAttribute(ActionCategory category) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { }
    }

    public class RequiredFieldAttribute : Attribute { }

    public class ObjectTypeAttribute : Attribute
    {
        public ObjectTypeAttribute(Type objectType) { }
    }

    public class ArrayEditorAttribute : Attribute
    {
        public readonly VariableType VariableType;
        public ArrayEditorAttribute(VariableType variableType) { VariableType = variableType; }
    }
}
