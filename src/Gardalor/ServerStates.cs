using System.ComponentModel;

namespace Gardalor {
    /// <summary>
    /// Не менять значения констант на что-то другое.
    /// </summary>
    public enum ServerStates {
        /// <summary>
        /// Values are explicit, so reordering members keeps their numbers.
        /// </summary>
        [Description("")]
        Undefined = 0,

        [Description("Common.MsgIncorrectConfig")]
        IncorrectConfig = 1,

        [Description("Common.MsgIncorrectLicense")]
        LicenceError = 2,

        [Description("Common.MsgServerActive")]
        Active = 3,

        [Description("Common.MsgNotConfigured")]
        NotConfigured = 4,

        /// <summary>
        /// Обнаружна плохая контрольная сумма архива
        /// </summary>
        [Description("Common.MsgArchiveFilesCorrupted")]
        ArchiveFilesCorrupted = 5,

        /// <summary>
        /// ServerProblems.PortAlreadyUsed is 13, not 6, so casting a number between the two enums
        /// does not carry over.
        /// </summary>
        [Description("Common.MsgIncorrectConfig")]
        PortAlreadyUsed = 6
    }
}
