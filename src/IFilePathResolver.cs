public interface IFilePathResolver : Gardalor.IService {
    System.String ResolveFilePath(System.String rootPath, System.String channelName, System.DateTime time, System.String extension);
}
