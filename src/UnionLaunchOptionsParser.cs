/*
 * Builds UnionLaunchOptions from a command-line argument that carries Base64-encoded JSON.
 */
using Gardalor.CommandLineArguments;

internal static class UnionLaunchOptionsParser
{
    /// <summary>
    /// Only the text between the first and second colon is decoded. An argument with no colon makes
    /// the [1] index throw IndexOutOfRangeException.
    /// </summary>
    public static UnionLaunchOptions ParseUnionLaunchOptions(string argument) =>
        JsonHelper.DeserializeJson<UnionLaunchOptions>(Base64Helper.DecodeText(argument.Split(':')[1]));
}
