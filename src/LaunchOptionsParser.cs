/*
 * Decodes the text between the first and second colon into UnionLaunchOptions.
 */
using Gardalor;
using Gardalor.CommandLineArguments;

internal static class LaunchOptionsParser
{
    public static UnionLaunchOptions ParseLaunchOptions(string input) => ArgumentDeserializer
        .Deserialize<UnionLaunchOptions>(
            ArgumentDecoder.Decode(input.Split(':')[1]));
}
