/*
 * Turns one typed console line into a command name plus its arguments, which the listener then
 * hands to an executor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class ConsoleCommand
{
    private readonly string name;
    private readonly string[] parameters;
    
    /// <summary>
    /// The null check on the array comes before the name check. An empty array is valid and means a
    /// command with no arguments.
    /// </summary>
    private ConsoleCommand(string name, params string[] parameters)
    {
        if (parameters == null)
        {
            throw new ArgumentNullException("parameters");
        }

        if (string.IsNullOrWhiteSpace(name))
        {
            throw new ArgumentException("name");
        }

        this.name = name;
        this.parameters = parameters;
    }

    internal static ConsoleCommand Parse(string line)
    {
        // This check sits outside the try, so a blank line raises ArgumentException rather than
        // ConsoleException. The listener skips blank lines before calling Parse.
        if (string.IsNullOrWhiteSpace(line))
        {
            throw new ArgumentException("line");
        }

        try
        {
            // The split is on single spaces, so repeated spaces yield empty arguments. For
            // example, "  run  a " trims to "run  a" and splits into "run", "", "a", giving Name
            // "run" and Parameters ["", "a"].
            string[] ss = line.Trim().Split(' ').Select(s => s.Trim()).ToArray();
            string name = ss.First();
            List<string> parameters = new List<string>();
            if (ss.Length > 1)
            {
                for (int i = 1; i < ss.Length; i++)
                {
                    parameters.Add(ss[i]);
                }
            }

            return new ConsoleCommand(name, parameters.ToArray());
        }
        catch (Exception exc)
        {
            // Any failure inside the try is wrapped in ConsoleException. This lets the listener
            // print the error and keep reading.
            throw new ConsoleException("Unexcpected error while parsing the command.", exc);
        }
    }

    public string Name
    {
        get { return name; }
    }

    public string[] Parameters
    {
        get { return parameters; }
    }
}
