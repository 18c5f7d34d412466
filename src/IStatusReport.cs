/*
 * Reports a frame count, an error count and a status text.
 */
#region

using Gardalor.PlatformInvoke.FFmpeg;
#endregion

public interface IStatusReport
{
    int GetFrameCount();

    int GetErrorCount();
    string GetStatusText();
}
