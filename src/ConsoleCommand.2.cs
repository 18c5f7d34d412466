/*
 * Holds a console command name and its parameters, parsed from one input line.
 */
using System;
using System.Linq;

public sealed class ConsoleCommand
{
	private readonly string _name;
	private readonly string[] _parameters;

	public string Name => _name;
	public string[] Parameters => _parameters;

	private ConsoleCommand(string name, params string[] parameters)
	{
		if (parameters == null)
			throw new ArgumentNullException(nameof(parameters));
		if (string.IsNullOrWhiteSpace(name))
			throw new ArgumentException(nameof(name));
		_name = name;
		_parameters = parameters;
	}

	internal static ConsoleCommand Parse(string line)
	{
		if (string.IsNullOrWhiteSpace(line))
			throw new ArgumentException(nameof(line));
		try
		{
			// Splits on single spaces, so "go  fast" yields name "go" and parameters "" and
			// "fast"; empty entries are kept.
			var args = line.Trim().Split(new[] { ' ' }).Select(s => s.Trim()).ToArray();
			var name = args.First();
			var parameters = new System.Collections.Generic.List<string>();
			if (args.Length > 1)
				for (var i = 1; i < args.Length; i++)
					parameters.Add(args[i]);
			return new ConsoleCommand(name, parameters.ToArray());
		}
		catch (Exception ex)
		{
			throw new CommandException("Unexcpected error while parsing the command.", ex);
		}
	}
}
