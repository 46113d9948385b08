using System;

namespace Script.UILogic.Setting
{
    /// <summary>
    /// Marks a field that the view fills with one of its objects.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AssetReferenceAttribute : Attribute
    {
    }
}
