/*
 * Service that adds a single read-only IMcLogger property to what IService declares.
 */
using Gardalor;
using System.ServiceModel;
using System.ServiceProcess;
using Gardalor.SelfDiagnostics.Issues;
using Gardalor.SelfDiagnostics;
using Ionic.Zlib;
using System.Web;

public interface ILoggingService : IService
{
    IMcLogger Logger { get; }
}
