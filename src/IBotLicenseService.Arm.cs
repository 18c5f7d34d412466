using BotResult = BotResponseBase;

public interface IBotLicenseService : Gardalor.IService
{
    System.Threading.Tasks.Task<BotResult>
     RegisterBotServiceLicenseAsync(Gardalor.MessengerBotIntegrationDTO.AccountCredential p0, string p1, Gardalor.MessengerBotIntegration.DataTransferObject.BotServiceLicenceParameters p2);
    
}
