using UnityEngine;

//allows the use of attributes to display some non binding helping text in the inspector for variables/fields
[System.AttributeUsage(System.AttributeTargets.Field, Inherited = true)]
public class HelpAttribute : PropertyAttribute
{
    /// <summary>
    /// Set once by the constructor and read-only afterwards.
    /// </summary>
    public readonly string text;

    public HelpAttribute(string text)
    {
        this.text = text;
    }

}
