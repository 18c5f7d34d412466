/// <summary>
/// Base for handlers driven through hooks that receive an EventContext. Initialize and Register
/// must be supplied, while VisitClose, Subscribe and Run do nothing by default. Logger is taken
/// from ErrorLogger once, in the constructor.
/// </summary>
public abstract class MessageHandlerBase
{
    private Gardalor.IMcLogger logger;

    public abstract void Initialize(IPluginRegistrar registrar, EventContext context);

    public abstract void Register(IServiceRegistry registry, EventContext context);

    protected Gardalor.IMcLogger Logger
    {
        get { return logger; }
        private set { logger = value; }
    }

    protected internal MessageHandlerBase()
    {
        Logger = ErrorLogger.Logger;
    }

    public virtual void VisitClose(IComponentRegistry registry, EventContext context)
    {
    }

    public virtual void Subscribe(IChangeSubscriptionHub hub, EventContext context)
    {
    }

    public virtual void Run(IRestResolverRegistry host, EventContext context)
    {
    }
}
