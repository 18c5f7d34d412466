public interface IPeerToPeerService : Gardalor.IService
{
    System.Threading.Tasks.Task UpdatePeerToPeerSettingsAsync(Gardalor.Config.CommonConfig config);
    System.Threading.Tasks.Task RestartPeerToPeerAsync();
    
}
