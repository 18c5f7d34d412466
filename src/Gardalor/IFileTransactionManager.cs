namespace Gardalor
{
    /// <summary>
    /// File reads and writes that go through a transaction, so a crash never leaves a half-written file.
    /// </summary>
    public interface IFileTransactionManager
    {
        bool IsFileExists(string filePath);

        byte[] ReadWithTransaction(string fileToRead);

        bool WriteWithTransaction(string fileToWrite, byte[] bytesToWrite);
    }
}
