/*
 * Stores byte files so that an interrupted write can be recovered. WriteFile first puts a marker
 * GUID and the data twice, each copy with its length, into a shadow file named after the path plus
 * ".tr". It forces the shadow to disk, then overwrites the target and deletes the shadow. ReadFile
 * and RecoverAndInvoke copy a shadow whose two copies match onto the target before doing their own
 * work. Each method that touches disk directly holds a named mutex derived from the path, waiting
 * at most 30 seconds for it. MoveFile and CopyFile chain ReadFile, WriteFile and DeleteFile, and
 * failures are logged and returned as false or null, not thrown.
 */
using System;
using System.IO;
using System.Threading;
using Gardalor.Util;

/// <summary>
/// All members are static. The only state shared between calls is on disk and in the named mutex
/// built from the path. Its Global\ prefix makes the mutex visible across sessions on Windows, so
/// separate processes working on the same path spelling coordinate through it.
/// </summary>
public class TransactionalFile
{
    /// <summary>
    /// Создает файл с именем fileName, предварительно заполняя его 
    /// данными, содержащимися в массиве data. С использованием файла с транзакцией fileName + ".tr"
    /// </summary>
    /// <param name="fileName">путь к файлу, который будет создан</param>
    /// <param name="data">данные для записи в файл</param>
    /// <returns>Возвращает true, если файл успешно создан, иначе — false.</returns>
    public static bool WriteFile(string fileName, byte[] data)
    {
        // The outer handler also catches failures from constructing the mutex itself and turns
        // them into a false result.
        try
        {
            // A null or empty path or null data counts as success with nothing written. ReadFile,
            // by contrast, returns null for an empty path.
            if (String.IsNullOrEmpty(fileName) || data == null)
            {
                return true;
            }

            // GetMutexName only rewrites characters, so the lock belongs to one spelling of the
            // path: a relative and an absolute path to the same file get different mutex names.
            using (var mutex = new Mutex(false, "Global\\" + GetMutexName(fileName)))
            {
                try
                {
                    var acquired = false;
                    try
                    {
                        // The wait is bounded at 30 seconds. On timeout the error is logged, no
                        // file is touched, and the method ends by returning false.
                        if (!mutex.WaitOne(TimeSpan.FromSeconds(30), false))
                            LogHelper.Error("Не удалось заблокировать мютексом файл " + fileName);
                        else
                            acquired = true;
                    }
                    catch (AbandonedMutexException ex)
                    {
                        // An abandoned mutex means the previous holder exited without releasing
                        // it. WaitOne still grants ownership in that case, so the write goes
                        // ahead, and any shadow left by that holder is overwritten below.
                        LogHelper.Error(ex, "AbandonedMutexException мютекс, файл " + fileName);
                        acquired = true;
                    }
                    if (acquired)
                    {
                        try
                        {
                            var trFileName = fileName + ".tr";

                            // The shadow sits next to the target, so its directory is created on
                            // demand. A bare file name gives an empty directory name, and this
                            // step is skipped.
                            if (!string.IsNullOrEmpty(Path.GetDirectoryName(trFileName)) && !Directory.Exists(Path.GetDirectoryName(trFileName)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(trFileName));
                            }

                            // FileMode.Create truncates any earlier shadow, so a stale one from a
                            // failed run is replaced rather than extended.
                            using (FileStream fs = new FileStream(trFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                            {
                                using (BinaryWriter writer = new BinaryWriter(fs))
                                {
                                    // Layout: a 16-byte marker, a 4-byte length, the data, the
                                    // same length again, then the data again. For 10 data bytes
                                    // the shadow is 16+4+10+4+10 = 44 bytes. Readers compare the
                                    // two copies to tell a complete shadow from a torn one.
                                    writer.Write(new Guid("5CE032DA-6A50-4B8E-BCF2-C84CEE8CC574").ToByteArray()); //Guid начала транзакции
                                    writer.Write(data.Length);
                                    writer.Write(data);
                                    writer.Write(data.Length);
                                    writer.Write(data);
                                    // Flush(true) pushes the shadow through OS buffers to the
                                    // storage device before the target is touched. This ordering
                                    // is what lets a crash during the next step be replayed from
                                    // the shadow.
                                    writer.Flush();
                                    fs.Flush(true);
                                }
                            }

                            // The shadow shares this directory, so it normally exists already, but
                            // the target path is still checked on its own.
                            if (!string.IsNullOrEmpty(Path.GetDirectoryName(fileName)) && !Directory.Exists(Path.GetDirectoryName(fileName)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                            }

                            // The target is truncated and rewritten in place. If this is
                            // interrupted, the complete shadow remains, and the next ReadFile or
                            // RecoverAndInvoke restores the data from it.
                            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                            {
                                fs.Write(data, 0, data.Length);
                                fs.Flush(true);
                            }
                             
                            // Failing to delete the shadow is only logged, and the write still
                            // reports success. The leftover shadow holds the same bytes, so
                            // replaying it later writes the same content again.
                            try
                            {
                                File.Delete(trFileName);
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Error(ex, "");
                            }

                            return true;
                        }
                        catch (Exception ex)
                        {
                            // Any I/O failure after the lock is held is logged here and leads to
                            // false. A shadow that had been fully written stays on disk for later
                            // recovery.
                            LogHelper.Error(ex, "Ошибка при записи в файл с транзакцией " + fileName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex, "Не удалось заблокировать мютексом файл " + fileName);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }
        catch (Exception ex)
        {
            LogHelper.Error(ex, "Ошибка при записи в файл с транзакцией " + fileName);
        }

        // Reached on every failure path, including a lock timeout.
        return false;
    }

    /// <summary>
    /// Returns the file's bytes after finishing any pending transactional write. It returns null
    /// for an empty path, a lock timeout, a missing file or any error. Recovery runs under the same
    /// mutex as WriteFile, so for the same path spelling it does not run while a shadow is being
    /// written.
    /// </summary>
    public static byte[] ReadFile(string fileName)
    {
        try
        {

            if (String.IsNullOrEmpty(fileName))
            {
                return null;
            }
            using (var mutex = new Mutex(false, "Global\\" + GetMutexName(fileName)))
            {
                try
                {
                    var acquired = false;
                    try
                    {
                        // The same bounded 30-second wait as in WriteFile applies. A timeout
                        // leaves any shadow untouched and ends in null.
                        if (!mutex.WaitOne(TimeSpan.FromSeconds(30), false))
                            LogHelper.Error("Не удалось заблокировать мютексом файл " + fileName);
                        else
                            acquired = true;
                    }
                    catch (AbandonedMutexException ex)
                    {
                        // An abandoned lock can mean a writer stopped mid-transaction, which is
                        // exactly the case the replay below handles.
                        LogHelper.Error(ex, "AbandonedMutexException мютекс, файл " + fileName);
                        acquired = true;
                    }
                    if (acquired)
                    {
                        try
                        {
                            string trFileName = fileName + ".tr";

                            try
                            {
                                // A shadow on disk means a write may have stopped between
                                // completing the shadow and finishing the target.
                                if (File.Exists(trFileName))
                                {
                                    using (FileStream fs = new System.IO.FileStream(trFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    {
                                        // 20 bytes is the 16-byte marker plus the first 4-byte
                                        // length. A shadow no longer than that is not replayed and
                                        // is deleted below.
                                        if (fs.Length > 20) //Guid начала транзакции + Данные + Размер данных + Данные 
                                        {
                                            using (var reader = new BinaryReader(fs))
                                            {
                                                // A wrong marker means the file did not come from
                                                // WriteFile. It is ignored and deleted below.
                                                if (new Guid(reader.ReadBytes(16)) == new Guid("5CE032DA-6A50-4B8E-BCF2-C84CEE8CC574")) //Guid начала транзакции
                                                {
                                                    var l1 = reader.ReadInt32();
                                                    // Checks that the file can hold the marker, both
                                                    // length fields and the first copy before reading
                                                    // it. For example, l1 = 10 needs at least 34 bytes.
                                                    // A negative length makes ReadBytes throw, which
                                                    // lands in the handler below.
                                                    if (fs.Length >= (l1 + 20 + 4))
                                                    {
                                                        var b1 = reader.ReadBytes(l1);
                                                        if (b1 != null)
                                                        {
                                                            var l2 = reader.ReadInt32();
                                                            
                                                            // Second bound: for l1 = l2 = 10 the file must be at
                                                            // least 44 bytes, the full size WriteFile produces.
                                                            if (fs.Length >= (l1 + l2 + 20 + 4))
                                                            {
                                                                var b2 = reader.ReadBytes(l2);
                                                                // Two matching copies of equal length show that the
                                                                // whole shadow reached disk, and only then is the
                                                                // target overwritten.
                                                                if (b1 != null && b2 != null && l1 == l2 && b1.Length == b2.Length && EqualityHelper.AreBytesEquals(b1, b2))
                                                                {
                                                                    // The replay writes the target with the same
                                                                    // truncate-and-flush steps WriteFile uses.
                                                                    using (FileStream fs1 = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                                                    {
                                                                        fs1.Write(b1, 0, b1.Length);
                                                                        fs1.Flush(true);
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
                            catch (Exception ex2)
                            {
                                // A failure while replaying returns null before the deletion step,
                                // so the shadow stays for a later attempt.
                                LogHelper.Error(ex2, "Ошибка при чтении из файла с транзакцией " + fileName);
                                return null;
                            }
                            try
                            {
                                // Unless replay threw, the shadow is deleted whether or not it was
                                // valid. A torn shadow means the target was never touched, so the
                                // old content is still the latest complete state.
                                if(File.Exists(trFileName))
                                {
                                    File.Delete(trFileName);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A shadow that cannot be deleted is only logged. Reading still
                                // goes ahead with the target as it now stands.
                                LogHelper.Error(ex, "");
                            }

                            // A missing target after recovery yields null, the same as an error.
                            if (File.Exists(fileName))
                            {
                                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                {
                                    var b = new byte[fs.Length];
                                    fs.Read(b, 0, b.Length);
                                    return b;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures reading the target are logged and end in null.
                            LogHelper.Error(ex, "Ошибка при чтении из файла с транзакцией " + fileName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex, "Не удалось заблокировать мютексом файл " + fileName);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }

            }
        }
        catch (Exception ex)
        {
            LogHelper.Error(ex, "Ошибка при чтении из файла с транзакцией " + fileName);
        }

        return null;
    }
    /// <summary>
    /// Removes the shadow and then the target under the lock. An empty path counts as success. A
    /// failed delete of either file is only logged and still returns true, so false comes only from
    /// a lock timeout or an unexpected error.
    /// </summary>
    public static bool DeleteFile(string fileName)
    {
        try
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return true;
            }
            using (var mutex = new Mutex(false, "Global\\" + GetMutexName(fileName)))
            {
                try
                {
                    var acquired = false;
                    try
                    {
                        // On timeout nothing is deleted and the method returns false.
                        if (!mutex.WaitOne(TimeSpan.FromSeconds(30), false))
                            LogHelper.Error("Не удалось заблокировать мютексом файл " + fileName);
                        else
                            acquired = true;
                    }
                    catch (AbandonedMutexException ex)
                    {
                        LogHelper.Error(ex, "AbandonedMutexException мютекс, файл " + fileName);
                        acquired = true;
                    }
                    if (acquired)
                    {
                        try
                        {
                            string trFileName = fileName + ".tr";

                            try
                            {
                                // The shadow goes first. If the target were removed first and the
                                // process stopped, the next ReadFile would restore the target from
                                // the shadow.
                                if (File.Exists(trFileName))
                                {
                                    File.Delete(trFileName);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Error(ex, "");
                            }

                            try
                            {
                                if (File.Exists(fileName))
                                {
                                    File.Delete(fileName);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Error(ex, "");
                            }

                            return true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex, "Ошибка при удалении файла с транзакцией " + fileName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex, "Не удалось заблокировать мютексом файл " + fileName);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }
        catch (Exception ex)
        {
            LogHelper.Error(ex, "Ошибка при удалении файла с транзакцией " + fileName);
        }

        return false;
    }
    /// <summary>
    /// Reports whether the target or a leftover shadow exists, without checking or replaying the
    /// shadow's content. A shadow alone is enough for true, because ReadFile may restore the target
    /// from it.
    /// </summary>
    public static bool TransactionFileExists(string fileName)
    {
        try
        {
            // An empty path, a lock timeout and any error all give false, the same as a missing
            // file.
            if (String.IsNullOrEmpty(fileName))
            {
                return false;
            }
            using (var mutex = new Mutex(false, "Global\\" + GetMutexName(fileName)))
            {
                try
                {
                    var acquired = false;
                    try
                    {
                        if (!mutex.WaitOne(TimeSpan.FromSeconds(30), false))
                            LogHelper.Error("Не удалось заблокировать мютексом файл " + fileName);
                        else
                            acquired = true;
                    }
                    catch (AbandonedMutexException ex)
                    {
                        LogHelper.Error(ex, "AbandonedMutexException мютекс, файл " + fileName);
                        acquired = true;
                    }
                    if (acquired)
                    {
                        try
                        {
                            string trFileName = fileName + ".tr";

                            try
                            {
                                if (File.Exists(trFileName))
                                {
                                    return true;
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Error(ex, "");
                            }

                            try
                            {
                                if (File.Exists(fileName))
                                {
                                    return true;
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Error(ex, "");
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex, "Ошибка при проверки файла на существование с транзакцией " + fileName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex, "Не удалось заблокировать мютексом файл " + fileName);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }
        catch (Exception ex)
        {
            LogHelper.Error(ex, "Ошибка при проверки файла на существование с транзакцией " + fileName);
        }

        return false;
    }


    /// <summary>
    /// Moves a file by reading, writing and deleting through the transactional methods. Each step
    /// takes its path's lock on its own, so the source and destination are never locked together.
    /// </summary>
    public static bool MoveFile(string srcFileName, string destFileName)
    {
        try
        {
            if (String.IsNullOrEmpty(srcFileName) || String.IsNullOrEmpty(destFileName))
            {
                return false;
            }

            // Paths are compared in full form, ignoring case on Windows only. Moving a file onto
            // itself only checks that it can be read, which also finishes a pending shadow.
            // Without this check, the DeleteFile after the write would remove the only copy.
            if (String.Equals(Path.GetFullPath(srcFileName), Path.GetFullPath(destFileName), PlatformDetector.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
            {
                return ReadFile(srcFileName) != null;
            }

            // A missing or unreadable source stops here with false, and nothing is written.
            var fileBytes = ReadFile(srcFileName);
            if (fileBytes != null)
            {

                // The source is deleted only after the destination write reports success, so a
                // failed write leaves the source in place.
                if (WriteFile(destFileName, fileBytes))
                {
                    return DeleteFile(srcFileName);
                }
            }
        }
        catch (Exception ex)
        {
            LogHelper.Error(ex, "Ошибка при перемещении файлов " + srcFileName + " -> " + destFileName);
        }

        return false;
    }

    /// <summary>
    /// Copies through ReadFile and WriteFile, so a pending shadow on the source is replayed first
    /// and the destination gets its own shadow. An existing destination is overwritten.
    /// </summary>
    public static bool CopyFile(string srcFileName, string destFileName)
    {
        try
        {
            if (String.IsNullOrEmpty(srcFileName) || String.IsNullOrEmpty(destFileName))
            {
                return false;
            }

            var fileBytes = ReadFile(srcFileName);
            if (fileBytes != null)
            {
                return WriteFile(destFileName, fileBytes);
            }

        }
        catch (Exception ex)
        {
            LogHelper.Error(ex, "Ошибка при перемещении файлов " + srcFileName + " -> " + destFileName);
        }

        return false;
    }

    /// <summary>
    /// Finishes any pending shadow write for the path as ReadFile does, then runs the action while
    /// still holding the path's mutex. The action therefore sees a settled file, and no WriteFile,
    /// ReadFile or DeleteFile on the same path spelling runs at the same time.
    /// </summary>
    public static bool RecoverAndInvoke(string fileName, Action action)
    {
        try
        {
            // Returns false without locking for an empty path or a null action.
            if (String.IsNullOrEmpty(fileName) || action == null)
                return false;

            using (var mutex = new Mutex(false, "Global\\" + GetMutexName(fileName)))
            {
                try
                {
                    var acquired = false;
                    try
                    {
                        // On timeout the action is not run and the method returns false.
                        if (!mutex.WaitOne(TimeSpan.FromSeconds(30), false))
                            LogHelper.Error("Не удалось заблокировать мютексом файл " + fileName);
                        else
                            acquired = true;
                    }
                    catch (AbandonedMutexException ex)
                    {
                        LogHelper.Error(ex, "AbandonedMutexException мютекс, файл " + fileName);
                        acquired = true;
                    }
                    if (acquired)
                    {
                        try
                        {
                            string trFileName = fileName + ".tr";

                            try
                            {
                                if (File.Exists(trFileName))
                                {
                                    using (FileStream fs = new System.IO.FileStream(trFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                    {
                                        if (fs.Length > 20) //Guid начала транзакции + Данные + Размер данных + Данные 
                                        {
                                            using (var reader = new BinaryReader(fs))
                                            {
                                                // Same validation as in ReadFile: the marker, both
                                                // lengths within the file size, and identical copies
                                                // before the target is rewritten.
                                                if (new Guid(reader.ReadBytes(16)) == new Guid("5CE032DA-6A50-4B8E-BCF2-C84CEE8CC574")) //Guid начала транзакции
                                                {
                                                    var l1 = reader.ReadInt32();
                                                    if (fs.Length >= (l1 + 20 + 4))
                                                    {
                                                        var b1 = reader.ReadBytes(l1);
                                                        if (b1 != null)
                                                        {
                                                            var l2 = reader.ReadInt32();

                                                            if (fs.Length >= (l1 + l2 + 20 + 4))
                                                            {
                                                                var b2 = reader.ReadBytes(l2);
                                                                if (b1 != null && b2 != null && l1 == l2 && b1.Length == b2.Length && EqualityHelper.AreBytesEquals(b1, b2))
                                                                {
                                                                    using (FileStream fs1 = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                                                    {
                                                                        fs1.Write(b1, 0, b1.Length);
                                                                        fs1.Flush(true);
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
                            catch (Exception ex2)
                            {
                                // On a replay error the action is skipped and the shadow is kept
                                // for a later attempt.
                                LogHelper.Error(ex2, "Ошибка при чтении из файла с транзакцией " + fileName);
                                return false;
                            }
                            try
                            {
                                // The shadow is removed before the action runs, so a later
                                // ReadFile cannot replay old shadow bytes over changes the action
                                // makes.
                                if (File.Exists(trFileName))
                                {
                                    File.Delete(trFileName);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Error(ex, "");
                            }

                            // An exception from the action is caught below, logged and turned into
                            // false. The shadow is already gone by then.
                            action();

                            return true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex, "Ошибка при чтении из файла с транзакцией " + fileName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex, "Не удалось заблокировать мютексом файл " + fileName);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }

            }
        }
        catch (Exception ex)
        {
            LogHelper.Error(ex, "Ошибка при чтении из файла с транзакцией " + fileName);
        }

        return false;
    }

    /// <summary>
    /// Builds the mutex name from the path text, turning ':' into '_' and '\' into '/'. For
    /// example, C:\data\a.bin gives C_/data/a.bin, so the full name becomes Global\C_/data/a.bin.
    /// The backslashes must go because, after the Global\ prefix, Windows reads a backslash in a
    /// mutex name as a namespace separator.
    /// </summary>
    private static string GetMutexName(string fileName)
    {
        return fileName.Replace(":", "_").Replace(@"\", "/");
    }
}
