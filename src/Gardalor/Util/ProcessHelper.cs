/*
 * Starts external programs with no window and redirected standard streams, optionally waiting for
 * them with a timeout. A program that times out is killed and the call returns false; one that
 * exits in time returns true. Launch errors are logged and reported as false instead of being
 * thrown.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Gardalor.Util
{
    public static class ProcessHelper
    {
        public static bool LaunchProgrammSilently(string pname, string pargs, bool waitExit, int waitTimeoutMs)
        {
            try
            {
                using (var process = new Process())
                {
                    process.StartInfo.FileName = pname;
                    process.StartInfo.Arguments = pargs;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.EnableRaisingEvents = false;
                
                    process.StartInfo.CreateNoWindow = true;
                
                    process.Start();

                    // With waitExit false the method returns true right after Start, and disposing
                    // the Process object does not end the child.
                    if (waitExit)
                    {
                        // Redirected output is drained in the background so a program writing more
                        // than the pipe buffer does not block.
                        process.BeginOutputReadLine();
                        process.BeginErrorReadLine();
                        bool result = process.WaitForExit(waitTimeoutMs);
                        // On timeout the child is killed and given up to 60 seconds to exit before
                        // false is returned. The exit code is never checked.
                        if (!result)
                        {
                            process.Kill();
                            process.WaitForExit(60000);
                        }
                        else
                        {
                            return true;
                            
                        }

                        return false;
                    }
                
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Covers a missing executable, a failed Start and a Kill that throws, all of which
                // are reported as false.
                LogHost.LogException(ex,
                    $"Error starting the program ({pname} {pargs})");
                return false;
            }
        }




        /// <summary>
        /// Runs the program to completion and returns its UTF-8 decoded standard output.
        /// outputString stays empty on timeout or error, and standard error is read but discarded.
        /// </summary>
        public static bool LaunchProgrammSilentlyAndReadOutput(string pname, string pargs, int waitTimeoutMs, out string outputString)
        {
            outputString = "";
            
            try
            {
                using (var process = new Process())
                {
                    process.StartInfo.FileName = pname;
                    process.StartInfo.Arguments = pargs;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardError = true;
                    
                    process.EnableRaisingEvents = false;
                
                    process.StartInfo.StandardOutputEncoding = Encoding.UTF8;
                    process.StartInfo.CreateNoWindow = true;
                
                    process.Start();

                        // Output and error are read while the child runs, so a full pipe buffer
                        // does not block it.
                        var outputTask = process.StandardOutput.ReadToEndAsync();
                        process.BeginErrorReadLine();
                        // A negative timeout such as -1 waits without limit.
                        bool result = process.WaitForExit(waitTimeoutMs);
                        if (!result)
                        {
                            process.Kill();
                            process.WaitForExit(60000);
                        }
                        else
                        {
                            // Result waits for the output read to reach the end of the stream, so
                            // the whole output is returned.
                            outputString = outputTask.Result;
                            return true;

                        }

                        return false;
                    
                }
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex,
                    $"Error when starting the program and read the result ({pname} {pargs})");
                return false;
            }
        }

        /// <summary>
        /// Collects what garbage it can, then ends the process with exitCode.
        /// </summary>
        public static void CollectGarbageAndExit(int exitCode)
        {
            GC.Collect();
            // Waiting here lets finalizers queued by the collection run before Environment.Exit
            // ends the process.
            GC.WaitForPendingFinalizers();
            Environment.Exit(exitCode);
        }
    }
}
