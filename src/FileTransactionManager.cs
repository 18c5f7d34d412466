/*
 * Implements IFileTransactionManager by passing each call straight to the matching static
 * TransactedFile method, with no checks or logic of its own.
 */
using Gardalor;

public class FileTransactionManager : IFileTransactionManager
{
    public bool IsFileExists(string filePath)
    {
        return TransactedFile.FileExists(filePath);
    }

    public byte[] ReadWithTransaction(string fileToRead)
    {
        return TransactedFile.ReadFile(fileToRead);
    }

    public bool WriteWithTransaction(string fileToWrite, byte[] bytesToWrite)
    {
        return TransactedFile.WriteFile(fileToWrite, bytesToWrite);
    }
}
