/*
 * Answers one request with a stream of data objects, writing them until the subclass reports the
 * work done, the host closes, or the client stops taking data. The sealed ProcessRequestInternal
 * drives the lifecycle. _Initialize must leave queueReader assigned. _PrepareDataForSending is
 * called whenever the queue is empty. _Release runs after the loop exits. Each object is either
 * serialized, split, encoded and framed with a part header, or framed directly as a byte array
 * when NeedSerializeResponseData is false. A static counter tracks how many processors are inside
 * the loop at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using CommonTools;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Обработчик запросов с возвратом потоковых данных
    /// </summary>
    /// <typeparam name="TRequestType">Тип принимаемого запроса</typeparam>
    /// <typeparam name="TData">Отдаваемый тип данных</typeparam>
    public abstract class StreamedRequestProcessor<TRequestType, TData> : RequestProcessor<TRequestType>
        where TRequestType : ServerRequest
        where TData : class
    {
        /// <summary>
        /// Пауза между проверками очереди данных для отсылки, мсек
        /// </summary>
        protected const int waitAllTimeout = 1000;

        /// <summary>
        /// Changed only with Interlocked, incremented on entry to the loop and decremented in its
        /// finally block, so concurrent processors can update it.
        /// </summary>
        private static int activeSRProcessors;
        private static int srProcessorsCounter;

        /// <summary>
        /// Возвращает признак того, что работа с клиентом закончилась
        /// </summary>
        protected abstract bool _WorkDone { get; }

        /// <summary>
        /// Возвращает очередной объект данных для отсылки
        /// </summary>
        protected IQueueReader<TData> queueReader;

        /// <summary>
        /// This many consecutive idle passes abort the stream. Each pass whose queue stays empty
        /// waits up to waitAllTimeout in Dequeue.
        /// </summary>
        protected int waitActivityMaxCnt = 50;
     
        private readonly PooledBufferStorage _streamRequestProcessorBytesStorage = new PooledBufferStorage(16777216L, 524288);
        /// <summary>
        /// Set when a write fails or the idle limit is reached. Once set, the inner part loop
        /// breaks and the main loop exits.
        /// </summary>
        private volatile bool _abort;
        /// <summary>
        /// Passed to the writer factory and used to scale its timeout. It is 1 by default and
        /// doubled for peer-to-peer in AfterConstruct.
        /// </summary>
        private byte _maxSentObjects = 1;
        protected abstract void _Initialize(TRequestType request);
        protected abstract void _PrepareDataForSending(TRequestType request);
        protected abstract void _Release();

        protected byte MaxSentObjects
        {
            get
            {
                return _maxSentObjects;
            }
            set
            {
                _maxSentObjects = value;
            }
        }

        /// <summary>
        /// Надо ли сериализовывать передаваемые объекты
        /// </summary>
        protected virtual bool NeedSerializeResponseData
        {
            get
            {
                return true;
            }
        }

        public static int ActiveSRProcessors
        {
            get
            {
                return activeSRProcessors;
            }
        }

        /// <summary>
        /// Количество обработчиков запросов типа "Стрим"
        /// </summary>
        public static int SRProcessorsCounter
        {
            get
            {
                return srProcessorsCounter;
            }
            set
            {
                srProcessorsCounter = value;
            }
        }

        protected virtual bool _CheckDataBeforeSending(TData obj)
        {
            return true;
        }

        /// <summary>
        /// Обработка запроса с поточным ответом
        /// </summary>
        /// <param name="request">Обрабатываемый запрос</param>
        protected sealed override void ProcessRequestInternal(TRequestType request)
        {
            // The writer timeout is waitAllTimeout times MaxSentObjects but never below 15000 ms.
            // With the default of 1 it is max(1000, 15000) = 15000, and the peer-to-peer value of
            // 2 still gives 15000. Only 16 or more raises it; for example, 20 gives 20000.
            using (var writer = ApplicationHost.CoreServices.GetStreamWriterFactory().CreateWriter(OutputStream, MaxSentObjects, Math.Max(waitAllTimeout * MaxSentObjects, 15000)))
            {
                // Пропуск данных за waitActivityMaxCnt обработок запроса считается признаком того, что выдача данных
                // запросчу прекратилась, и надо освободить поток.
                int activityPause = 0;

                // Регистрация обработчика для наблюдения.
                Interlocked.Increment(ref activeSRProcessors);

                try
                {
                    _Initialize(request);

                    // Main loop to managage requests and transmit responses
                    queueReader.IsClientServerQueue = true;
                    // Each pass handles at most one dequeued object, and the three exit conditions
                    // are checked again before every pass.
                    while (!ClosingDelegate() && !_WorkDone && !_abort)
                    {
                        // Запрашиваем данные для отсылки, если внутренний буфер пуст
                        if (!queueReader.HasData)
                        {
                            // More data is requested only when the reader is empty, so anything
                            // already queued is sent before the subclass prepares more.
                            _PrepareDataForSending(request);
                        }
                        
                        // A null result, meaning nothing arrived within waitAllTimeout, is counted
                        // below as an idle pass.
                        TData dataObj = queueReader.Dequeue(waitAllTimeout);

                        try
                        {

                        // Отсылка ответа
                        if (dataObj != null && !ClosingDelegate() && !_abort && _CheckDataBeforeSending(dataObj))
                        {
                            // Сброс счетчика активности обработчика запроса
                            activityPause = 0;

                            if (NeedSerializeResponseData)
                            {
                                // Сериализация данных запроса
                                var sendObjs = Serializer.Split(dataObj);
                                // Every part is encoded before any is written. Each write then
                                // prefixes the part with its header and copies header and payload
                                // into one pooled buffer, so each part goes out in a single Write.
                                var encryptedInfo = new List<ReusableArray<byte>>();
                                for (int i = 0; i < sendObjs.Count; i++)
                                {
                                    encryptedInfo.Add(Cipher.Encode(sendObjs[i]));
                                }
                                for (int j = 0; j < encryptedInfo.Count; j++)
                                {
                                    // This check runs before each part, so a close or abort stops
                                    // mid-object instead of writing the remaining parts.
                                    if (ClosingDelegate() || _abort)
                                    {
                                        break;
                                    }
                                    byte[] sizeBytes = HttpHelper.GetPartHeader(encryptedInfo[j]);
                                    var wholeBytes = new ReusableArray<byte>(_streamRequestProcessorBytesStorage, sizeBytes.Length + encryptedInfo[j].Length);
                                    Buffer.BlockCopy(sizeBytes, 0, wholeBytes.Data, wholeBytes.Offset, sizeBytes.Length);
                                    Buffer.BlockCopy(encryptedInfo[j].Data, 0, wholeBytes.Data, wholeBytes.Offset + sizeBytes.Length, encryptedInfo[j].Length);
                                    bool isOk = writer.Write(wholeBytes);

                                    // A failed write sets _abort, so the next part's check breaks
                                    // out and the main loop ends after this pass.
                                    if (!isOk)
                                    {
                                        _abort = true;
                                    }
                                }
                            }
                            else
                            {
                                // With serialization off, TData is cast to a byte array and framed
                                // the same way, but without splitting or encoding.
                                var dataToWrite = dataObj as byte[];
                                byte[] sizeBytes = HttpHelper.GetPartHeader(dataToWrite.Length);
                                var wholeBytes = new ReusableArray<byte>(_streamRequestProcessorBytesStorage, sizeBytes.Length + dataToWrite.Length);
                                Buffer.BlockCopy(sizeBytes, 0, wholeBytes.Data, wholeBytes.Offset, sizeBytes.Length);
                                Buffer.BlockCopy(dataToWrite, 0, wholeBytes.Data, wholeBytes.Offset + sizeBytes.Length, dataToWrite.Length);
                                
                                bool isOk = writer.Write(wholeBytes);

                                if (!isOk)
                                {
                                    _abort = true;
                                }
                            }

                            
                        }
                        else
                        {
                            // Null data, a close, an abort or a rejection by
                            // _CheckDataBeforeSending all count as idle. Any successful send
                            // resets the count to zero.
                            activityPause++;
                        }

                        // With waitActivityMaxCnt at 50, the 50th consecutive idle pass sets
                        // _abort and the stream ends.
                        if (activityPause >= waitActivityMaxCnt)
                        {
                            _abort = true;
                        }
                        }
                        catch (Exception)
                        {

                        }
                        finally
                        {
                            // Each dequeued object that implements IReferencedData is disposed
                            // after its pass, whether it was sent, skipped or its send threw.
                            var referencedData = dataObj as IReferencedData;
                            if (referencedData != null)
                            {
                                referencedData.Dispose();
                            }
                        }
                    }
                }
                catch (HttpListenerException)
                {
                    this.LogDebug("BeginWrite HttpListenerException.");
                }
                catch (NullReferenceException)
                {
                    this.LogDebug("BeginWrite NullReferenceException.");
                }
                finally
                {
                    // Регистрация обработчика как освобожденного
                    Interlocked.Decrement(ref activeSRProcessors);

                    // The reader and the subclass resources are released first. The pooled buffer
                    // storage is disposed last, after every write that used its buffers has been
                    // issued.
                    queueReader.Dispose();
                    this.LogDebug(string.Format(" Releasing:  abort={0}, name={1}", _abort, ToString()));

                    _Release();
                    _streamRequestProcessorBytesStorage.Dispose();
                }
            }
        }

        protected override void AfterConstruct()
        {
            // Runs after construction, so MaxSentObjects holds its default and peer-to-peer turns
            // 1 into 2.
            if (NetworkType == NetworkType.PeerToPeer)
            {
                MaxSentObjects *= 2;
            }
        }
    }
}
