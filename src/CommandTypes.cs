/*
 * Maps a command string to a command kind, compares two objects by their BinaryFormatter bytes,
 * and keeps the first four space-separated pieces of a text; the three helpers share no state.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class CommandParser
{
	public enum CommandTypes
	{
		Unknown,
		GetSystems,
		GetServers,
		GetChannels
	}
	public static CommandTypes ParseCommandType(string command)
	{
		// Lowercasing makes the match case-insensitive; a null command throws here.
		command = command.ToLower();

		if (command == "get_systems")
		{
			return CommandTypes.GetSystems;
		}
		else if (command == "get_servers")
		{
			return CommandTypes.GetServers;
		}
		else if (command == "get_channels")
		{
			return CommandTypes.GetChannels;
		}
		else
		{
			return CommandTypes.Unknown;
		}
	}
	public static bool SerializedEquals(object first, object second)
	{
		try
		{
			byte[] c, d;

			using (MemoryStream ms = new MemoryStream())
			{
				BinaryFormatter bf = new BinaryFormatter();

				bf.Serialize(ms, first);
				c = ms.ToArray();
			}

			using (MemoryStream ms = new MemoryStream())
			{
				BinaryFormatter bf = new BinaryFormatter();

				bf.Serialize(ms, second);
				d = ms.ToArray();
			}

			if (c.Length != d.Length)
			{
				return false;
			}

			for (int i = 0; i < c.Length; i++)
			{
				if (c[i] != d[i])
				{
					return false;
				}
			}

			return true;
		}
		catch (Exception ex)
		{
			ErrorLogger.LogException(ex, "Ошибка при сравнении объектов. sdh42543lj");
			// The failure is logged, then rethrown so callers still see it.
			throw;
		}
	}
	public static string TrimToFourWords(string text)
	{
		string output = string.Empty;
		string[] names = text.Split(' ');

		int n = 0;

		foreach (string name in names)
		{
			// Empty pieces from repeated spaces count toward the four, and each kept piece gets a
			// trailing space: "a  b c d e" gives "a  b c ".
			if (n < 4)
			{
				output += name;
				output += " ";
				n++;
			}
		}

		return output;
	}
}
