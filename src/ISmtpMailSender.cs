public interface ISmtpMailSender {
    /// <summary>
    /// The token can cancel the send part way, so a cancelled task does not show whether the server
    /// already accepted the message.
    /// </summary>
    System.Threading.Tasks.Task SendMailAsync(MimeKit.MimeMessage message, Gardalor.Email.SmtpServer server, System.Threading.CancellationToken cancellationToken);
}
