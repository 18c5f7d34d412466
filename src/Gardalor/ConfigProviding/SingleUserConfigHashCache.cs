/*
 * Keeps config hash strings as UTF-8 text files named "{configId}-{userId}.Hash" in the directory
 * given to the constructor. One SemaphoreSlim(1, 1) makes reads, writes and clearing within an
 * instance run one at a time. It is always released in finally, even when file access throws.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Gardalor.ConfigProviding
{
	public class SingleUserConfigHashCache : ISingleUserConfigHashCache
	{
		private const string FileExtension = "Hash";

		private readonly string _cachePath;
		private readonly SemaphoreSlim _fileSemaphore;

		public SingleUserConfigHashCache(string cachePath)
		{
			_cachePath = cachePath;
			_fileSemaphore = new SemaphoreSlim(1, 1);
		}

		public string GetConfigHash(Guid configId, Guid userId)
		{
			_fileSemaphore.Wait();
			try
			{
				var filePath = Path.Combine(_cachePath,
					string.Format("{0}-{1}.{2}", configId, userId, FileExtension));
				if (!File.Exists(filePath))
				{
					// A missing file means no cached hash, shown as an empty string rather than an
					// exception.
					return string.Empty;
				}

				using (var reader = new StreamReader(filePath, Encoding.UTF8))
				{
					return reader.ReadToEnd();
				}
			}
			finally
			{
				_fileSemaphore.Release();
			}
		}

		public void SaveConfigHash(string configHash, Guid configId, Guid userId)
		{
			_fileSemaphore.Wait();
			try
			{
				// append is false, so each save replaces the previous hash.
				using (var writer = new StreamWriter(
					Path.Combine(_cachePath, string.Format("{0}-{1}.{2}", configId, userId, FileExtension)),
					false,
					Encoding.UTF8))
				{
					writer.Write(configHash);
				}
			}
			finally
			{
				_fileSemaphore.Release();
			}
		}

		public void ClearCache()
		{
			_fileSemaphore.Wait();
			try
			{
				if (!Directory.Exists(_cachePath))
				{
					return;
				}
				var dirInfo = new DirectoryInfo(_cachePath);
				// Deletes every file in the directory, not only .Hash files; subdirectories are
				// left alone.
				foreach (var fileInfo in dirInfo.GetFiles())
				{
					fileInfo.Delete();
				}
			}
			finally
			{
				_fileSemaphore.Release();
			}
		}
	}
}
