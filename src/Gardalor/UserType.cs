/*
 * Serializable kinds of user account, numbered 0 to 4 in declaration order. The obsolete members
 * remain declared, so removing them would renumber Cloud and every member after them.
 */
namespace Gardalor {
    using System;

    [GardalorSerializable]
    public enum UserType {
        Internal,

        [Obsolete("Оставлено для совместимости со старыми версиями, которые передают пароль в открытом виде")]
        ActiveDirectory,

        [Obsolete("С версии 2.2.42 между клиент-сервером пароль от AD не кодируем в base64, а шифруем")]
        ActiveDirectoryWithEncodedPassword,

        ActiveDirectoryWithEncryptedPassword,

        Cloud,
    }
}
