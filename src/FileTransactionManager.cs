using Gardalor;

public class FileTransactionManager : IFileTransactionManager
{
    public bool IsFileExists(string filePath)
    {
        return TransactionalFile.TransactionFileExists(filePath);
    }

    public byte[] ReadWithTransaction(string fileToRead)
    {
        return TransactionalFile.ReadFile(fileToRead);
    }

    public bool WriteWithTransaction(string fileToWrite, byte[] bytesToWrite)
    {
        return TransactionalFile.WriteFile(fileToWrite, bytesToWrite);
    }
}
