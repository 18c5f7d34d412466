/*
 * Service that yields a ConfigValue, either evaluated from a locator or the default.
 */
using Gardalor;

public interface IConfigValueService : IService
{
    ConfigValue Evaluate(IRawFramesProviderLocator locator);

    ConfigValue GetDefault();
}
