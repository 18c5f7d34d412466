public interface IActivationControl
{
    void Activate();
    void Deactivate();
}
