namespace Gardalor.ClientServer
{
    /// <summary>
    /// Тестовая команда: the exchange itself is the test, so nothing more is done.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true)]
    public class TestCommandProcessor : RequestProcessor<TestCommand>
    {
        public override string ToString()
        {
            return "TestCommandProcessor";
        }

        protected override void ProcessRequestInternal(TestCommand request)
        {
        }
    }
}
