 
/*
 * Copies services held in static properties into an action's own properties, chosen by the
 * action's runtime type. The static properties are read at each InjectDependencies call, so any
 * still unset when an action is injected is handed on as null. Besides the copied services, three
 * of the four matched action types also get a new FrameRetrievalService built from
 * RtChannelsProvider and FrameDecodingService.
 */
using Gardalor; 
using Gardalor.Action_;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public static class ActionDependencyInjector
{
    public static IMobilePushService MobilePush { private get; set; }
    public static IFrameFactory FrameDecodingService { private get; set; }
    public static ICommonConfigReader CommonConfigReader { private get; set; }
    public static IArchiveEventsReader ArchiveEventsReader { private get; set; }
    /// <summary>
    /// Unlike the other properties, this one has a public getter, so other code can read the shared
    /// channel provider too.
    /// </summary>
    public static IRtChannelsProvider RtChannelsProvider { get; set; }
    public static Gardalor.IMessengerBotService BotService { private get; set; }
 
    public static void InjectDependencies(InternalAction action)
    {
        if (action == null)
        {
            return;
        }

        // These are separate ifs, not else-ifs, so an action that is several of these types at
        // once receives every matching set of services.
        if (action is MobilePushServiceAction mobilePushServiceAction)
        {
            mobilePushServiceAction.MobilePush = MobilePush;
            mobilePushServiceAction.CommonConfigReader = CommonConfigReader;
        }

        if (action is SaveFrameAction saveFrameAction)
        {
            saveFrameAction.FrameDecodingService = FrameDecodingService;
            saveFrameAction.ArchiveEventsReader = ArchiveEventsReader;
            // Each matching block builds its own FrameRetrievalService, so every injected action
            // gets a separate instance over the same two shared services.
            saveFrameAction.DecodingFrameProvider = new FrameRetrievalService(RtChannelsProvider, FrameDecodingService);
        }

        if (action is SendEmailAction sendEmailAction)
        {
            sendEmailAction.FrameDecodingService = FrameDecodingService;
            sendEmailAction.RtChannelsProvider = RtChannelsProvider;
            sendEmailAction.DecodingFrameProvider = new FrameRetrievalService(RtChannelsProvider, FrameDecodingService);
        }

        if (action is SendToMessengerAction sendToMessengerAction)
        {
            sendToMessengerAction.BotService = BotService;
            sendToMessengerAction.CommonConfigReader = CommonConfigReader;
            sendToMessengerAction.DecodingFrameProvider = new FrameRetrievalService(RtChannelsProvider, FrameDecodingService);
        }
    }
}
