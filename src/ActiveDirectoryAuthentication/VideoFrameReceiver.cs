/*
 * Turns a changing FrameRequest into a stream of decoded frames and switches decodings without a
 * gap. New requests reach onNewParametersWasComputed, are stored in _currentPosition and are
 * debounced by one background task until they hold still for 16 ms; getWhichDecodingNow then
 * builds a decoding through createDecoding. The active decoding in _nextDecoding feeds
 * FrameDecoded, while a replacement waits in _currentlyRunningDecoding until onNextDecodingReady
 * promotes it on its first good frame and raises CurrentFrameChanged. StartReceiving must run
 * before anything decodes; Stop and Dispose tear decodings down, and shared fields are guarded by
 * _lockObject.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.DecodingSystem;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace ActiveDirectoryAuthentication
{
    /// <summary>
    /// Получает видео с уже декодированными кадрами для просмотра
    /// </summary>
    public class VideoFrameReceiver : IDisposable
    {
        /// <summary>
        /// Класс для получения параметров оптимального видео
        /// </summary>
        private readonly
            ValueBroadcaster
            _optimalDecodedVideoParametersGetter = new ValueBroadcaster();

        /// <summary>
        /// Объект, чтобы захватывать блокировку
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// Вызывается, когда закончен декодинг кадра
        /// или произошла ошибка в декодинге
        /// </summary>
        public event Action<
                    DecodedFrameStatus,
                    DecodedFrame
                    > FrameDecoded;

        /// <summary>
        /// Вызывается, когда вычислились parameters
        /// оптимального видео для декодирования и запуска
        /// </summary>
        public event Action<
                    FrameRequest
                    > CurrentFrameChanged;
        
        /// <summary>
        /// Вычисленные параметры видео
        /// </summary>
        public FrameRequest CurrentFrame
        {
            get
            {
                // Returns the parameters of the decoding whose frames currently reach
                // FrameDecoded, not the latest request kept in _currentPosition; a pending
                // replacement only shows up here after onNextDecodingReady promotes it.
                lock (_lockObject)
                {
                    if (_isDisposed)
                    {
                        return null;
                    }

                    return _computedDecodedVideo;
                }
            }
        }

        /// <summary>
        /// Вычислитель для оптимального проигрываемого видео
        /// </summary>
        private OptimalFrameCalculator _optimalDecodedVideoCalculator;

        /// <summary>
        /// Параметры для декодирования видео
        /// </summary>
        private FrameRequest _computedDecodedVideo;

        /// <summary>
        /// Последнее декодирование, которое сейчас работает
        /// </summary>
        private DecodingOperation<DecodedFrame> _currentlyRunningDecoding;

        /// <summary>
        /// Следующие параметры для кодирования видео
        /// </summary>
        private FrameRequest _nextVideoDecdoingParameters;

        /// <summary>
        /// Следующее декодирование
        /// </summary>
        private DecodingOperation<DecodedFrame> _nextDecoding;

        /// <summary>
        /// Этот ли объект Disposed
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Таск с параметрами для декодирования видео
        /// </summary>
        private Task _taskForGettingParametersForDecoding;

        /// <summary>
        /// Провайдер для декодированных видео
        /// </summary>
        private DecodedVideoProvider
            _decodedVideoProvider;

        /// <summary>
        /// Провайдер для нededecoded видео
        /// </summary>
        private IRawFramesProvider _rawFramesProvider;

        /// <summary>
        /// Провайдер для дополнительной информации декодирования видео
        /// </summary>
        private AdditionalDecodingInfo
            _additionalDecodingInfo;

        /// <summary>
        /// Последние вычисленные параметры видео
        /// </summary>
        private FrameRequest _currentPosition;

        /// <summary>
        /// Текущий запрос кадра с временем
        /// </summary>
        private BitmapWithTimeProvider _channelState;

        /// <summary>
        /// Текущее состояние приема
        /// </summary>
        public ReceiverModels.ReceiverState Status
        {
            // Replaced by onNextDecodingReadyAndSendEventAboutgot from each non-null decoded frame
            // without taking _lockObject, and GetBitmapWithTimeAsync passes its current value to
            // each new BitmapWithTimeProvider.
            get;
            private set;
        } = ReceiverModels.ReceiverState.GISJBIoKyur;

        public VideoFrameReceiver()
        {
            // Hands onNewParametersWasComputed to QkC3oBMm2Xx on the broadcaster; Dispose later
            // passes the same handler to tn13oEkRxLG.
            _optimalDecodedVideoParametersGetter.QkC3oBMm2Xx(onNewParametersWasComputed);
        }
        
        /// <summary>
        /// Освобождает ресурсы
        /// </summary>
        public void Dispose()
        {
            // The whole teardown runs under _lockObject, so the debounce loop and decoding
            // callbacks, which check _isDisposed under the same lock, see either a running or a
            // fully disposed receiver.
            lock (_lockObject)
            {
                // A second Dispose call returns here and does nothing.
                if (_isDisposed)
                {
                    return;
                }

                _optimalDecodedVideoParametersGetter.tn13oEkRxLG(onNewParametersWasComputed);
                // Unlike Stop, no debounce pass follows, so the shown frame is cleared directly
                // below and CurrentFrameChanged is not raised for it.
                stopReceivingVideo();
                _computedDecodedVideo = null;
                // Clearing the events drops every subscriber, so callbacks still arriving from
                // decodings after this point raise nothing.
                FrameDecoded = null;
                CurrentFrameChanged = null;
                // A debounce loop already running is not awaited; it sees _isDisposed at its next
                // lock and returns.
                _taskForGettingParametersForDecoding = null;
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Начинает клиент
        /// </summary>
        /// <param name="decodedVideoProvider">
        /// Провайдер для декодированных видео</param>
        /// <param name="rawFramesProvider">
        /// Провайдер для нededecoded видео</param>
        /// <param name="additionalDecodingInfo">
        /// Провайдер для дополнительной информации декодирования видео</param>
        /// <param name="optimalDecodedVideoCalculator">
        /// Вычислитель для оптимального проигрываемого видео</param>
        public void StartReceiving(
                DecodedVideoProvider decodedVideoProvider,
                IRawFramesProvider rawFramesProvider,
                AdditionalDecodingInfo additionalDecodingInfo,
                OptimalFrameCalculator optimalDecodedVideoCalculator
            )
        {
            // Three of the arguments raise ArgumentNullException when null, while a null
            // calculator raises ArgumentException instead.
            if (decodedVideoProvider == null)
            {
                throw new ArgumentNullException(
                    nameof(decodedVideoProvider));
            }

            if (rawFramesProvider == null)
            {
                throw new ArgumentNullException(
                    nameof(rawFramesProvider));
            }

            if (additionalDecodingInfo == null)
            {
                throw new ArgumentNullException(
                    nameof(additionalDecodingInfo));
            }

            if (optimalDecodedVideoCalculator == null)
            {
                throw new ArgumentException(
                    "optimalDecodedVideoCalculator == null");
            }

            // A second start without Stop in between throws, because only stopReceivingVideo
            // clears these two fields; these checks run before the lock is taken.
            if (_decodedVideoProvider != null)
            {
                throw new GardalorException(
                    "StartReceiveVideo -> _decodedVideoProvider != null");
            }

            if (_optimalDecodedVideoCalculator != null)
            {
                throw new GardalorException(
                    "StartReceiveVideo -> _optimalDecodedVideoCalculator != null");
            }

            lock (_lockObject)
            {
                // If Dispose already ran, the providers are not stored and no decoding is
                // scheduled.
                if (_isDisposed)
                {
                    return;
                }

                _decodedVideoProvider = decodedVideoProvider;
                _rawFramesProvider = rawFramesProvider;
                _additionalDecodingInfo = additionalDecodingInfo;
                _optimalDecodedVideoCalculator = optimalDecodedVideoCalculator;
            }

            // The calculator is handed to the broadcaster through SnJ3oe0FbJ7 outside the lock.
            _optimalDecodedVideoParametersGetter
                .SnJ3oe0FbJ7(
                _optimalDecodedVideoCalculator);

            // Feeds the broadcaster's current value from qeg3o0YVo6M straight into the debounce
            // path, so the first decoding is scheduled right after start.
            onNewParametersWasComputed(
                _optimalDecodedVideoParametersGetter
                .qeg3o0YVo6M());
        }

        /// <summary>
        /// Добавляет наблюдателя
        /// </summary>
        /// <param name="observer">
        /// Наблюдатель</param>
        public void AddObserver(IFrameObserver observer)
        {
            // Passes the observer to UVH3o5D9cJb on the broadcaster; the receiver itself keeps no
            // reference to it.
            _optimalDecodedVideoParametersGetter.UVH3o5D9cJb(observer);
        }

        /// <summary>
        /// Сбрасывает декодинг
        /// </summary>
        public void Stop()
        {
            lock (_lockObject)
            {
                // Returns when nothing was started or Stop already ran, since both fields are null
                // in either case.
                if (_optimalDecodedVideoCalculator == null &&
                    _decodedVideoProvider == null)
                {
                    return;
                }

                if (_isDisposed)
                {
                    return;
                }

                // Decodings are disposed and providers cleared here, but _computedDecodedVideo is
                // left as it is until the debounce pass below.
                stopReceivingVideo();
            }

            // Re-runs the debounce path; once the value holds still (at least about 32 ms),
            // getWhichDecodingNow finds _decodedVideoProvider null, clears _computedDecodedVideo
            // and raises CurrentFrameChanged with null if a frame had been shown.
            onNewParametersWasComputed(
                    _optimalDecodedVideoParametersGetter
                    .qeg3o0YVo6M());
        }

        /// <summary>
        /// Вернет один кадр в течении времени
        /// </summary>
        /// <param name="request">
        /// Запрос, по которому нужно успеть декодировать кадр</param>
        /// <returns>
        /// Декодированный кадр
        /// или null если не успеет задекодить</returns>
        public async Task<Tuple<Bitmap, DateTime>>
                GetBitmapWithTimeAsync(BitmapRequest request)
        {
            BitmapWithTimeProvider channelState;

            // Each call disposes and replaces the previous BitmapWithTimeProvider, so only the
            // latest request holds a channel state; it is built from the current Status and
            // _computedDecodedVideo and can make its own decodings through createDecoding.
            lock (_lockObject)
            {
                _channelState?.Dispose();
                _channelState = new BitmapWithTimeProvider(
                                            Status,
                                            _computedDecodedVideo,
                                            createDecoding,
                                            request);
                channelState = _channelState;
            }

            // The await runs outside the lock on a local copy, so a later call or Stop can dispose
            // this provider while it is still awaited.
            return await channelState.GetBitmapWithTimeAsync();
        }
        
        /// <summary>
        /// Остановка приема видео
        /// </summary>
        private void stopReceivingVideo()
        {
            // Called only with _lockObject held, from Dispose and Stop.
            atEndTaskForGetWhichDecodingNow();

            // Clearing the provider and calculator lets a later StartReceiving pass its
            // already-started checks and sends getWhichDecodingNow into its teardown branch.
            _decodedVideoProvider = null;
            _rawFramesProvider = null;
            _additionalDecodingInfo = null;
            _optimalDecodedVideoCalculator = null;
            _optimalDecodedVideoParametersGetter
                .n4h3oAGy63O();
        }

        /// <summary>
        /// Безопасно закончим держать декодинги
        /// </summary>
        private void atEndTaskForGetWhichDecodingNow()
        {
            // Both handlers are passed to bjQ5sAj8pNc before disposal, whichever one this decoding
            // was given, since the pending and the active decoding get different ones.
            if (_currentlyRunningDecoding != null)
            {
                _currentlyRunningDecoding
                    .bjQ5sAj8pNc(onNextDecodingReady);

                _currentlyRunningDecoding
                    .bjQ5sAj8pNc(onNextDecodingReadyAndSendEventAboutgot);

                _currentlyRunningDecoding
                    .Dispose();
                _currentlyRunningDecoding = null;
            }
            
            // The pending parameters go with the pending decoding; _computedDecodedVideo is left
            // for the caller to clear.
            _nextVideoDecdoingParameters = null;

            if (_nextDecoding != null)
            {
                _nextDecoding
                    .bjQ5sAj8pNc(onNextDecodingReady);

                _nextDecoding
                    .bjQ5sAj8pNc(onNextDecodingReadyAndSendEventAboutgot);

                _nextDecoding
                    .Dispose();
                _nextDecoding = null;
            }

            // Also disposes the channel state made by GetBitmapWithTimeAsync.
            _channelState?.Dispose();
        }


        /// <summary>
        /// Начать новые вычисления
        /// </summary>
        /// <param name="newParamaters">
        /// new данные</param>
        private void onNewParametersWasComputed(
                FrameRequest newParamaters)
        {
            // Every new value overwrites _currentPosition, but at most one debounce task is stored
            // at a time: while the task field is set, later values only update the field the
            // running loop samples.
            lock (_lockObject)
            {
                _currentPosition = newParamaters;

                if (_taskForGettingParametersForDecoding != null)
                {
                    return;
                }

                // Task.Run moves the 16 ms waits off the caller's thread; the task clears this
                // field itself when it leaves its loop.
                _taskForGettingParametersForDecoding =
                    Task.Run(getParametersForDecoding);
            }
        }
        
        /// <summary>
        /// Вычислим необходимые параметры
        /// в другой нити
        /// </summary>
        private async Task getParametersForDecoding()
        {
            try
            {
                // The first delay lets a burst of changes settle before the loop starts comparing.
                const int time = 16;
                await Task.Delay(time).ConfigureAwait(false);

                FrameRequest currentParameters;

                // Each pass samples _currentPosition, waits 16 ms and samples again; the loop ends
                // only when both samples are equal or both null. Example: A arrives at 0 ms, B at
                // 20 ms; a pass seeing A then B repeats, and the next pass seeing B twice breaks
                // and decodes B.
                while (true)
                {
                    FrameRequest previousParameters;

                    lock (_lockObject)
                    {
                        if (_isDisposed)
                        {
                            return;
                        }

                        previousParameters = _currentPosition;
                    }

                    await Task.Delay(time).ConfigureAwait(false);

                    lock (_lockObject)
                    {
                        currentParameters = _currentPosition;

                        if (_isDisposed)
                        {
                            return;
                        }

                        // A null value after a non-null one falls through and loops again, so a
                        // stop is only acted on once null holds for a whole pass.
                        if (currentParameters == null)
                        {
                            if (previousParameters == null)
                            {
                                // ОЧЕНЬ плохо без последнего условия
                                // Все время будет крутиться while(true)
                                // (_taskForGettingParametersForDecoding)
                                _taskForGettingParametersForDecoding = null;
                                break;
                            }
                        }
                        else
                        {
                            if (currentParameters.Equals(
                                        previousParameters))
                            {
                                // Clearing the field inside the same lock means a value arriving
                                // after this starts a fresh task instead of being lost.
                                _taskForGettingParametersForDecoding = null;
                                break;
                            }
                        }
                    }
                }

                // Runs outside the lock with the settled value; null here leads
                // getWhichDecodingNow into its teardown branch.
                if (!getWhichDecodingNow(currentParameters))
                {
                    // Если не получилось поместить декодинги на выполнение
                    // (сразу напрямую либо после удаления прошлого выполняемого)
                    // То кинем в _optimalDecodedVideoParametersGetter новое значение
                    // и будем пытаться занять очередь на распознавание
                    lock (_lockObject)
                    {
                        // The latest value, not the one just tried, is posted again to start a new
                        // debounce pass.
                        onNewParametersWasComputed(_currentPosition);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, since nothing awaits this task.
                ErrorLogger
                    .LogException(
                        ex,
                        "Error using parameters in OptimalDecodedVideoCeiver");
            }
        }

        /// <summary>
        /// Получить оформленный декодинг,
        /// который можно запускать
        /// </summary>
        private DecodingOperation<DecodedFrame>
            createDecoding(FrameRequest position)
        {
            DecodingOperation<DecodedFrame> decoding;

            // Both branches pass the same arguments with rotation fixed at Rotate0; only
            // gxr3lwRIthB on the request picks which provider method builds the decoding. Nothing
            // here stores the result; callers hold and dispose it.
            if (position.gxr3lwRIthB())
            {
                decoding = _decodedVideoProvider
                            .gT75sEdLAk2(
                                _rawFramesProvider,
                                position.XXo3lbIwtso(),
                                position.Lvj3l1Oqiec(),
                                RotationModes.Rotate0,
                                _additionalDecodingInfo,
                                position.f6n3lDivHeV());
            }
            else
            {
                decoding = _decodedVideoProvider
                            .SbK5sBdJKZc(
                                _rawFramesProvider,
                                position.XXo3lbIwtso(),
                                position.Lvj3l1Oqiec(),
                                RotationModes.Rotate0,
                                _additionalDecodingInfo,
                                position.f6n3lDivHeV());
            }

            return decoding;
        }


        /// <summary>
        /// Получить декодинг, который нужно запускать,
        /// либо бросить его в очередь ожидания
        /// </summary>
        /// <param name="newPosition">
        /// Новая позиция, если скинуть
        /// текущее декодирование и начать новое</param>
        private bool getWhichDecodingNow(FrameRequest newPosition)
        {
            // is_realy_decoded decides in the finally block whether CurrentFrameChanged is raised;
            // that block runs after the lock is released, so subscribers are called without
            // _lockObject held.
            bool is_realy_decoded = false;

            FrameRequest sendNewRealTimeParmaetersGetter = null;

            try
            {

            lock (_lockObject)
            {
                // A disposed receiver reports success so the debounce task does not post again.
                if (_isDisposed)
                {
                    return true;
                }

                // A missing provider, missing calculator or null request means receiving has
                // stopped: both decodings are torn down and the shown frame is cleared.
                if (_decodedVideoProvider == null ||
                    _optimalDecodedVideoCalculator == null ||
                    newPosition == null)

                {
                    bool oldExists = _computedDecodedVideo != null;

                    atEndTaskForGetWhichDecodingNow();
                    
                    _computedDecodedVideo = null;

                    // The event is raised only when a frame was shown before, and then with null,
                    // since sendNewRealTimeParmaetersGetter stays unset on this path.
                    if (oldExists)
                    {
                        is_realy_decoded = true;
                    }

                    return true;
                }

                // An older pending replacement is dropped here, so only the newest request waits
                // to replace the active decoding. Example: A is active and B pending when C
                // arrives; B is disposed, C becomes pending and A keeps delivering until C has its
                // first good frame.
                if (_currentlyRunningDecoding != null)
                {
                    _currentlyRunningDecoding
                        .bjQ5sAj8pNc(onNextDecodingReady);

                    _currentlyRunningDecoding?.Dispose();
                    _currentlyRunningDecoding = null;
                }

                DecodingOperation<DecodedFrame> newDecoding
                     = createDecoding(newPosition);

                // Если нет пока вообще декодинга
                if (_nextDecoding == null)
                {
                    // With no active decoding the new one becomes active at once, is given
                    // onNextDecodingReadyAndSendEventAboutgot so its frames go straight to
                    // FrameDecoded, and the event reports its parameters immediately.
                    _computedDecodedVideo = newPosition;
                    _nextDecoding = newDecoding;
                    _nextDecoding.bjQ5sAj8pNc(onNextDecodingReadyAndSendEventAboutgot);
                    _nextDecoding.rK75s5f6uvZ(onNextDecodingReadyAndSendEventAboutgot);
                    is_realy_decoded = true;
                    sendNewRealTimeParmaetersGetter = _computedDecodedVideo;
                }
                else
                {
                    // Otherwise the new decoding waits as pending with onNextDecodingReady, and
                    // the active one keeps feeding FrameDecoded until the pending one succeeds.
                    _nextVideoDecdoingParameters = newPosition;
                    _currentlyRunningDecoding = newDecoding;

                    _currentlyRunningDecoding
                        .bjQ5sAj8pNc(onNextDecodingReady);

                    _currentlyRunningDecoding
                        .rK75s5f6uvZ(onNextDecodingReady);
                }

                return true;
            }

            }
            finally
            {
                // Посылаем только если это действительно новый декодинг

                if (is_realy_decoded)
                {
                    CurrentFrameChanged?.Invoke(sendNewRealTimeParmaetersGetter);
                }
            }
        }

        /// <summary>
        /// Следующий декодинг прочитан
        /// </summary>
        private void onNextDecodingReady(
                    DecodedFrameStatus statusDecoded,
                    DecodedFrame result)
        {
            // Failed frames from a pending decoding are dropped here: they neither promote it nor
            // reach FrameDecoded.
            if (statusDecoded != DecodedFrameStatus.SuccesDecoded)
            {
                return;
            }

            FrameRequest sendNewRealTimeParmaetersGetter;
            lock(_lockObject)
            {
                // Если вдруг только что 
                // были соптановлены декодинг
                if (_isDisposed)
                {
                    return;
                }

                // A callback can still arrive after Stop or Dispose cleared the pending decoding;
                // then nothing is promoted.
                if (_currentlyRunningDecoding == null)
                {
                    return;
                }

                // Promotion swaps handlers so this decoding now delivers through
                // onNextDecodingReadyAndSendEventAboutgot, disposes the old active decoding and
                // makes the pending parameters the shown ones.
                _currentlyRunningDecoding
                    .bjQ5sAj8pNc(onNextDecodingReady);

                _currentlyRunningDecoding
                   .bjQ5sAj8pNc(onNextDecodingReadyAndSendEventAboutgot);

                _currentlyRunningDecoding
                        .rK75s5f6uvZ(onNextDecodingReadyAndSendEventAboutgot);


                _nextDecoding?.Dispose();
                _nextDecoding = _currentlyRunningDecoding;


                _computedDecodedVideo = _nextVideoDecdoingParameters;

                _currentlyRunningDecoding = null;
                _nextVideoDecdoingParameters = null;

                sendNewRealTimeParmaetersGetter = _computedDecodedVideo;

            }

            // Пишем об новых вычисленных параметрах
            CurrentFrameChanged?.Invoke(sendNewRealTimeParmaetersGetter);

            // The frame that caused the promotion is forwarded too, after CurrentFrameChanged, so
            // subscribers learn the new parameters before its first frame.
            onNextDecodingReadyAndSendEventAboutgot(statusDecoded, result);
        }

        /// <summary>
        /// Следующий декодинг прочитан
        /// </summary>
        private void onNextDecodingReadyAndSendEventAboutgot(
                        DecodedFrameStatus statusDecoded,
                        DecodedFrame result)
        {
            // A null result leaves Status as it was but is still reported; a non-null result must
            // be a DecodedFrameData or the cast throws.
            if (result != null)
            {
                Status = new ReceiverModels.ReceiverState(((DecodedFrameData)result).pRw5MCt4Ypg(),
                                                          ((DecodedFrameData)result).i2x5MsrNoPj());
            }

            // This method takes no lock, so the event runs on the calling thread with _lockObject
            // free.
            FrameDecoded?.Invoke(statusDecoded, result);
        }
    }
}
