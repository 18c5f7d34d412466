/*
 * Implements IFileTransactionManager by passing each existence check, transactional read and
 * transactional write straight to the matching static FileStorage call, with no logic of its own.
 */
using Gardalor;

public class FileTransactionManager : IFileTransactionManager
{
    public bool IsFileExists(string filePath) {
        return FileStorage.IsExists(filePath);
    }

    public byte[] ReadWithTransaction(string fileToRead) {
        return FileStorage.ReadWithTransaction(fileToRead);
    }

    public bool WriteWithTransaction(string fileToWrite, byte[] bytesToWrite) {
        return FileStorage.WriteWithTransaction(fileToWrite, bytesToWrite);
    }
}
