/*
 * Asynchronous contract that starts and stops analysis and turns plugin commands into object
 * results.
 */
using System.Threading.Tasks;
using Gardalor.RealTimeFrameProviding;

public interface IAnalystCommandProcessor
{
    Task StartAnalysis();
    Task StopAnalysis();
    Task<object> ProcessAnalystCommandAsync(PluginCommand pluginCommand);
}
