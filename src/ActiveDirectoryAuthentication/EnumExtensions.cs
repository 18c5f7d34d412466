/*
 * Gets a display string for an enum value: nHLlwJO3JEw turns the value into a string, which
 * FCHoDKfwqTJ then maps.
 */
using System;

namespace ActiveDirectoryAuthentication
{
  internal static class EnumExtensions
  {
    public static string GetTranslatedName(this Enum value)
    {
      var tmpEnumName = FPuwtrlniVJtOi8EbWOB.iBXU0Klw3N9P4oICDl1i.nHLlwJO3JEw(value);
      return t9kiZkoDsmlwZSpCin08.G0K4BaoD8GyOquhGJ3LL.eaTonPXYahr().FCHoDKfwqTJ(tmpEnumName);
    }
  }
}
