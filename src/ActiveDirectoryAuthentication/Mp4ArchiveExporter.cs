using System;
using System.IO;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.RealTimeFrameProviding;

namespace ActiveDirectoryAuthentication
{
    /// <summary>
    /// Сборщик видеопотока (mp4 или avi) из видеокадров
    /// </summary>
    internal class Mp4ArchiveExporter
    {
        private readonly bool exportWithAudio;
        private bool isClosed;
        private readonly string outputFilePath;
        private readonly VideoWriter videoWriter;
        private readonly AudioPipeWriter audioWriter;
        private readonly GisLogging.IRawBuffer rawBuffer;
        private readonly FrameProgressSink progressSink;
        private readonly GisLogging.ActivityLogger logger;
        private bool isRecording;
        private bool isTimeLapse;

        /// <summary>
        /// Сборщик видеопотока (mp4 или avi) из видеокадров
        /// </summary>
        /// <param name="folderPathToOutput">Путь к каталогу куда будет сохранен файл</param>
        /// <param name="exportType">Тип файла</param>
        /// <param name="exportWithAudio">Флаг экспорта со звуком</param>
        /// <param name="progressSink">Приёмник хода обработки кадров</param>
        public Mp4ArchiveExporter(string folderPathToOutput, ExportType exportType, bool exportWithAudio, FrameProgressSink progressSink)
        {
            if (string.IsNullOrWhiteSpace(folderPathToOutput))
                throw new ArgumentException("folderPathToOutput");

            if (!Directory.Exists(folderPathToOutput))
                Directory.CreateDirectory(folderPathToOutput);

            // One id names the video file, the audio file and the muxed output, which ties the
            // three files of one export together.
            var id = Guid.NewGuid();
            var extension = exportType == ExportType.Avi ? "avi" : "mp4";
            this.exportWithAudio = exportWithAudio;
            this.progressSink = progressSink;
            string fileName = id.ToString("N") + "." + extension;
            outputFilePath = Path.Combine(folderPathToOutput, fileName);
            logger = ErrorLogger.GetLogger("ArchiveExportMp4");
            videoWriter = new VideoWriter(folderPathToOutput, extension, exportWithAudio, id);
            audioWriter = new AudioPipeWriter(folderPathToOutput, extension, id);
            // 16777216 bytes is 16 MiB and 524288 bytes is 512 KiB.
            rawBuffer = RawBufferFactory.Create(16777216L, 524288);
        }

        #region Public properties

        public FrameFormat OutputFrameFormat()
        {
            return videoWriter.FrameFormat;
        }

        public bool IsRecording()
        {
            return isRecording;
        }

        public void SetRecording(bool value)
        {
            isRecording = value;
        }

        public bool IsTimeLapse()
        {
            return isTimeLapse;
        }

        public void SetTimeLapse(bool value)
        {
            isTimeLapse = value;
        }

        #endregion

        /// <summary>
        /// Задать параметры видеопотока
        /// </summary>
        /// <param name="width">Размер кадра (Ширина)</param>
        /// <param name="height">Размер кадра (Высота)</param>
        /// <param name="frameRate">Частота кадров (кадров в секунду)</param>
        /// <param name="frameFormat">Формат кадра</param>
        /// <param name="quality">Качество</param>
        /// <param name="timeStemp">Временная метка (время кадра)</param>
        /// <param name="timeZone">Часовая зона</param>
        /// <param name="isEndOfGroup">Флаг последний кадр в группе</param>
        public void ConfigureVideo(int width, int height, double frameRate, FrameFormat frameFormat, CompressionQuality quality,
            DateTime timeStemp, TimeZoneInfo timeZone, bool isEndOfGroup = false)
        {
            // Time-lapse applies only when a format is set, audio is exported and the frame rate
            // is below 1 fps, for example 0.5.
            SetTimeLapse(frameFormat != default(FrameFormat) && exportWithAudio && frameRate < 1);
            videoWriter.Configure(width, height, frameRate, frameFormat, quality, timeStemp, timeZone,
                progressSink, isEndOfGroup);
        }

