using System;
using System.IO;

public class CommandUtils
{
    public static CommandTypes ParseCommandType(string command)
    {
        // The match is case-insensitive, so "GET_SYSTEMS" also maps to GetSystems. Anything
        // unmatched gives Unknown. Null throws.
        command = command.ToLower();
        if (command == "get_systems") return CommandTypes.GetSystems;
        else if (command == "get_servers") return CommandTypes.GetServers;
        else if (command == "get_channels") return CommandTypes.GetChannels;
        else return CommandTypes.Unknown;
    }

    /// <summary>
    /// Two objects count as equal when their BinarySerializer output matches byte for byte. Both
    /// must be serializable. A serialization error is logged and rethrown rather than treated as
    /// "not equal".
    /// </summary>
    public static bool AreObjectsEqual(object first, object second)
    {
        try
        {
            byte[] firstBytes, secondBytes;
            using (MemoryStream firstStream = new MemoryStream())
            {
                BinarySerializer.Serialize(firstStream, first);
                firstBytes = firstStream.ToArray();
            }
            using (MemoryStream secondStream = new MemoryStream())
            {
                BinarySerializer.Serialize(secondStream, second);
                secondBytes = secondStream.ToArray();
            }
            if (firstBytes.Length != secondBytes.Length)
                return false;
            for (int i = 0; i < firstBytes.Length; i++)
            {
                if (firstBytes[i] != secondBytes[i])
                    return false;
            }
            return true;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при сравнении объектов. sdh42543lj");
            throw;
        }
    }

    /// <summary>
    /// Keeps at most the first four space-separated words, each followed by a space. "a b c d e"
    /// gives "a b c d ". Consecutive spaces produce empty words that still count toward the four.
    /// Null text throws.
    /// </summary>
    public static string TakeFirstWords(string text)
    {
        string result = string.Empty;
        string[] words = text.Split(new char[]{' '});
        int count = 0;
        foreach (var word in words)
        {
            if (count < 4)
            {
                result += word;
                result += " ";
                count += 1;
            }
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
