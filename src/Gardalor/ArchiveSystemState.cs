/*
 * States of the archive system; Undefined is declared last, so the zero value is Stopped.
 */
namespace Gardalor {
    public enum ArchiveSystemState {
        Stopped, Working, Undefined,
    }
}
