/*
 * Turns an enum value into display text: the text of its Description attribute, or the member name
 * when it has none, passed through the localization manager's Translate.
 */
using System;
using System.ComponentModel;
using Localization;

public static class EnumExtensions
{
    public static string GetDescription(this Enum value)
    {
        object[] attributes =
            value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof (DescriptionAttribute), false);

        var descrInvariant = attributes.Length == 0 ? value.ToString() : ((DescriptionAttribute) attributes[0]).Description;

        return LocalizationManager.Instance.Translate(descrInvariant);
    }
}
