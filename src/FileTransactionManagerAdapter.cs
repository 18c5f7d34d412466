/*
 * Exposes the static FileTransactionOperations read and write calls through
 * IFileTransactionManager, passing arguments and results through unchanged.
 */
using Gardalor;

class FileTransactionManagerAdapter : IFileTransactionManager {
    public byte[] ReadWithTransaction(string fileToRead) {
        return FileTransactionOperations.ReadWithTransaction(fileToRead);
    }

    public bool WriteWithTransaction(string fileToWrite, byte[] bytesToWrite) {
        return FileTransactionOperations.WriteWithTransaction(fileToWrite, bytesToWrite);
    }
}
