/*
 * Turns an enum value into display text by looking up its resource key and translating that key.
 */
using System;
using Localization;

static class EnumLocalizationExtensions
{
    public static string GetLocalizedName(this Enum value)
    {
        var key = ChannelStreamTypeNames.GetResourceKey(value);
        return LocalizationManager.Instance.Translate(key);
    }
}
