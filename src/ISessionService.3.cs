/*
 * Opens a session from session settings and merged settings, and returns videowall config stores
 * per auth info and name.
 */
using Gardalor;

public interface ISessionService : IService
{
    MergedSettings OpenSession(SessionSettings sessionSettings, MergedSettings settings);

    IVideowallConfigStore GetVideowallConfigStore(AuthInfo authInfo, string name);
}
