/*
 * Carries the old and the new common config to handlers of a pending change, and gives them a
 * writable CancelChange flag that starts false.
 */
namespace Gardalor.Config
{
    public class CommonConfigChangingEventArgs
    {
        public CommonConfig OldCommonConfig { get; private set; }

        public CommonConfig NewCommonConfig { get; private set; }

        public bool CancelChange { get; set; }

        public CommonConfigChangingEventArgs(CommonConfig oldCommonConfig, CommonConfig newCommonConfig)
        {
            OldCommonConfig = oldCommonConfig;
            NewCommonConfig = newCommonConfig;
            CancelChange = false;
        }
    }
}
