/*
 * Maps an SMTP host name to a known mail service and formats the text of camera notification
 * emails, either with fixed labels and a fixed time shift or with a localized template.
 */
using System;
using Gardalor.Email;

public static class MailServiceDetector
{
    /// <summary>
    /// Matching is exact and case-sensitive, so "SMTP.gmail.com" or a null host yields Other; the
    /// host fields are mutable and are read on each call.
    /// </summary>
    public static MailService FromHost(string smtpServer)
    {
        {
            if (smtpServer == GmailHost)
                return MailService.Gmail;
        }
        {
            if (smtpServer == YandexHost)
                return MailService.Yandex;
        }
        return MailService.Other;
    }

    public static string GmailHost = "smtp.gmail.com";
    public static string YandexHost = "smtp.yandex.ru";
}

class UtcCameraMessageFormatter : Gardalor.IService, ISignatureProvider
{
    public string ComputeSignature(string camera_name, string ipaddr, DateTime timeOfMessage, string message)
    {
        string str;
        var UtcTime = timeOfMessage.ToUniversalTime();
        if (AppEnvironment.HasLornelioName)
        {
            str = "Camera name: {0} IP-address: {1} Time UTC: {2}";
        }
        else
        {
            UtcTime = UtcTime.AddHours(3);    // Moscow Time On Owner PC 
            str = "Имя камеры: {0}  Адрес: {1}  Московское время: {2}";
        }
        // Placeholders 0 to 2 fill the label line, and the message follows after an HTML paragraph
        // tag; for example, 09:00 UTC prints as 12:00 on the Russian branch.
        return string.Format(str + "\n<p>\n{3}", camera_name, ipaddr, UtcTime, message);
    }
}
class LocalizedCameraMessageFormatter : Gardalor.IService, ISignatureProvider
{
    public string ComputeSignature(string camera_name, string ipaddr, DateTime timeOfMessage, string message)
    {
        string time = timeOfMessage.ToString(DateFormats.FileStampFormat);
        return string.Format(Localization.Strings.Common.Action.EmailChannelInfo + "\n<p>\n{3}", camera_name, ipaddr, time, message);
    }
}
