/*
 * Writes a list of files into a new zip archive at a path, either on the calling thread or on a
 * long-running task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ionic.Zip;

public class ZipArchiveWriter
{
	public static void CreateZip(IEnumerable<string> files, string outputFileFullPath)
	{
		if (string.IsNullOrWhiteSpace(outputFileFullPath))
		{
			throw new ArgumentException("outputFileFullPath");
		}

		WriteZip(files, outputFileFullPath);
	}

	public static async Task CreateZipAsync(IEnumerable<string> files, string outputFileFullPath)
	{
		await Task.Factory.StartNew(delegate
		{
			WriteZip(files, outputFileFullPath);
		}, TaskCreationOptions.LongRunning);
	}

	private static void WriteZip(IEnumerable<string> files, string outputFileFullPath)
	{
		using (ZipFile zip = new ZipFile())
		{
			// Passing false and an empty folder name puts every file at the archive root instead
			// of under its source folders.
			zip.AddFiles(files, false, string.Empty);
			zip.Save(outputFileFullPath);
		}
	}
}
