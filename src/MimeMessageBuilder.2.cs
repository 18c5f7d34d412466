/*
 * Builds a MimeMessage whose body is a multipart/mixed container holding the given entities in
 * list order, with sender, recipients and subject taken from the mail info. An empty entity list
 * still produces an empty mixed body.
 */
using System.Collections.Generic;
using System.Net.Mail;
using MimeKit;

public class MimeMessageBuilder
{
    public static MimeMessage BuildMessage(List<MimeEntity> entities, Gardalor.Email.MailInfo mailInfo)
    {
        var mimeMessage = new MimeMessage();

        var multipart = new Multipart("mixed");

        var mailboxAddressFrom = mailInfo.GetMailboxAddressesFrom();
        mimeMessage.From.Add(mailboxAddressFrom);

        var addresses = mailInfo.GetMailboxAddressesTo();
        mimeMessage.To.AddRange(addresses);

        mimeMessage.Subject = mailInfo.Subject;

        foreach (var entity in entities)
        {
            multipart.Add(entity);
        }

        mimeMessage.Body = multipart;

        return mimeMessage;
    }
}
