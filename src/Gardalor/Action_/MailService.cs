/*
 * Mail provider choices, with Other covering any unlisted service.
 */
namespace Gardalor.Action_
{
    public enum MailService
    {
        Gmail,
        Yandex,
        Other
    }
}
