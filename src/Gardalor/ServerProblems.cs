using System.ComponentModel;

namespace Gardalor {
    // !!! Внимание - можно добавлять новые константы ТОЛЬКО В КОНЕЦ - так как проблемы сервера также как и другие состояния
    // сериализуются (в виде числа)
    public enum ServerProblems {
        /// <summary>
        /// Пока все ОК.
        /// </summary>
        [Description("")]
        NoProblem,

        /// <summary>
        /// Нехватка памяти.
        /// </summary>
        [Description("Common.MsgOutOfMemory")]
        OutOfMemory,

        /// <summary>
        /// Нет существующего ключа или ключ не верен.
        /// </summary>
        [Description("Common.MsgNoKeyOrIncorrectKey")]
        NoKeyOrIncorrectKey,

        /// <summary>
        /// Поврежден лицензионный файл или он не читаем.
        /// </summary>
        [Description("Common.MsgIncorrectLicenseFile")]
        IncorrectLicenseFile,

        /// <summary>
        /// Попытка запустить x32 сервер на x64 машине - невозможно.
        /// </summary>
        [Description("Common.MsgX64NotAvail")]
        X64_Unsupported,

        /// <summary>
        /// Тип продукта (сервер, матрикс) не соответствует имеющейся лицензии.
        /// </summary>
        [Description("Common.MsgIncorrectProductType")]
        IncorrectProductType,

        /// <summary>
        /// NoLicFileFound is 6; the values that follow run on by one each.
        /// </summary>
        [Description("Common.MsgNoLicFileFound")]
        NoLicFileFound,

        /// <summary>
        /// NoSoftKeyFound is 7.
        /// </summary>
        [Description("Common.MsgNoSoftKeyFound")]
        NoSoftKeyFound,

        /// <summary>
        /// CouldNotInitKey is 8.
        /// </summary>
        [Description("Common.MsgCouldNotInitKey")]
        CouldNotInitKey,

        /// <summary>
        /// KeyAndLicenceMismatch is 9; keep the spelling as declared.
        /// </summary>
        [Description("Common.MsgKeyAndLicenceMismatch")]
        KeyAndLicenceMismatch,

        /// <summary>
        /// KeyTimeLimitExceded is 10, so IncorrectProductEdition is 11,
        /// NotEnoughInterserverReservingLicenses is 12 and PortAlreadyUsed is 13.
        /// </summary>
        [Description("Common.MsgKeyTimeLimitExceded")]
        KeyTimeLimitExceded,

        /// <summary>
        /// Редакция продукта не соответствует имеющейся лицензии.
        /// </summary>
        [Description("Common.MsgIncorrectProductEdition")]
        IncorrectProductEdition,

        /// <summary>
        /// Недостаточно лицензий для межсерверного резервирования.
        /// </summary>
        [Description("Common.MsgNotEnoughInterserverReservingLicenses")]
        NotEnoughInterserverReservingLicenses,

        /// <summary>
        /// Порт уже занят другим процессом.
        /// </summary>
        [Description("Common.MsgPortAlreadyUsed")]
        PortAlreadyUsed,
    }
}
