/*
 * Access levels where ReadWrite is an alias of Write, both equal to 1, so the two cannot be told
 * apart at run time.
 */
namespace Gardalor {
    public enum ServerStateAccess {
        Read = 0,
        Write = 1,
        ReadWrite = Write,
    }
}
