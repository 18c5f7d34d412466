/*
 * Implements IFileTransactionManager by passing each call straight to the matching
 * TransactionalFile method and returning its result unchanged.
 */
using Gardalor;

public class FileTransactionManager : IFileTransactionManager
{
    public bool IsFileExists(string filePath)
    {
        return TransactionalFile.Exists(filePath);
    }

    public byte[] ReadWithTransaction(string fileToRead)
    {
        return TransactionalFile.Read(fileToRead);
    }

    public bool WriteWithTransaction(string fileToWrite, byte[] bytesToWrite)
    {
        return TransactionalFile.Write(fileToWrite, bytesToWrite);
    }
}
