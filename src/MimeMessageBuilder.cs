/*
 * Assembles a MIME message whose sender, recipients and subject come from MailInfo and whose body
 * is a multipart/mixed holding the given entities in list order; an empty list gives an empty
 * multipart.
 */
using System.Collections.Generic;
using Gardalor.Email;
using MimeKit;

public class MimeMessageBuilder
{
    public static MimeMessage CreateMimeMessage(List<MimeEntity> attachments, MailInfo mailInfo)
    {
        var msg = new MimeMessage();
        var mParts = new Multipart("mixed");

        var mailboxAddress = mailInfo.GetMailboxAddressesFrom();
        msg.From.Add(mailboxAddress);

        var mailToAddresses = mailInfo.GetMailboxAddressesTo();
        msg.To.AddRange(mailToAddresses);

        msg.Subject = mailInfo.Subject;

        foreach (var attachment in attachments)
        {
            mParts.Add(attachment);
        }

        msg.Body = mParts;
        return msg;
    }
}
