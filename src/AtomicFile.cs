/*
 * Keeps a file's contents consistent across threads and processes by pairing each file with a
 * named system mutex and a ".tr" journal beside it. Every operation first takes the mutex named by
 * GetMutexName, waiting up to 30 seconds. WriteFile writes the whole payload twice into the
 * journal and flushes it to disk, then overwrites the target and deletes the journal. ReadFile and
 * RecoverAndInvoke first replay a complete journal onto the target, so an interrupted write is
 * finished on the next access. MoveFile and CopyFile are built from ReadFile, WriteFile and
 * DeleteFile, each taking the lock separately, and the public methods log failures and report them
 * through their return value instead of throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Util;

public class AtomicFile
{

#region Атомарные операции с файлами

	/// <summary>
	/// Returns true only after the target has been written and flushed. It returns false on a lock
	/// timeout or any I/O error, and any journal completed before the failure stays on disk for the
	/// next read to replay.
	/// </summary>
	public static bool WriteFile(string fileName, byte[] data)
	{
		try
		{
			// An empty name or null data is treated as nothing to do and still reports success.
			if (string.IsNullOrEmpty(fileName) || data == null)
				return true;

			// The mutex is created unowned, so ownership comes only from WaitOne, and the finally
			// below releases it only when that succeeded.
			using (var tr = new Mutex(false, GetMutexName(fileName)))
			{
				bool locked = false;
				try
				{
					try
					{
						// After 30 seconds without the lock, the warning is logged and locked
						// stays false, so nothing is written and the method falls through to
						// return false.
						if (!tr.WaitOne(TimeSpan.FromSeconds(30), false))
							LogHost.LogWarning("Failed to block mutex file " + fileName);
						else
							locked = true;
					}
					catch (AbandonedMutexException ex)
					{
						LogHost.LogException(ex, "Abandonedmutexexception mutex, file " + fileName);
						// An abandoned mutex means an earlier holder ended while owning it; the
						// wait still grants ownership, so work goes on, and any journal that
						// holder left is what the readers replay.
						locked = true;
					}

					if (locked)
					{
						try
						{
							var trFileName = fileName + ".tr";
							// The directory is created first because FileMode.Create does not
							// create missing folders.
							if (!string.IsNullOrEmpty(Path.GetDirectoryName(trFileName)) && !Directory.Exists(Path.GetDirectoryName(trFileName)))
								Directory.CreateDirectory(Path.GetDirectoryName(trFileName));

							using (FileStream trFile = new FileStream(trFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
							using (BinaryWriter writer = new BinaryWriter(trFile))
							{
								// The journal layout is a 16-byte marker GUID followed by the
								// length and payload, written twice. For 10 bytes of data the
								// journal is 16 + 4 + 10 + 4 + 10 = 44 bytes, and readers accept
								// it only if both copies match.
								writer.Write(new Guid(0x5ce032da,0x6a50,0x4b8e, 0xBC, 0xF2, 0xC8, 0x4C, 0xEE, 0x8C, 0xC5, 0x74).ToByteArray());
								writer.Write(data.Length);
								writer.Write(data);
								writer.Write(data.Length);
								writer.Write(data);
								writer.Flush();
								// Flush(true) pushes the journal to disk before the target is
								// touched, so a crash during the next step still leaves a complete
								// journal behind.
								trFile.Flush(true);
							}

							if (!string.IsNullOrEmpty(Path.GetDirectoryName(fileName)) && !Directory.Exists(Path.GetDirectoryName(fileName)))
								Directory.CreateDirectory(Path.GetDirectoryName(fileName));

							// The target is overwritten only now; if this step is interrupted, the
							// complete journal lets a later read restore it.
							using (FileStream file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
							{
								file.Write(data, 0, data.Length);
								file.Flush(true);
							}

							try
							{
								// A failed journal delete is only logged, because the leftover
								// journal holds the same data and a later replay rewrites
								// identical content.
								File.Delete(trFileName);
							}
							catch (Exception e)
							{
								LogHost.LogException(e, string.Empty);
							}

							return true;
						}
						catch (Exception e)
						{
							LogHost.LogException(e, "Error writing to a file with a transaction " + fileName);
						}
					}
				}
				catch (Exception e)
				{
					LogHost.LogException(e, "Failed to block mutex file " + fileName);
				}
				finally
				{
					if (locked)
						tr.ReleaseMutex();
				}
			}
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "Error writing to a file with a transaction " + fileName);
		}

		return false;
	}

	/// <summary>
	/// Returns the target's bytes after any pending journal has been replayed. It returns null for
	/// an empty name, a missing target, a lock timeout or an error.
	/// </summary>
	public static byte[] ReadFile(string fileName)
	{
		try
		{
			if (string.IsNullOrEmpty(fileName))
				return null;

			using (var tr = new Mutex(false, GetMutexName(fileName)))
			{
				bool locked = false;
				try
				{
					try
					{
						if (!tr.WaitOne(TimeSpan.FromSeconds(30), false))
							LogHost.LogWarning("Failed to block mutex file " + fileName);
						else
							locked = true;
					}
					catch (AbandonedMutexException ex)
					{
						LogHost.LogException(ex, "Abandonedmutexexception mutex, file " + fileName);
						locked = true;
					}

					if (locked)
					{
						try
						{
							var trFileName = fileName + ".tr";

							try
							{
								if (File.Exists(trFileName))
								{
									using (FileStream trFile = new FileStream(trFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
									{
										// More than 20 bytes leaves room for the marker and the
										// first length field; shorter journals are not replayed
										// and are deleted below.
										if (trFile.Length > 20)
										{
											using (BinaryReader reader = new BinaryReader(trFile))
											{
												var guid = new Guid(reader.ReadBytes(16));
												if (guid == new Guid(0x5ce032da,0x6a50,0x4b8e, 0xBC, 0xF2, 0xC8, 0x4C, 0xEE, 0x8C, 0xC5, 0x74))
												{
													var l = reader.ReadInt32();

													// Each check compares the file length with what the
													// header claims: 16 + 4 + l + 4 bytes for the first
													// copy and its trailing length field, plus l2 for
													// the second copy. With l = l2 = 10, the file must
													// hold at least 34 bytes and then 44.
													if (trFile.Length >= l + 20 + 4)
													{
														byte[] d1 = reader.ReadBytes(l);
														if (d1 != null)
														{
															var l2 = reader.ReadInt32();
															if (trFile.Length >= l + l2 + 20 + 4)
															{
																byte[] d2 = reader.ReadBytes(l2);
																// The target is rewritten only if both copies have
																// equal length and equal bytes; otherwise the
																// journal is treated as torn and the target is left
																// as it is.
																if (d1 != null && d2 != null && l == l2 && d1.Length == d2.Length && EqualityHelper.AreBytesEquals(d1, d2))
																{
																	using (FileStream f = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
																	{
																		f.Write(d1, 0, d1.Length);
																		f.Flush(true);
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
							catch (Exception e)
							{
								LogHost.LogException(e, "Error reading from a file with a transaction " + fileName);
								// Returns null without reading the target rather than hand back
								// data the journal was meant to replace.
								return null;
							}

							// Unless replay threw, the journal is deleted whether or not it was
							// replayed, so a bad journal is not examined on every later read.
							try
							{
								if (File.Exists(trFileName))
									File.Delete(trFileName);
							}
							catch (Exception e)
							{
								LogHost.LogException(e, string.Empty);
							}

							if (File.Exists(fileName))
							{
								using (FileStream f = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
								{
									byte[] res = new byte[f.Length];
									f.Read(res, 0, res.Length);
									return res;
								}
							}
						}
						catch (Exception e)
						{
							LogHost.LogException(e, "Error reading from a file with a transaction " + fileName);
						}
					}
				}
				catch (Exception e)
				{
					LogHost.LogException(e, "Failed to block mutex file " + fileName);
				}
				finally
				{
					if (locked)
						tr.ReleaseMutex();
				}
			}
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "Error reading from a file with a transaction " + fileName);
		}

		return null;
	}

	/// <summary>
	/// Deletes the journal before the target so that a later read cannot restore a deleted file by
	/// replaying it. Returns false if either delete throws or the lock is not taken; a file that is
	/// already missing counts as success.
	/// </summary>
	public static bool DeleteFile(string fileName)
	{
		try
		{
			if (string.IsNullOrEmpty(fileName))
				return true;

			using (var tr = new Mutex(false, GetMutexName(fileName)))
			{
				bool locked = false;
				try
				{
					try
					{
						if (!tr.WaitOne(TimeSpan.FromSeconds(30), false))
							LogHost.LogWarning("Failed to block mutex file " + fileName);
						else
							locked = true;
					}
					catch (AbandonedMutexException ex)
					{
						LogHost.LogException(ex, "Abandonedmutexexception mutex, file " + fileName);
						locked = true;
					}

					if (locked)
					{
						try
						{
							var trFileName = fileName + ".tr";

							try
							{
								if (File.Exists(trFileName))
									File.Delete(trFileName);
							}
							catch (Exception e)
							{
								LogHost.LogException(e, string.Empty);
								return false;
							}

							try
							{
								if (File.Exists(fileName))
									File.Delete(fileName);
							}
							catch (Exception e)
							{
								LogHost.LogException(e, string.Empty);
								return false;
							}

							return true;
						}
						catch (Exception e)
						{
							LogHost.LogException(e, "Error deleting a file with a transaction " + fileName);
						}
					}
				}
				catch (Exception e)
				{
					LogHost.LogException(e, "Failed to block mutex file " + fileName);
				}
				finally
				{
					if (locked)
						tr.ReleaseMutex();
				}
			}
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "Error deleting a file with a transaction " + fileName);
		}

		return false;
	}

	/// <summary>
	/// True if either the journal or the target exists, since a read may restore the target from a
	/// leftover journal. An empty name, a lock timeout or an error all yield false.
	/// </summary>
	public static bool FileExists(string fileName)
	{
		try
		{
			if (string.IsNullOrEmpty(fileName))
				return false;

			using (var tr = new Mutex(false, GetMutexName(fileName)))
			{
				bool locked = false;
				try
				{
					try
					{
						if (!tr.WaitOne(TimeSpan.FromSeconds(30), false))
							LogHost.LogWarning("Failed to block mutex file " + fileName);
						else
							locked = true;
					}
					catch (AbandonedMutexException ex)
					{
						LogHost.LogException(ex, "Abandonedmutexexception mutex, file " + fileName);
						locked = true;
					}

					if (locked)
					{
						try
						{
							var trFileName = fileName + ".tr";

							try
							{
								if (File.Exists(trFileName))
								{
									return true;
								}
							}
							catch (Exception e)
							{
								LogHost.LogException(e, string.Empty);
							}

							try
							{
								if (File.Exists(fileName))
								{
									return true;
								}
							}
							catch (Exception e)
							{
								LogHost.LogException(e, string.Empty);
							}
						}
						catch (Exception e)
						{
							LogHost.LogException(e, "Error checking a file to exist with a transaction " + fileName);
						}
					}
				}
				catch (Exception e)
				{
					LogHost.LogException(e, "Failed to block mutex file " + fileName);
				}
				finally
				{
					if (locked)
						tr.ReleaseMutex();
				}
			}
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "Error checking a file to exist with a transaction " + fileName);
		}

		return false;
	}

	/// <summary>
	/// Moves by reading, writing and deleting, each under its own lock, so the move as a whole is
	/// not atomic. If the write fails the source stays in place, and if the delete fails the data
	/// exists at both paths while false is returned.
	/// </summary>
	public static bool MoveFile(string from, string to)
	{
		try
		{
			if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to))
				return false;

			// When both names resolve to the same full path, deleting the source would remove the
			// data just written, so the file is only read, replaying any journal, and success
			// means it could be read. Case is ignored only when EnvironmentHelper.IsSupportedOs()
			// is true.
			if (string.Equals(Path.GetFullPath(from), Path.GetFullPath(to), EnvironmentHelper.IsSupportedOs() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
				return ReadFile(from) != null;

			var data = ReadFile(from);

			if (data != null)
				if (WriteFile(to, data))
					if (DeleteFile(from))
						return true;
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "Error moving files " + from + " -> " + to);
		}
		return false;
	}

	/// <summary>
	/// Reads through ReadFile, so a pending source journal is replayed first, then writes the bytes
	/// through WriteFile's journal.
	/// </summary>
	public static bool CopyFile(string from, string to)
	{
		try
		{
			if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to))
				return false;

			var data = ReadFile(from);

			if (data != null)
				if (WriteFile(to, data))
					return true;
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "Error moving files " + from + " -> " + to);
		}
		return false;
	}

	/// <summary>
	/// Replays and deletes the journal as ReadFile does, then runs action while still holding the
	/// file's mutex, so other AtomicFile calls on this file wait until it returns. Returns true
	/// only if action completes without throwing; its exceptions are logged and give false.
	/// </summary>
	public static bool RecoverAndInvoke(string fileName, Action action)
	{
		try
		{
			if (string.IsNullOrEmpty(fileName) || action == null)
				return false;

			using (var tr = new Mutex(false, GetMutexName(fileName)))
			{
				bool locked = false;
				try
				{
					try
					{
						if (!tr.WaitOne(TimeSpan.FromSeconds(30), false))
							LogHost.LogWarning("Failed to block mutex file " + fileName);
						else
							locked = true;
					}
					catch (AbandonedMutexException ex)
					{
						LogHost.LogException(ex, "Abandonedmutexexception mutex, file " + fileName);
						locked = true;
					}

					if (locked)
					{
						try
						{
							var trFileName = fileName + ".tr";

							try
							{
								if (File.Exists(trFileName))
								{
									using (FileStream trFile = new FileStream(trFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
									{
										if (trFile.Length > 20)
										{
											using (BinaryReader reader = new BinaryReader(trFile))
											{
												var guid = new Guid(reader.ReadBytes(16));
												if (guid == new Guid(0x5ce032da, 0x6a50, 0x4b8e, 0xBC, 0xF2, 0xC8, 0x4C, 0xEE, 0x8C, 0xC5, 0x74))
												{
													var l = reader.ReadInt32();

													if (trFile.Length >= l + 20 + 4)
													{
														byte[] d1 = reader.ReadBytes(l);
														if (d1 != null)
														{
															var l2 = reader.ReadInt32();
															if (trFile.Length >= l + l2 + 20 + 4)
															{
																byte[] d2 = reader.ReadBytes(l2);
																if (d1 != null && d2 != null && l == l2 && d1.Length == d2.Length && EqualityHelper.AreBytesEquals(d1, d2))
																{
																	using (FileStream f = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
																	{
																		f.Write(d1, 0, d1.Length);
																		f.Flush(true);
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
							catch (Exception e)
							{
								LogHost.LogException(e, "Error reading from a file with a transaction " + fileName);
								// Unlike ReadFile, a failed replay here skips the action entirely.
								return false;
							}

							try
							{
								if (File.Exists(trFileName))
									File.Delete(trFileName);
							}
							catch (Exception e)
							{
								LogHost.LogException(e, string.Empty);
							}

							// The action runs only after recovery, so it sees the target as the
							// last complete journal or write left it.
							action();

							return true;
						}
						catch (Exception e)
						{
							LogHost.LogException(e, "Error reading from a file with a transaction " + fileName);
						}
					}
				}
				catch (Exception e)
				{
					LogHost.LogException(e, "Failed to block mutex file " + fileName);
				}
				finally
				{
					if (locked)
						tr.ReleaseMutex();
				}
			}
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "Error reading from a file with a transaction " + fileName);
		}

		return false;
	}

#endregion
#region Вспомогательные методы для реализации атомарных операций с файлами

	/// <summary>
	/// Mutex names cannot contain backslashes, so path separators become '/'. On supported systems
	/// the "Global\" prefix makes the lock visible across sessions; elsewhere every '/' becomes
	/// '_'.
	/// </summary>
	private static string GetMutexName(string path)
	{
		// For "C:\data\a.bin", replacing ':' gives "C_\data\a.bin" and the next step gives
		// "C_/data/a.bin". The result is then "Global\C_/data/a.bin" on supported systems or
		// "C__data_a.bin" otherwise. The name is built from the string as passed, so callers must
		// spell a path the same way for their calls to share a lock.
		var res = path.Replace(":", "_");
		res = res.Replace("\\", "/");
		if (EnvironmentHelper.IsSupportedOs())
			res = @"Global\" + res;
		else
			res = res.Replace("/", @"_");
		return res;
	}

#endregion
}
