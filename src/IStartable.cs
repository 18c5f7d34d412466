public interface IStartable : Gardalor.IService {
    void Start();
}
