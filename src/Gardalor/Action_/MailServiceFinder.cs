/*
 * Maps an SMTP host string to a MailService value by comparing it with the two public static host
 * fields.
 */
using System;

namespace Gardalor.Action_
{
    public static class MailServiceFinder
    {
        public static string GMailAddr = "smtp.gmail.com";
        public static string YandexAddr = "smtp.yandex.ru";

        /// <summary>
        /// The comparison is exact and case-sensitive, so null, a differently cased host or any
        /// other host gives Other.
        /// </summary>
        public static MailService FindByAddr(String addr)
        {
            if (addr == GMailAddr) return Gardalor.Action_.MailService.Gmail;
            if (addr == YandexAddr) return Gardalor.Action_.MailService.Yandex;
            return Gardalor.Action_.MailService.Other;
        }
    }
}
