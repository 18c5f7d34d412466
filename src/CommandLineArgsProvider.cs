/// <summary>
/// Parses the command-line arguments once, on the first read of ServerInstance. If Create returns
/// null or throws, a default CommandLineArgs is used instead, and a thrown exception is logged.
/// </summary>
class CommandLineArgsProvider
{
    private readonly System.Lazy<Gardalor.CommandLineArgs> _commandLineArgs;

    public CommandLineArgsProvider()
    {
        // With PublicationOnly, concurrent first readers may each run this factory; the first
        // result to finish is kept for all of them.
        _commandLineArgs = new System.Lazy<Gardalor.CommandLineArgs>(() =>
        {
            try
            {
                return Gardalor.CommandLineArgs.Create() ?? new Gardalor.CommandLineArgs();
            }
            catch (System.Exception ex)
            {
                LogHost.LogException(ex, "{C1F71883-B5C1-4D12-A43A-89AA41949CAE}");

                return new Gardalor.CommandLineArgs();
            }
        }, System.Threading.LazyThreadSafetyMode.PublicationOnly);
    }

    public int ServerInstance
    {
        get { return _commandLineArgs.Value.ServerInstance; }
    }
}
