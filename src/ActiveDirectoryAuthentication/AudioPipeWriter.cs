/*
 * Feeds raw audio frames to an ffmpeg process through a named pipe, and ffmpeg encodes them into a
 * file. StartRecording creates the pipe server, starts ffmpeg with the pipe as its input, then
 * blocks until a client connects. WriteSamples writes each frame's buffer to the pipe, and holds
 * the bytes in pendingBytes while the pipe is not connected. StopRecording flushes those held
 * bytes, closes the pipe and waits for ffmpeg. The isRecording flag turns repeated Start or Stop
 * calls into no-ops.
 */
using Gardalor.Archiving.ArchiveExport;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;

namespace ActiveDirectoryAuthentication
{
	/// <summary>
	/// Сборщик потока звука в pipe из фреймов
	/// </summary>
	internal class AudioPipeWriter
	{
		public readonly string AudioFilePath;
		private List<byte> pendingBytes;
		private NamedPipeServerStream pipe;
		private FfmpegProcess ffmpegProcess;
		private readonly string pipeName;
		private readonly GisLogging.ActivityLogger logger;
		private bool isRecording;

		/// <summary>
		/// Сборщик аудиопотока из фреймов
		/// </summary>
		/// <param name="path">Путь к каталогу временного файла</param>
		/// <param name="extension">Расширение файла</param>
		/// <param name="guid">Id временного файла</param>
		public AudioPipeWriter(string path, string extension, Guid guid)
		{
			logger = ErrorLogger.GetLogger("ArchiveExportMp4");
			// The "N" format gives 32 hex digits with no dashes, so with extension "mp4" the file
			// is "audio" + 32 hex + ".mp4" in the given folder.
			string fileName = $"audio{guid.ToString("N")}.{extension}";
			AudioFilePath = Path.Combine(path, fileName);
			// The pipe name reuses the same guid, which keeps it distinct per writer; the exact
			// string is handed to ffmpeg as its input.
			pipeName = "soundpipe" + guid.ToString("N");
		}

		public bool IsRecording()
		{
			return isRecording;
		}

		private void SetRecording(bool value)
		{
			isRecording = value;
		}

		/// <summary>
		/// Запустить поток звука в pipe (FFMpg задача)
		/// </summary>
		public void StartRecording(int audioSamplingRate, int audioChannels, int kiloBitRate)
		{
			if (IsRecording())
				return;

			SetRecording(true);
			// Out direction: this side only writes and ffmpeg reads.
			pipe = new NamedPipeServerStream(
				pipeName,
				PipeDirection.Out,
				NamedPipeServerStream.MaxAllowedServerInstances,
				PipeTransmissionMode.Byte,
				PipeOptions.WriteThrough | PipeOptions.Asynchronous);

			string fullCommandString = CreateSoundWriteArguments(audioSamplingRate, audioChannels,
				kiloBitRate, pipeName, AudioFilePath);
			// ffmpeg has to be started before WaitForConnection, because that call blocks until a
			// client opens the pipe.
			ffmpegProcess = FfmpegProcess.Start(fullCommandString, FFmpegAppType.StreamWrite, AudioFilePath);

			pipe.WaitForConnection();
		}

		/// <summary>
		/// Записать данные в pipe
		/// </summary>
		/// <param name="audioFrame">Данные</param>
		public void WriteSamples(IAudioFrame audioFrame)
		{
			if (!IsRecording())
				return;

			try
			{
				var data = audioFrame.GetBuffer();

				// Bytes that arrive before a client has connected are held so that they are not
				// lost.
				if (!pipe.IsConnected)
				{
					if (pendingBytes == null)
						pendingBytes = new List<byte>();

					pendingBytes.AddRange(data);
				}
				else
				{
					// Held bytes are written before the current frame so the audio stays in order.
					if (pendingBytes != null)
					{
						pipe.Write(pendingBytes.ToArray(), 0, pendingBytes.Count);
						pendingBytes = null;
					}

					pipe.Write(data, 0, data.Length);
				}
			}
			catch (Exception ex)
			{
				// Write errors are logged and swallowed, so that frame's audio is dropped and
				// recording continues.
				logger.Error(ex, "Error occurred. Write  sound bytes in to pipe.");
			}
		}

		/// <summary>
		/// Закрыть pipe
		/// </summary>
		public void StopRecording()
		{
			if (!IsRecording())
				return;

			SetRecording(false);

			try
			{
				// Held bytes are flushed before the pipe is closed, or they would never reach
				// ffmpeg.
				ClearBuffer();

				// Closing the pipe ends ffmpeg's input, which lets the ffmpeg process finish so
				// that the wait below can return.
				pipe?.Close();
				pipe?.Dispose();

				ffmpegProcess?.WaitForCompletion();
				ffmpegProcess?.Dispose();
			}
			catch (Exception ex)
			{
				logger.Error(ex, "Error occurred. Close audio pipe and wait ffmpeg task completion. ");
			}
		}

		/// <summary>
		/// Очистить буфер
		/// </summary>
		private void ClearBuffer()
		{
			if (pendingBytes == null || pipe == null)
				return;

			// May block until a client connects.
			if (!pipe.IsConnected)
				pipe.WaitForConnection();

			pipe.Write(pendingBytes.ToArray(), 0, pendingBytes.Count);
			pendingBytes = null;
		}

		/// <summary>
		/// Построить строку аргументов для записи raw16 аудиопотока из pipe в выходной файл
		/// </summary>
		private static string CreateSoundWriteArguments(int audioSamplingRate, int audioChannels,
			int kiloBitRate, string pipeName, string outputWavFile)
		{
			string audioBitRate = string.Format(" -b:a {0}k", kiloBitRate);
			// For 44100 Hz, 2 channels and 128 kbps, the full result is: -y -f s16le -ar 44100 -ac
			// 2 -i \\.\pipe\soundpipe<hex> -b:a 128k "<path>". Here s16le is signed 16-bit
			// little-endian PCM, and -y overwrites the output.
			string inputPipeTcpLink = string.Format(" -f " + "s16le" + " -ar {0} -ac {1} -i \\\\.\\pipe\\{2}",
				audioSamplingRate, audioChannels, pipeName);
			string outputFileArg = " " + $"\"{outputWavFile}\"";
			return "-y" + inputPipeTcpLink + audioBitRate + outputFileArg;
		}
	}
}
