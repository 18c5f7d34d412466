/// <summary>
/// Keeps single files consistent across crashes and processes by using a journal. Write first
/// stores the data twice, after a GUID marker and each copy's length, in path + ".tr" and flushes
/// that journal to disk. It then writes the target and deletes the journal. Read and
/// RecoverAndInvoke copy a journal whose two copies match into the target before using it, so an
/// interrupted write ends up complete. Write, Read, Delete, Exists and RecoverAndInvoke each hold a
/// named mutex derived from the path by GetMutexName, waiting up to 30 seconds for it. Errors are
/// logged through ErrorLogger and show up as false or null results; Move and Copy are built from
/// Read, Write and Delete.
/// </summary>
public class TransactionalFile
{
    /// <summary>
    /// Returns true once the target has been written, even if removing the journal afterwards
    /// fails. A lock timeout or any I/O failure is logged and gives false.
    /// </summary>
    public static bool Write(string path, byte[] data)
    {
        try
        {
            // An empty path or null data counts as success with nothing written. An empty array
            // still goes through and leaves an empty target.
            if (string.IsNullOrEmpty(path) || data == null)
            {
                return true;
            }
            // Each call opens its own handle to the named mutex. Because initiallyOwned is false,
            // ownership comes only from WaitOne below, and the handle is disposed when the block
            // ends.
            using (var mutex = new System.Threading.Mutex(false, GetMutexName(path)))
            {
                var locked = false;
                try
                {
                    try
                    {
                        // After 30 seconds without the mutex, locked stays false, the write is
                        // skipped and the method falls through to return false.
                        if (!mutex.WaitOne(System.TimeSpan.FromSeconds(30), false))
                        {
                            ErrorLogger.Warn("Не удалось заблокировать мютексом файл " + path);
                        }
                        else
                        {
                            locked = true;
                        }
                    }
                    catch (System.Threading.AbandonedMutexException abandoned)
                    {
                        // An abandoned mutex is still granted to this thread, so the work goes
                        // ahead. A journal left by a holder that stopped partway is validated
                        // before it is ever copied into the target.
                        ErrorLogger.Error(abandoned, "AbandonedMutexException мютекс, файл " + path);
                        locked = true;
                    }
                    if (locked)
                    {
                        try
                        {
                            // The journal sits next to the target, so data.bin pairs with
                            // data.bin.tr. Its directory is created first when the path has one;
                            // for a bare file name GetDirectoryName is empty and this step is
                            // skipped.
                            var transactionPath = path + ".tr";
                            if (!string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(transactionPath)) && !System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(transactionPath)))
                            {
                                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(transactionPath));
                            }
                            // FileMode.Create truncates any older journal, so leftover bytes from
                            // a previous one never mix with the new data.
                            using (var transactionStream = new System.IO.FileStream(transactionPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
                            {
                                using (var writer = new System.IO.BinaryWriter(transactionStream))
                                {
                                    // The layout is a 16-byte GUID marker, an Int32 length and the
                                    // data, then the same length and data again. For 3 bytes of
                                    // data that is 16 + 4 + 3 + 4 + 3 = 30 bytes, the exact size
                                    // Read checks for.
                                    writer.Write(new System.Guid("5CE032DA-6A50-4B8E-BCF2-C84CEE8CC574").ToByteArray());
                                    writer.Write(data.Length);
                                    writer.Write(data);
                                    writer.Write(data.Length);
                                    writer.Write(data);
                                    writer.Flush();
                                    // Flush(true) forces the journal to disk before the target is
                                    // touched. A crash while the target is being written therefore
                                    // leaves a complete journal to copy back.
                                    transactionStream.Flush(true);
                                }
                            }
                            if (!string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(path)) && !System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(path)))
                            {
                                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                            }
                            // If the process dies while this truncates or writes the target, the
                            // journal already on disk lets the next Read or RecoverAndInvoke
                            // restore the full data.
                            using (var target = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
                            {
                                target.Write(data, 0, data.Length);
                                target.Flush(true);
                            }
                            try
                            {
                                // A journal left behind by a failed delete holds the same bytes as
                                // the target, so copying it back later rewrites identical data;
                                // the failure is only logged.
                                System.IO.File.Delete(transactionPath);
                            }
                            catch (System.Exception deleteException)
                            {
                                ErrorLogger.Error(deleteException, "");
                            }
                            return true;
                        }
                        catch (System.Exception writeException)
                        {
                            // Any exception after the lock was taken is logged here. The finally
                            // block still releases the mutex, and the method returns false.
                            ErrorLogger.Error(writeException, "Ошибка при записи в файл с транзакцией " + path);
                        }
                    }
                }
                catch (System.Exception lockException)
                {
                    ErrorLogger.Error(lockException, "Не удалось заблокировать мютексом файл " + path);
                }
                finally
                {
                    // ReleaseMutex is called only when this thread owns the mutex, because
                    // releasing a mutex it does not own throws.
                    if (locked)
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
        }
        catch (System.Exception exception)
        {
            ErrorLogger.Error(exception, "Ошибка при записи в файл с транзакцией " + path);
        }
        return false;
    }

