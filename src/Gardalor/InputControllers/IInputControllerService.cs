using System.Threading.Tasks;

namespace Gardalor.InputControllers
{
    /// <summary>
    /// Finds the input controllers of one kind; plugins register such services with
    /// PluginHost.RegisterInputControllerService, which creates them by their Guid.
    /// </summary>
    public interface IInputControllerService
    {
        Task<IInputController[]> FindDevicesAsync(bool findAll);
    }
}
