/*
 * Mail provider choice; Gmail is 0 and the default, and Other covers the rest.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Email
{
    public enum MailService
    {
        Gmail = 0,
        Yandex = 1,
        Other = 2
    }
}
