/*
 * Joins a list of clip files into one mp4 with FFmpeg, and can repackage a file as an MPEG
 * transport stream. ConcatenateVideos drops paths that no longer exist, then tries the concat
 * protocol with all paths on one command line. It falls back to the concat demuxer with a
 * generated list file when that command would be too long or the output looks too small. The
 * sources are deleted only after the result file exists, each on a best-effort basis.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;
using System.IO;
using System.Linq;
using System;

/// <summary>
/// Joins clips through FFmpeg and deletes the source clips once the joined file exists.
/// </summary>
class VideoConcatenator
{
    public string ConcatenateVideos(IList<string> filesToConcatenate, string folderPathToOutput)
    {
        if (string.IsNullOrWhiteSpace(folderPathToOutput))
        {
            throw new ArgumentException("folderPathToOutput");
        }

        if (!Directory.Exists(folderPathToOutput))
        {
            throw new DirectoryNotFoundException(string.Format("Error occurred. When concatenate video file. Directory ({0}) not exists.", folderPathToOutput));
        }

        // Missing files are skipped silently, and this filtered list is also the one whose files
        // get deleted later.
        filesToConcatenate = filesToConcatenate.Where(File.Exists).ToList();
        if (filesToConcatenate.Count <= 0)
        {
            throw new GardalorException("Error occurred. When concatenate video file. No source files.");
        }

         string newVideoFilePath = _CommandLineToConcatVideoFiles(folderPathToOutput, filesToConcatenate);

        // The helper returns a path even when FFmpeg produced nothing, so existence is checked
        // here.
        if (!File.Exists(newVideoFilePath))
        {
            throw new GardalorException("Error occurred. When concatenate video file. Reason not determined.");
        }

        // Sources are deleted once the result is known to exist.
        foreach (string file in filesToConcatenate)
        {
            _TryToDeleteFile(file);
        }

        return newVideoFilePath;
    }

     public void ConvertToTransportStream(string newVideoFilePath, FrameFormat videoFormat)
     {
        // MJPEG and MPEG-4 files are only renamed with a .ts suffix, not converted; other formats
        // are remuxed with the Annex B bitstream filter, so clip.mp4 becomes clip.mp4.ts.
        if (videoFormat == FrameFormat.Mjpeg || videoFormat == FrameFormat.Mpeg4)
        {
            File.Move(newVideoFilePath, string.Format("{0}.ts", newVideoFilePath));
        }
        else
        {
             string bsfType = videoFormat == FrameFormat.H265 ? "hevc_mp4toannexb" : "h264_mp4toannexb";

			 using (var process = FfmpegProcess.Start(string.Format("-y -i \"{0}\" -c copy -bsf:v {1} -f mpegts \"{2}.ts\"", newVideoFilePath, bsfType, newVideoFilePath),
                FFmpegAppType.FilesConcatenation, newVideoFilePath))
            {
                process.WaitForExit2();
            }
            // The source is removed only when the .ts output exists, so a failed run leaves the
            // original in place.
            if (File.Exists(string.Format("{0}.ts", newVideoFilePath)))
            {
                _TryToDeleteFile(newVideoFilePath);
            }
        }
     }

    private static void _TryToDeleteFile(string file)
    {
        // Every failure is swallowed, so a locked or missing file is simply left behind.
        try
        {
            File.Delete(file);
        }
        catch (Exception)
        {
            // ignored
        }
    }

    private static string _CommandLineToConcatVideoFiles(string filesFolder, IList<string> filesToConcatenate)
    {
        string newVideoFilePath = _MakePathForResultFile(filesFolder);

        // Streams are copied without re-encoding, and aac_adtstoasc converts ADTS AAC audio
        // headers for the mp4 output.
        string cmd = "-c copy -bsf:a aac_adtstoasc";

        string sourcesString = string.Join("|", filesToConcatenate.Select(s =>
        {
            return string.Format("{0}", s);
        }));

        string arguments = string.Format("-y -i \"concat:{0}\" {1} \"{2}\"", sourcesString, cmd, newVideoFilePath);

        // An argument string of 2000 characters or more skips the concat protocol and goes
        // straight to the list-file method.
        if (arguments.Length < 2000)
        {                
            using (var process = FfmpegProcess.Start(arguments, FFmpegAppType.FilesConcatenation, newVideoFilePath))
            {
                process.WaitForExit2();
            }
            
            // detect failed concatenation
            if (_IsConcatenationOperatonFailed(newVideoFilePath, filesToConcatenate))
            {
                // Reaching here means the output exists and exceeds half the source size, so it is
                // kept.
                return newVideoFilePath;
            }
        }

        // The first attempt's output is removed and a fresh name is generated, so a partial first
        // result is not returned.
        _TryToDeleteFile(newVideoFilePath);
        newVideoFilePath = _MakePathForResultFile(filesFolder);
        
        string pathToFile = _CreateConcatFilesSequenceList(filesFolder, filesToConcatenate);

        arguments = string.Format("-y -f concat -safe 0 -i \"{0}\" {1} \"{2}\"", pathToFile, cmd, newVideoFilePath);

        using (var process = FfmpegProcess.Start(arguments, FFmpegAppType.FilesConcatenation,  newVideoFilePath))
        {
            process.WaitForExit2();
        }

        return newVideoFilePath;
    }

    private static string _MakePathForResultFile(string filesFolder)
    {
        string resultFileName = _GenerateNameForConcatenatedVideoFile();
        return Path.Combine(filesFolder, resultFileName);
    }

    private static string _GenerateNameForConcatenatedVideoFile()
    {
        return string.Format(@"resultvideo{0}.mp4", Guid.NewGuid().ToString(@"N"));
    }

    private static bool _IsConcatenationOperatonFailed(string outFilePath, IList<string> files)
    {
        if (!File.Exists(outFilePath))
        {
            return false;
        }

        long originalFilesSize = files.Sum(s => new FileInfo(s).Length / 1024);
        long concatedFileSize = new FileInfo(outFilePath).Length / 1024;

        // Output counts as good when it exceeds half the summed source size in KiB: sources of 300
        // and 300 KiB accept 350 KiB but not 250 KiB. Each size is truncated to whole KiB, so a
        // file under 1024 bytes counts as 0.
        return concatedFileSize * 2 > originalFilesSize;
    }

    private static string _CreateConcatFilesSequenceList(string folder, IList<string> files)
    {

        string tmpFilename = string.Format("concatFile{0}.txt", Guid.NewGuid().ToString(@"N"));
        string tmpAbsoluteFilename = Path.Combine(folder, tmpFilename);

        try
        {
            // Each line reads file 'path', with any single quote written as '\'' to keep the
            // demuxer's quoting intact, so it's.mp4 becomes file 'it'\''s.mp4'.
            IEnumerable<string> result = files.Select(s => string.Format("file '{0}'", s.Replace("'", @"'\''")));
            File.WriteAllLines(tmpAbsoluteFilename, result);
        }
        catch (Exception ex)
        {
            throw new GardalorException(string.Format("Error occurred. When concatenate video file. Create concatenation sequence list failed: ({0}).", tmpAbsoluteFilename), ex);
        }

        return tmpAbsoluteFilename;
    }
}
