using System;
using UnityEngine;

/// <summary>
/// This unity attribute decorates a monobehaviour field with a button for a named method in the unity inspector.
/// When the button is pressed in the editor, it will execute the given method in edit or playmode.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : PropertyAttribute
{
    /// <summary>
    /// Width in inspector pixels used when ButtonWidth is not set.
    /// </summary>
    public static readonly float kDefaultButtonWidth = 120;

    public readonly string MethodName;

    private float buttonWidth = kDefaultButtonWidth;

    /// <summary>
    /// The method is looked up by its name string, so renaming the method breaks the button.
    /// </summary>
    public InspectorButtonAttribute(string MethodName)
    {
        this.MethodName = MethodName;
    }

    public float ButtonWidth
    {
        get
        {
            return this.buttonWidth;
        }

        set
        {
            this.buttonWidth = value;
        }
    }
}
