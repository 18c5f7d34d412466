/*
 * Declares the settings contract for a send-scheduled-report action: a plugin client tool set and
 * a security channel, both readable and writable.
 */
namespace Gardalor.Action_
{
    using Gardalor.Config;

    public interface ISendScheduledReportActionSettingsControl
    {
        IPluginClientToolSet PluginClientToolSet
        {
            get;
            set;
        }

        SecChannel SecChannel { get; set; }
    }
}