        /// <summary>
        /// Запустить запись аудио потока в pipe
        /// </summary>
        public void StartAudio(int audioSamplingRate, int audioChannels, int kiloBitRate)
        {
            // Setting this flag makes FinishExport mux audio into the output and return the muxed
            // path instead of the plain video file.
            SetRecording(true);
            audioWriter.StartRecording(audioSamplingRate, audioChannels, kiloBitRate);
        }

        /// <summary>
        /// Добавить кадр со звуком в файл
        /// </summary>
        /// <param name="audioFrame">Данные</param>
        public void WriteAudioSamples(IAudioFrame audioFrame)
        {
            audioWriter.WriteSamples(audioFrame);
        }

        /// <summary>
        /// Добавить данные кадра в видеофайл
        /// </summary>
        /// <param name="frameRef">Кадр</param>
        public void WriteRawFrame(FrameRef frameRef)
        {
            GisLogging.RawFrameData rawFrameData = frameRef.FrameWrapper.GetRawDataForExternalSystems(rawBuffer);
            WriteRawBytes(rawFrameData.Data(), rawFrameData.Offset(),
                rawFrameData.Length());
        }

        /// <summary>
        /// Добавить данные кадра в видеофайл
        /// </summary>
        /// <param name="data">Кадр</param>
        /// <param name="offset">Смещение в данных</param>
        /// <param name="length">Размер данных</param>
        public void WriteRawBytes(byte[] data, int offset, int length)
        {
            videoWriter.WriteBytes(data, offset, length);
        }

        /// <summary>
        /// Закрыть файл
        /// </summary>
        /// <returns>Путь к итоговому файлу</returns>
        public string FinishExport()
        {
            // Repeated calls only return the path and do not close anything again.
            if (isClosed)
            {
                return IsRecording() ? outputFilePath : videoWriter.FilePath;
            }

            try
            {
                // The flag is set before closing, so a failure below is not retried by a later
                // call.
                isClosed = true;
                // Both writers must be closed before muxing: ffmpeg has to finish the audio file
                // and the video file must be complete.
                if (audioWriter.IsRecording())
                    audioWriter.StopRecording();

                if (videoWriter.IsStarted())
                    videoWriter.Close();

                if (IsRecording())
                    MuxingAudioAndVideo();
            }
            catch (Exception error)
            {
                logger.Error(error, "Error occurred. Close audio and video streams. Muxing audio and video in to mp4 container.");
                // After a failure the flag is cleared, so the caller gets the video-only file.
                SetRecording(false);
            }

            return IsRecording() ? outputFilePath : videoWriter.FilePath;
        }

        /// <summary>
        /// Смикшировать в файл - аудио и видео потоки
        /// </summary>
        private void MuxingAudioAndVideo()
        {
            var fullCommandString = CreateAudioAndVideoMuxArguments(videoWriter.FilePath, audioWriter.AudioFilePath, outputFilePath);
            // Muxing blocks until ffmpeg exits, so the output exists when the path is returned.
            using (var ffmpegTask = FfmpegProcess.Start(fullCommandString, FFmpegAppType.StreamWrite, outputFilePath))
                ffmpegTask.WaitForCompletion();
        }

        /// <summary>
        /// Построить строку аргументов для объединения видео потока и звука в один выходной файл (Поддерживаются avi и mp4 контейнеры)
        /// </summary>
        /// <param name="inputVideoFilePath">Входной файл - видео</param>
        /// <param name="inputAudioFilePath">Входной файл - аудио</param>
        /// <param name="outputFilePath">Выходной файл</param>
        private static string CreateAudioAndVideoMuxArguments(string inputVideoFilePath, string inputAudioFilePath, string outputFilePath)
        {
            string inputVideoFileArg = "-i \"" + inputVideoFilePath + "\"";
            string inputAudioFileArg = " -i \"" + inputAudioFilePath + "\"";
            // Both streams are copied without re-encoding, so the container must accept the codecs
            // the writers produced.
            string untouchedParameterArg = " -vcodec copy";
            string touchedParameterArg = " -acodec copy";
            string fileOutputArg = " \"" + outputFilePath + "\"";
            // Example: -i "v.mp4" -i "a.mp4" -vcodec copy -acodec copy "out.mp4".
            return inputVideoFileArg + inputAudioFileArg + untouchedParameterArg + touchedParameterArg + fileOutputArg;
        }
    }
}
