using System;
using System.IO;

using Gardalor;
using Gardalor.ClientServer;

namespace ActiveDirectoryAuthentication
{
    /// <summary> Saves a file that is transferred over the network in pieces.</summary>
    internal class PushFileReceiver : IDisposable
    {
        /// <summary> Occurs when the next piece of the file has not arrived within the interval. </summary>
        public event Action Completed;

        /// <summary> Path to the destination file. </summary>
        public string FilePath
        {
            get { return this.filePath; }
        }

        /// <summary> Time period (in ms) to wait for the next piece of the file. </summary>
        public int Interval
        {
            get { return this.interval; }
            // Negative values are clamped to 0, and 0 disables the wait timer.
            set { this.interval = value >= 0 ? value : 0; }
        }

        /// <summary> The constructor. </summary>
        /// <param name = "name_dst_file"> The path and name of the file to save. </param>
        public PushFileReceiver(string name_dst_file)
        {
            this.filePath = name_dst_file;
            // Timer events run on a thread-pool thread, so Completed may be raised concurrently
            // with ReceivePacket.
            this.timer = new System.Timers.Timer();
            this.timer.AutoReset = false;
            this.timer.Elapsed += this.OnTimerElapsed;
        }

        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }
            // Later calls do nothing, and packets arriving after disposal are ignored.
            this.disposed = true;
            this.Completed = null;
            using (this.timer)
            {
                this.timer.Stop();
            }
        }

        /// <summary> Removes the received file. </summary>
        public void DeleteFile()
        {
            if (File.Exists(this.FilePath)) File.Delete(this.FilePath);
        }

        /// <summary> Saves the next piece of data in the file. </summary>
        /// <param name = "push_file_request"> The object is containing a piece of the file. </param>
        /// <exception cref = "GardalorException"> Generated when an error occurs while preserving the file. </exception>
        public void ReceivePacket(PushFileRequest push_file_request)
        {
            if (this.disposed)
            {
                return;
            }

            // The first packet truncates or creates the file, so a resent first packet restarts
            // the transfer from the beginning.
            if (push_file_request.IsFirstPacket)
            {
                try
                {
                    using (var fs = File.Create(this.FilePath))
                    {
                        fs.Write(push_file_request.Bytes, 0, push_file_request.Bytes.Length);
                    }
                }
                catch (Exception e)
                {
                    throw new GardalorException(
                        "Could not create a destination file or start an entry to receive files over the network." +
                        "'" + this.FilePath + "'", e);
                }

                this.RestartTimer();
                return;
            }

            try
            {
                if (!File.Exists(this.FilePath))
                {
                    throw new FileNotFoundException(this.FilePath);
                }

                using (var fs = File.Open(this.FilePath, FileMode.Open, FileAccess.ReadWrite))
                {
                    // A piece is appended only when its offset equals the current file length, so
                    // pieces must arrive in order without gaps or repeats. For example, after 4096
                    // bytes the next offset must be 4096.
                    if (fs.Length == push_file_request.BytesOffset)
                    {
                        fs.Position = push_file_request.BytesOffset;
                        fs.Write(push_file_request.Bytes, 0, push_file_request.Bytes.Length);
                    }
                    else
                    {
                        throw new GardalorException(string.Format(
                            "Invalid Number of bytes." +
                            "The current file has incorrect size (expected ={0} Byte, current ={1} Byte).",
                            push_file_request.BytesOffset, fs.Length));
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including the offset mismatch, is wrapped again, so callers see
                // the mismatch as an inner exception.
                throw new GardalorException(
                    "Failed to make a post office to the end file while receiving files over the network." + "'" +
                    this.FilePath + "'", e);
            }

            this.RestartTimer();
        }

        /// <summary> Restarts the wait for the next piece of the file. </summary>
        private void RestartTimer()
        {
            // Stopping first makes each packet restart the full interval rather than shortening
            // the remaining wait.
            this.timer.Stop();
            if (this.Interval <= 0)
            {
                return;
            }
            this.timer.Interval = this.Interval;
            this.timer.Start();
        }

        /// <summary> Called when the waiting time for the next packet expires. </summary>
        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Raised when no packet arrived within Interval; the timer fires once per restart.
            var handler_clear_temp_files_queue = this.Completed;
            if (handler_clear_temp_files_queue != null)
            {
                handler_clear_temp_files_queue();
            }
        }

        private readonly string filePath;

        private int interval;
        private readonly System.Timers.Timer timer;

        private bool disposed;
    }
}
