public interface IAliasProvider : Gardalor.IService {
    System.String DisplayName { get; set; }
    System.String Description { get; }
    void Refresh();
}