    /// <summary>
    /// Returns the target's bytes after copying any valid journal into it. It returns null when the
    /// path is empty, the lock times out, the target is missing, or copying or reading fails. An
    /// existing empty target gives an empty array, not null.
    /// </summary>
    public static byte[] Read(string path)
    {
        try
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            // The mutex name is the same one Write uses for this path, so within these methods a
            // read never interleaves with a write to the same file.
            using (var mutex = new System.Threading.Mutex(false, GetMutexName(path)))
            {
                var locked = false;
                try
                {
                    try
                    {
                        if (!mutex.WaitOne(System.TimeSpan.FromSeconds(30), false))
                        {
                            ErrorLogger.Warn("Не удалось заблокировать мютексом файл " + path);
                        }
                        else
                        {
                            locked = true;
                        }
                    }
                    catch (System.Threading.AbandonedMutexException abandoned)
                    {
                        ErrorLogger.Error(abandoned, "AbandonedMutexException мютекс, файл " + path);
                        locked = true;
                    }
                    if (locked)
                    {
                        try
                        {
                            var transactionPath = path + ".tr";
                            try
                            {
                                // Because Write holds the same mutex, a journal found here is
                                // never one that another Write on this path is still producing. It
                                // can still be one cut short by a crash, which the checks below
                                // reject.
                                if (System.IO.File.Exists(transactionPath))
                                {
                                    using (var transactionStream = new System.IO.FileStream(transactionPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                                    {
                                        // A file of 20 bytes or less cannot hold the marker and
                                        // the first length field. Such a journal is not copied and
                                        // is deleted below.
                                        if (transactionStream.Length > 20)
                                        {
                                            using (var reader = new System.IO.BinaryReader(transactionStream))
                                            {
                                                if (new System.Guid(reader.ReadBytes(16)) == new System.Guid("5CE032DA-6A50-4B8E-BCF2-C84CEE8CC574"))
                                                {
                                                    var firstLength = reader.ReadInt32();
                                                    // After the 20 bytes already consumed, the file must
                                                    // also hold the first copy and the second length
                                                    // field; with 3 data bytes that means at least 27
                                                    // bytes. A negative length makes ReadBytes throw,
                                                    // and the catch below turns that into a null result.
                                                    if (transactionStream.Length >= firstLength + 20 + 4)
                                                    {
                                                        var firstCopy = reader.ReadBytes(firstLength);
                                                        if (firstCopy != null)
                                                        {
                                                            var secondLength = reader.ReadInt32();
                                                            // This bound adds the second copy, so a 30-byte
                                                            // journal for 3 data bytes passes exactly. A write
                                                            // interrupted before it finished the second copy
                                                            // fails here, and that journal is not copied.
                                                            if (transactionStream.Length >= firstLength + secondLength + 20 + 4)
                                                            {
                                                                var secondCopy = reader.ReadBytes(secondLength);
                                                                // Both lengths and both byte sequences must agree. A
                                                                // torn or corrupted journal fails this check, leaves
                                                                // the target untouched, and is then deleted.
                                                                if (firstCopy != null && secondCopy != null && firstLength == secondLength && firstCopy.Length == secondCopy.Length && Gardalor.Util.EqualityHelper.AreBytesEquals(firstCopy, secondCopy))
                                                                {
                                                                    // The journal's copy overwrites the target and is
                                                                    // forced to disk before the journal is removed.
                                                                    using (var target = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
                                                                    {
                                                                        target.Write(firstCopy, 0, firstCopy.Length);
                                                                        target.Flush(true);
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
                            catch (System.Exception recoverException)
                            {
                                // A failure while copying the journal makes Read return null
                                // without reading the target, even if the target exists.
                                ErrorLogger.Error(recoverException, "Ошибка при чтении из файла с транзакцией " + path);
                                return null;
                            }
                            // Unless replay threw, the journal is deleted whether or not it was
                            // replayed, so an invalid one cannot block later reads.
                            try
                            {
                                if (System.IO.File.Exists(transactionPath))
                                {
                                    System.IO.File.Delete(transactionPath);
                                }
                            }
                            catch (System.Exception deleteException)
                            {
                                ErrorLogger.Error(deleteException, "");
                            }
                            // If the target is still missing after any copying, nothing is
                            // returned here and the method ends with null.
                            if (System.IO.File.Exists(path))
                            {
                                using (var source = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                                {
                                    // The buffer is sized from the stream length, so the whole
                                    // file comes back as one array.
                                    var content = new byte[source.Length];
                                    source.Read(content, 0, content.Length);
                                    return content;
                                }
                            }
                        }
                        catch (System.Exception readException)
                        {
                            ErrorLogger.Error(readException, "Ошибка при чтении из файла с транзакцией " + path);
                        }
                    }
                }
                catch (System.Exception lockException)
                {
                    ErrorLogger.Error(lockException, "Не удалось заблокировать мютексом файл " + path);
                }
                finally
                {
                    if (locked)
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
        }
        catch (System.Exception exception)
        {
            ErrorLogger.Error(exception, "Ошибка при чтении из файла с транзакцией " + path);
        }
        return null;
    }

    /// <summary>
    /// Removes the journal and then the target, returning true when neither remains or neither
    /// existed. An empty path counts as success, while a lock timeout or a failed delete gives
    /// false.
    /// </summary>
    public static bool Delete(string path)
    {
        try
        {
            if (string.IsNullOrEmpty(path))
            {
                return true;
            }
            using (var mutex = new System.Threading.Mutex(false, GetMutexName(path)))
            {
                var locked = false;
                try
                {
                    try
                    {
                        if (!mutex.WaitOne(System.TimeSpan.FromSeconds(30), false))
                        {
                            ErrorLogger.Warn("Не удалось заблокировать мютексом файл " + path);
                        }
                        else
                        {
                            locked = true;
                        }
                    }
                    catch (System.Threading.AbandonedMutexException abandoned)
                    {
                        ErrorLogger.Error(abandoned, "AbandonedMutexException мютекс, файл " + path);
                        locked = true;
                    }
                    if (locked)
                    {
                        try
                        {
                            var transactionPath = path + ".tr";
                            try
                            {
                                // The journal goes first: if it survived after the target was
                                // removed, the next Read could copy it back and bring the file
                                // back.
                                if (System.IO.File.Exists(transactionPath))
                                {
                                    System.IO.File.Delete(transactionPath);
                                }
                            }
                            catch (System.Exception transactionException)
                            {
                                ErrorLogger.Error(transactionException, "");
                                // Returning here leaves the target in place, so the target is
                                // never removed while its journal remains.
                                return false;
                            }
                            try
                            {
                                if (System.IO.File.Exists(path))
                                {
                                    System.IO.File.Delete(path);
                                }
                            }
                            catch (System.Exception fileException)
                            {
                                ErrorLogger.Error(fileException, "");
                                return false;
                            }
                            return true;
                        }
                        catch (System.Exception deleteException)
                        {
                            ErrorLogger.Error(deleteException, "Ошибка при удалении файла с транзакцией " + path);
                        }
                    }
                }
                catch (System.Exception lockException)
                {
                    ErrorLogger.Error(lockException, "Не удалось заблокировать мютексом файл " + path);
                }
                finally
                {
                    if (locked)
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
        }
        catch (System.Exception exception)
        {
            ErrorLogger.Error(exception, "Ошибка при удалении файла с транзакцией " + path);
        }
        return false;
    }

    /// <summary>
    /// Returns true when either the journal or the target exists, since a journal on its own may be
    /// copied into the target by the next Read or RecoverAndInvoke. An empty path, a lock timeout
    /// or failing checks give false.
    /// </summary>
    public static bool Exists(string path)
    {
        try
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            using (var mutex = new System.Threading.Mutex(false, GetMutexName(path)))
            {
                bool locked = false;
                try
                {
                    try
                    {
                        if (!mutex.WaitOne(System.TimeSpan.FromSeconds(30), false))
                        {
                            ErrorLogger.Warn("Не удалось заблокировать мютексом файл " + path);
                        }
                        else
                        {
                            locked = true;
                        }
                    }
                    catch (System.Threading.AbandonedMutexException abandoned)
                    {
                        ErrorLogger.Error(abandoned, "AbandonedMutexException мютекс, файл " + path);
                        locked = true;
                    }
                    if (locked)
                    {
                        try
                        {
                            var transactionPath = path + ".tr";
                            try
                            {
                                if (System.IO.File.Exists(transactionPath))
                                {
                                    return true;
                                }
                            }
                            catch (System.Exception transactionException)
                            {
                                // A failed journal check is logged, and the target is still
                                // checked.
                                ErrorLogger.Error(transactionException, "");
                            }
                            try
                            {
                                if (System.IO.File.Exists(path))
                                {
                                    return true;
                                }
                            }
                            catch (System.Exception fileException)
                            {
                                ErrorLogger.Error(fileException, "");
                            }
                        }
                        catch (System.Exception checkException)
                        {
                            ErrorLogger.Error(checkException, "Ошибка при проверки файла на существование с транзакцией " + path);
                        }
                    }
                }
                catch (System.Exception lockException)
                {
                    ErrorLogger.Error(lockException, "Не удалось заблокировать мютексом файл " + path);
                }
                finally
                {
                    if (locked)
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
        }
        catch (System.Exception exception)
        {
            ErrorLogger.Error(exception, "Ошибка при проверки файла на существование с транзакцией " + path);
        }
        return false;
    }

    /// <summary>
    /// Moves a file by calling Read, Write and Delete, each taking its own path's mutex in turn. If
    /// Write fails the source stays. If the final Delete fails, the target has already been written
    /// but false is returned.
    /// </summary>
    public static bool Move(string sourcePath, string targetPath)
    {
        try
        {
            if (string.IsNullOrEmpty(sourcePath) || string.IsNullOrEmpty(targetPath))
            {
                return false;
            }
            // Full paths are compared case-insensitively on Windows, so "a.txt" and "A.TXT" in one
            // folder count as the same file there. Moving a file onto itself only reads it, which
            // copies back any journal, instead of deleting the data just written.
            if (string.Equals(System.IO.Path.GetFullPath(sourcePath), System.IO.Path.GetFullPath(targetPath), PlatformDetector.IsWindows() ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal))
            {
                return Read(sourcePath) != null;
            }
            var content = Read(sourcePath);
            if (content != null && Write(targetPath, content))
            {
                return Delete(sourcePath);
            }
        }
        catch (System.Exception exception)
        {
            ErrorLogger.Error(exception, "Ошибка при перемещении файлов " + sourcePath + " -> " + targetPath);
        }
        return false;
    }

    /// <summary>
    /// Reads the source, copying back its journal if there is one, and writes the bytes to the
    /// target. A missing or unreadable source gives false, nothing is deleted, and copying a file
    /// onto itself rewrites its own bytes.
    /// </summary>
    public static bool Copy(string sourcePath, string targetPath)
    {
        try
        {
            if (string.IsNullOrEmpty(sourcePath) || string.IsNullOrEmpty(targetPath))
            {
                return false;
            }
            var content = Read(sourcePath);
            if (content != null)
            {
                return Write(targetPath, content);
            }
        }
        catch (System.Exception exception)
        {
            ErrorLogger.Error(exception, "Ошибка при перемещении файлов " + sourcePath + " -> " + targetPath);
        }
        return false;
    }

    /// <summary>
    /// Copies back and removes the journal the same way Read does, then calls action while still
    /// holding the path's mutex. Other calls on that path in these methods wait, up to 30 seconds,
    /// until it finishes. Returns true only when action ran without throwing; an empty path, null
    /// action, lock timeout, failed copy or exception from action gives false.
    /// </summary>
    public static bool RecoverAndInvoke(string path, System.Action action)
    {
        try
        {
            if (string.IsNullOrEmpty(path) || action == null)
            {
                return false;
            }
            using (var mutex = new System.Threading.Mutex(false, GetMutexName(path)))
            {
                var locked = false;
                try
                {
                    try
                    {
                        if (!mutex.WaitOne(System.TimeSpan.FromSeconds(30), false))
                        {
                            ErrorLogger.Warn("Не удалось заблокировать мютексом файл " + path);
                        }
                        else
                        {
                            locked = true;
                        }
                    }
                    catch (System.Threading.AbandonedMutexException abandoned)
                    {
                        ErrorLogger.Error(abandoned, "AbandonedMutexException мютекс, файл " + path);
                        locked = true;
                    }
                    if (locked)
                    {
                        try
                        {
                            var transactionPath = path + ".tr";
                            try
                            {
                                if (System.IO.File.Exists(transactionPath))
                                {
                                    using (var transactionStream = new System.IO.FileStream(transactionPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                                    {
                                        if (transactionStream.Length > 20)
                                        {
                                            using (var reader = new System.IO.BinaryReader(transactionStream))
                                            {
                                                // Same checks as Read: the journal is copied only
                                                // when the marker, both lengths and both copies
                                                // agree.
                                                if (new System.Guid(reader.ReadBytes(16)) == new System.Guid("5CE032DA-6A50-4B8E-BCF2-C84CEE8CC574"))
                                                {
                                                    var firstLength = reader.ReadInt32();
                                                    if (transactionStream.Length >= firstLength + 20 + 4)
                                                    {
                                                        var firstCopy = reader.ReadBytes(firstLength);
                                                        if (firstCopy != null)
                                                        {
                                                            var secondLength = reader.ReadInt32();
                                                            if (transactionStream.Length >= firstLength + secondLength + 20 + 4)
                                                            {
                                                                var secondCopy = reader.ReadBytes(secondLength);
                                                                if (firstCopy != null && secondCopy != null && firstLength == secondLength && firstCopy.Length == secondCopy.Length && Gardalor.Util.EqualityHelper.AreBytesEquals(firstCopy, secondCopy))
                                                                {
                                                                    using (var target = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
                                                                    {
                                                                        target.Write(firstCopy, 0, firstCopy.Length);
                                                                        target.Flush(true);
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
                            catch (System.Exception recoverException)
                            {
                                ErrorLogger.Error(recoverException, "Ошибка при чтении из файла с транзакцией " + path);
                                // A failure while copying the journal returns false before action
                                // is called.
                                return false;
                            }
                            try
                            {
                                if (System.IO.File.Exists(transactionPath))
                                {
                                    System.IO.File.Delete(transactionPath);
                                }
                            }
                            catch (System.Exception deleteException)
                            {
                                ErrorLogger.Error(deleteException, "");
                            }
                            // Exceptions from action are caught by the handler below and logged,
                            // and the finally block still releases the mutex.
                            action.Invoke();
                            return true;
                        }
                        catch (System.Exception invokeException)
                        {
                            ErrorLogger.Error(invokeException, "Ошибка при чтении из файла с транзакцией " + path);
                        }
                    }
                }
                catch (System.Exception lockException)
                {
                    ErrorLogger.Error(lockException, "Не удалось заблокировать мютексом файл " + path);
                }
                finally
                {
                    if (locked)
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
        }
        catch (System.Exception exception)
        {
            ErrorLogger.Error(exception, "Ошибка при чтении из файла с транзакцией " + path);
        }
        return false;
    }

    /// <summary>
    /// Named mutexes cannot contain backslashes. On Windows the "Global\" prefix shares the mutex
    /// across sessions. Elsewhere all separators become underscores, so "C:\a\b" becomes "C__a_b".
    /// </summary>
    private static string GetMutexName(string path)
    {
        // On Windows, "C:\a\b" becomes "Global\C_/a/b": the colon turns into an underscore and
        // backslashes into forward slashes.
        var name = path.Replace(":", "_");
        name = name.Replace("\\", "/");
        if (PlatformDetector.IsWindows())
        {
            name = "Global\\" + name;
        }
        else
        {
            name = name.Replace("/", "_");
        }
        return name;
    }
}
