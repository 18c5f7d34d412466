/*
 * Joins several video files into one file with FFmpeg and converts a file to an MPEG transport
 * stream. ConcatenateFiles validates the output folder and drops source paths that do not exist.
 * It then tries FFmpeg's concat protocol and falls back to a playlist file read by the concat
 * demuxer. The sources are deleted only after the joined file is found on disk.
 * ConvertToTransportStream either renames the file or remuxes it to a ".ts" copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;

/// <summary>
/// The class implements mechanism for concatenating of video files to one video file.
/// </summary>
internal class VideoConcatenator
{
	/// <summary>
	/// Concatenates video files.
	/// </summary>
	public string ConcatenateFiles(IList<string> sourceFilesPaths, string folderPathToOutput)
	{
		if (string.IsNullOrWhiteSpace(folderPathToOutput))
		{
			throw new ArgumentException("folderPathToOutput");
		}

		if (!Directory.Exists(folderPathToOutput))
		{
			throw new DirectoryNotFoundException(
				$"Error occurred. When concatenate video file. Directory ({folderPathToOutput}) not exists.");
		}

		// Missing files are dropped silently; only the remaining ones are joined and later
		// deleted.
		sourceFilesPaths = sourceFilesPaths.Where(File.Exists).ToList();

		if (sourceFilesPaths.Count <= 0)
		{
			// Also thrown when the input list is empty.
			throw new GardalorException("Error occurred. When concatenate video file. No source files.");
		}

		var fileName = Concatenate(folderPathToOutput, sourceFilesPaths);

		// Reached when the fallback attempt also left no file, because the fallback path is
		// returned unchecked.
		if (!File.Exists(fileName))
		{
			throw new GardalorException(
				"Error occurred. When concatenate video file. Reason not determined.");
		}

		// Sources are deleted once the result is known to exist.
		foreach (var name in sourceFilesPaths)
		{
			DeleteFile(name);
		}

		return fileName;
	}

	public void ConvertToTransportStream(string filePathInputOutputOverwrite, FrameFormat frameFormat)
	{
		// For Mjpeg and Mpeg4 the file is only renamed with ".ts" appended; its contents are not
		// remuxed.
		if (frameFormat == FrameFormat.Mjpeg || frameFormat == FrameFormat.Mpeg4)
		{
			File.Move(filePathInputOutputOverwrite, filePathInputOutputOverwrite + ".ts");

			return;
		}

		// The filter rewrites the stream into Annex B form for MPEG-TS; H265 uses the HEVC filter
		// and every other format uses the H.264 one.
		var bsfFormat = frameFormat == FrameFormat.H265 ? "hevc_mp4toannexb" : "h264_mp4toannexb";
		var arguments = $"-y -i \"{filePathInputOutputOverwrite}\" " +
		                $"-c copy -bsf:v {bsfFormat} -f mpegts \"{filePathInputOutputOverwrite}.ts\"";

		using (var fFmpegProcess = FFmpegProcess.Create(arguments,
			FFmpegAppType.FilesConcatenation, filePathInputOutputOverwrite))
		{
			fFmpegProcess.WaitUntilExited();
		}

		// The input is removed only when the ".ts" output exists; otherwise the input stays where
		// it was.
		if (File.Exists(filePathInputOutputOverwrite + ".ts"))
		{
			DeleteFile(filePathInputOutputOverwrite);
		}
	}

	/// <summary>
	/// Failures are swallowed, so a source file may remain on disk without any error being
	/// reported.
	/// </summary>
	private static void DeleteFile(string filePath)
	{
		try
		{
			File.Delete(filePath);
		}
		catch (Exception)
		{
			// ignored deleting files.
		}
	}

	private static string Concatenate(string folderPathToOutput, IList<string> sourceFilesPaths)
	{
		var concatenatedFilePath = PrepareConcatenatedFilePath(folderPathToOutput);
		const string outFormat = "-c copy -bsf:a aac_adtstoasc";

		// The concat protocol takes paths separated by "|"; a null entry becomes an empty string.
		var sourcesPlayList = string.Join("|", sourceFilesPaths.Select(s => s ?? ""));

		var arguments = $"-y -i \"concat:{sourcesPlayList}\" {outFormat} \"{concatenatedFilePath}\"";
		// Argument strings of 2000 characters or more skip the concat protocol and go straight to
		// the playlist method.
		if (arguments.Length < 2000)
		{
			using (var fFmpegProcess = FFmpegProcess.Create(arguments,
				FFmpegAppType.FilesConcatenation, concatenatedFilePath))
			{
				fFmpegProcess.WaitUntilExited();
			}

			// A file that fails the size check falls through to the playlist method.
			if (CheckConcatenatedFilePath(concatenatedFilePath, sourceFilesPaths))
			{
				return concatenatedFilePath;
			}
		}

		// use other way to concatenate plays source files.
		DeleteFile(concatenatedFilePath);
		// A fresh GUID name is used, so the fallback does not write to the deleted first attempt's
		// path.
		concatenatedFilePath = PrepareConcatenatedFilePath(folderPathToOutput);
		var playListFilePath = CreatePlayListFile(folderPathToOutput, sourceFilesPaths);
		// "-safe 0" lets the demuxer accept the absolute paths written into the playlist.
		arguments = $"-y -f concat -safe 0 -i \"{playListFilePath}\" {outFormat} \"{concatenatedFilePath}\"";
		using (var fFmpegProcess = FFmpegProcess.Create(arguments,
			FFmpegAppType.FilesConcatenation, concatenatedFilePath))
		{
			fFmpegProcess.WaitUntilExited();
		}

		return concatenatedFilePath;
	}

	private static string PrepareConcatenatedFilePath(string folderPathToOutput)
	{
		var fileName = GetResultVideoFileName();

		return Path.Combine(folderPathToOutput, fileName);
	}

	private static string GetResultVideoFileName()
	{
		return "resultvideo" + Guid.NewGuid().ToString("N") + ".mp4";
	}

	private static bool CheckConcatenatedFilePath(string concatenatedFilePath, IList<string> sourceFilesPaths)
	{
		if (!File.Exists(concatenatedFilePath))
		{
			return false;
		}

		// Each size is truncated to whole KiB before summing. Example: sources totalling 3000 KiB
		// with 1600 KiB of output give 3200 > 3000, which is accepted; with 1400 KiB of output,
		// 2800 is rejected.
		var sourceFilesSize = sourceFilesPaths.Sum(s => new FileInfo(s).Length / 1024L);
		var concatenatedFileSize = new FileInfo(concatenatedFilePath).Length / 1024L;

		return concatenatedFileSize * 2 > sourceFilesSize;
	}

	private static string CreatePlayListFile(string folderPathToOutput, IList<string> sourceFilesPaths)
	{
		var fileName = "concatFile" + Guid.NewGuid().ToString("N") + ".txt";
		var outListFilePath = Path.Combine(folderPathToOutput, fileName);

		try
		{
			// A single quote is written as close quote, escaped quote, reopen quote, so a'b
			// becomes file 'a'\''b'.
			var setList = sourceFilesPaths.Select(s => "file '" + s.Replace("'", "'\\''") + "'");
			File.WriteAllLines(outListFilePath, setList);
		}
		catch (Exception ex)
		{
			// Any write error is wrapped with the playlist path in the message.
			throw new GardalorException(
				$"Error occurred. When concatenate video file. Create concatenation sequence list failed: ({outListFilePath}).",
				ex);
		}

		return outListFilePath;
	}
}
