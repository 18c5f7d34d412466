/*
 * Turns one console input line into a command name and a parameter list. Parse splits the line on
 * spaces and wraps any failure during parsing in a CommandException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class ConsoleCommand
{
    readonly string _name;
    readonly string[] _parameters;

    public string Name { get { return _name; } }
    public string[] Parameters { get { return _parameters; } }

    ConsoleCommand(string name, params string[] parameters)
    {
        if (parameters == null)
            throw new ArgumentNullException("parameters");

        if (String.IsNullOrWhiteSpace(name))
            throw new ArgumentException("name");

        this._name = name;
        this._parameters = parameters;
    }

    internal static ConsoleCommand Parse(string line)
    {
        // A blank or whitespace-only line throws ArgumentException here, before the try, so it is
        // not wrapped in a CommandException.
        if (String.IsNullOrWhiteSpace(line))
            throw new ArgumentException("line");

        try
        {
            // The split is on single spaces only, so repeated spaces leave empty tokens that are
            // kept as parameters; for example "move  5" gives name "move" and parameters "" and
            // "5".
            var nameParametersString = line.Trim().Split(' ').Select(s => s.Trim()).ToArray();
            var name = nameParametersString.First();
            var parameters = new List<string>();
            if (nameParametersString.Length > 1)
            {
                for (int i = 1; i < nameParametersString.Length; i++)
                    parameters.Add(nameParametersString[i]);
            }

            return new ConsoleCommand(name, parameters.ToArray());
        }
        catch (Exception exception)
        {
            throw new CommandException("Unexcpected error while parsing the command.", exception);
        }
    }
}
