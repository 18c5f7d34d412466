using System;
using System.ComponentModel;
using Localization;

/// <summary>
/// Localization keys of enum values (stream types, statuses): the key is the value's [Description], or its name
/// when it has none.
/// </summary>
public static class ChannelStreamTypeNames
{
    public static string GetResourceKey(Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        var attributes = field == null
            ? new object[0]
            : field.GetCustomAttributes(typeof(DescriptionAttribute), false);
        return attributes.Length == 0 ? value.ToString() : ((DescriptionAttribute)attributes[0]).Description;
    }

    public static string GetLocalizationKey(Enum value)
    {
        return GetResourceKey(value);
    }

    /// <summary>
    /// The value's text in the current language.
    /// </summary>
    public static string GetDescription(Enum value)
    {
        return LocalizationManager.Instance.Translate(GetResourceKey(value));
    }
}
