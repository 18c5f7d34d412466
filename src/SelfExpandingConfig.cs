using Gardalor.Config;

/// <summary>
/// The services the self-expanding configuration works through: the signed-in session and the
/// general config parameters. The host hands them on once its services are built.
/// </summary>
internal static class SelfExpandingConfig
{
    private static IAuthenticationSession _authenticationSession;
    private static IGeneralConfigParamsReader _generalConfigParamsReader;

    public static void SetDependencies(IAuthenticationSession authenticationSession,
        IGeneralConfigParamsReader generalConfigParamsReader)
    {
        _authenticationSession = authenticationSession;
        _generalConfigParamsReader = generalConfigParamsReader;
    }
}
