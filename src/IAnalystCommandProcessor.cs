/*
 * Starts and stops analysis asynchronously and runs a plugin command, returning its result as an
 * object.
 */
using System.Threading.Tasks;
using Gardalor.RealTimeFrameProviding;

public interface IAnalystCommandProcessor
{
    Task StartAnalysis();
    Task StopAnalysis();
    Task<object> ProcessAnalystCommandAsync(PluginCommand pluginCommand);
}
