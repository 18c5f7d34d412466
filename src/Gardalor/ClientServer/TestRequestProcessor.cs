using System.Threading;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Тестовый потоковый запрос: sends chunksCount chunks of chunkSize test bytes (each byte the
    /// chunk's number), delay ms apart, as raw parts.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedLicense = true)]
    public class TestRequestProcessor : StreamedRequestProcessor<TestRequest, byte[]>
    {
        private readonly DataQueue<byte[]> _queue = new DataQueue<byte[]>(32);
        private int _chunksQueued;
        private int _chunksCount;

        public TestRequestProcessor()
        {
            queueReader = _queue;
        }

        public override string ToString()
        {
            return "TestRequestProcessor";
        }

        protected override bool NeedSerializeResponseData
        {
            get { return false; }
        }

        protected override bool _WorkDone
        {
            get { return _chunksQueued >= _chunksCount && _queue.Count <= 0; }
        }

        protected override void _Initialize(TestRequest request)
        {
            _chunksCount = request.chunksCount;
        }

        protected override void _PrepareDataForSending(TestRequest request)
        {
            if (_chunksQueued >= _chunksCount)
                return;
            if (_chunksQueued > 0 && request.delay > 0)
                Thread.Sleep(request.delay);

            var chunk = new byte[request.chunkSize];
            for (int i = 0; i < chunk.Length; i++)
                chunk[i] = (byte)_chunksQueued;
            _queue.Enqueue(chunk);
            _chunksQueued++;
        }

        protected override void _Release()
        {
        }
    }
}
