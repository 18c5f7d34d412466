/*
 * Static helpers for parsing commands, comparing objects byte by byte and trimming text to its
 * first words; they share no state and can be called in any order.
 */
using System;
using System.IO;

public class CommandHelpers
{
    public static CommandTypes ParseCommandType(string command)
    {
        // Matching ignores case because the input is lowered first, and any other text, such as
        // "list", gives Unknown; a null command throws here.
        command = command.ToLower();
        if (command == "get_systems")
        {
            return CommandTypes.GetSystems;
        }

        if (command == "get_servers")
        {
            return CommandTypes.GetServers;
        }

        if (command == "get_channels")
        {
            return CommandTypes.GetChannels;
        }

        return CommandTypes.Unknown;
    }

    /// <summary>
    /// Two objects count as equal only when BinarySerializer writes identical bytes for them, so
    /// equal values whose serialized forms differ compare unequal.
    /// </summary>
    public static bool AreObjectsEqual(object first, object second)
    {
        try
        {
            byte[] firstBytes;
            byte[] secondBytes;

            using (var stream = new MemoryStream())
            {
                BinarySerializer.Serialize(stream, first);
                firstBytes = stream.ToArray();
            }

            using (var stream = new MemoryStream())
            {
                BinarySerializer.Serialize(stream, second);
                secondBytes = stream.ToArray();
            }

            // A length mismatch settles the result before the byte loop runs.
            if (firstBytes.Length != secondBytes.Length)
            {
                return false;
            }

            for (int index = 0; index < firstBytes.Length; index++)
            {
                if (firstBytes[index] != secondBytes[index])
                {
                    return false;
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            // Serialization errors are logged and then rethrown, so callers still get the original
            // exception.
            LogHost.LogException(ex, "Error when comparing objects.SDH42543LJ.");
            throw;
        }
    }

    /// <summary>
    /// Returns up to four space-separated words, each followed by a space, so "a b c d e" gives "a
    /// b c d " with a trailing space; runs of spaces yield empty words that still count toward the
    /// four.
    /// </summary>
    public static string GetFirstWords(string text)
    {
        const int maxWords = 4;
        string result = string.Empty;
        int taken = 0;

        foreach (string word in text.Split(' '))
        {
            if (taken >= maxWords)
            {
                break;
            }

            result += word + " ";
            taken++;
        }

        return result;
    }

    public enum CommandTypes
    {
        Unknown = 0,
        GetSystems = 1,
        GetServers = 2,
        GetChannels = 3,
    }
}
