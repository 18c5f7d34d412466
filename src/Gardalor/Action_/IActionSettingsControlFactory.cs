/*
 * Service that builds a settings control for a given action and returns it as an untyped object.
 */
namespace Gardalor.Action_ {
    public interface IActionSettingsControlFactory : IService {
        object CreateSettingsControlFor(IAction action);
    }
}
