using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Отдает клиенту общую конфигурацию: the common config the server holds (ICommonConfigReader).
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true)]
    public class CommonConfigRequestProcessor : SingleObjectRequestProcessor<CommonConfigRequest, CommonConfig>
    {
        private readonly ICommonConfigReader _configReader;

        public CommonConfigRequestProcessor(ICommonConfigReader configReader)
        {
            _configReader = configReader;
        }

        public override string ToString()
        {
            return "CommonConfigRequestProcessor";
        }

        protected override CommonConfig ProcessAndGetResult(CommonConfigRequest request)
        {
            return _configReader.GetCommonConfig();
        }
    }
}
