/// <summary>
/// Module contract with three calls: Construct receives an IServiceRegistry, Run receives an
/// IMessageWriter, and Release takes no arguments.
/// </summary>
public interface IApplicationModule
{
    void Construct( IServiceRegistry serviceLocator );
    void Run( IMessageWriter appTerminator );

    void Release();
}
