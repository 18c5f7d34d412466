using System;
using System.Collections.Generic;
using Gardalor;

public interface ISmtpServerSelector : Gardalor.IService
{
    IEmailSender ProvideMailSender(string email);
    Gardalor.Email.SmtpServer SelectSmtpServer(List<Gardalor.Email.SmtpServer> servers, int index);
}
