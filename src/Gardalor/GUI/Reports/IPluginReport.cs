namespace Gardalor.GUI.Reports
{
    /// <summary>
    /// A report that a plugin brings; it is offered only while its plugin is attached to a channel
    /// (see ReportAttachToPluginAttribute).
    /// </summary>
    public interface IPluginReport : IReport
    {
    }
}
