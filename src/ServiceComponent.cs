/*
 * IComponentListener implementation whose Construct, Run and Release bodies contain no statements.
 */
using Gardalor.ClientServer;

public class ServiceComponent
    : IComponentListener
{
    public void Construct(IServiceLocator clientServer)
    {
    }

    public void Run(IMessageSender server)
    {
    }

    public void Release()
    {
    }
}
