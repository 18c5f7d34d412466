/*
 * Keeps the link manager subscribed to every enabled channel. The constructor validates its
 * inputs, requires an existing channel configuration, subscribes to server config changes and
 * links all enabled channel ids. Each change unlinks every id linked last time, then links the
 * current enabled set again. _currentIds is the only record of what is linked. Dispose drops the
 * event subscription and unlinks those ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gardalor.Config;
using Gardalor.Util;
using Gardalor.Video.StatisticCollection;
using Gardalor.Video;

/// <summary>
/// Данные текущей видеотрансляции
/// </summary>
internal abstract class RealTimeCameraChannelBinder : IssueReporterBase
{
    protected readonly ILinkManager cameraListener;
    protected readonly IChannelsConfigReader ChannelsConfigReader;
    private readonly ICommonConfigReader _commonConfigReader;
    /// <summary>
    /// One Guid per instance, used for both Link and Unlink, so each binder's links stay separate
    /// from other subscribers.
    /// </summary>
    private readonly Guid _subscriberName = Guid.NewGuid();
    private List<Guid> _currentIds = new List<Guid>();
    
    /// <summary>
    /// Провайдер слушателя видеоканалов
    /// </summary>
    /// <param name="realTimeCameraChannelListener">Слушатель видеоканалов</param>
    /// <param name="channelsConfigReader">Провайдер конфигурации видеоканалов</param>
    /// <param name="commonConfigReader">Провайдер общей конфигурации</param>
    protected RealTimeCameraChannelBinder(IChannelsConfigReader channelsConfigReader, ICommonConfigReader commonConfigReader, ILinkManager realTimeCameraChannelListener)
    {
        if (channelsConfigReader == null)
            throw new ArgumentNullException(nameof(channelsConfigReader));
        if (commonConfigReader == null)
            throw new ArgumentNullException(nameof(commonConfigReader));
        if (realTimeCameraChannelListener == null)
            throw new ArgumentNullException(nameof(realTimeCameraChannelListener));
        // Throws before any field is set or any event is subscribed.
        if(!channelsConfigReader.ConfigExists)
            throw new InvalidOperationException($"{nameof(channelsConfigReader)} нет конфигурации");

        cameraListener = realTimeCameraChannelListener;
        ChannelsConfigReader = channelsConfigReader;
        _commonConfigReader = commonConfigReader;
        // Subscribed before the first UpdateTracking, so a change raised afterwards triggers a
        // relink.
        _commonConfigReader.ConfigOnServerChanged += CommonConfigReaderOnConfigOnServerChanged;

        UpdateTracking();
    }

    public override void Dispose()
    {
        _commonConfigReader.ConfigOnServerChanged -= CommonConfigReaderOnConfigOnServerChanged;
        // Unlinks exactly the channels recorded in _currentIds by the last update.
        UnSubscribeIds();
    }

    private void CommonConfigReaderOnConfigOnServerChanged()
    {
        UpdateTracking();
    }

    private void UpdateTracking()
    {
        // Relinking is all or nothing: with old ids {A, B} and new {B, C}, the code unlinks A and
        // B and then links B and C, so B is briefly unlinked.
        UnSubscribeIds();

        // Получаем список конфигураций видеоканалов
        var channelConfigurations = ChannelsConfigReader.GetAllConfigs()
            .Where(ch => !ch.ChDef.IsDisabled).ToList();
        var channelConfigurationsIds = channelConfigurations.Select(ch => ch.ChDef.Id).ToList();
        foreach (var chId in channelConfigurationsIds)
        {
            cameraListener.Link(_subscriberName, chId);
        }
        _currentIds = channelConfigurationsIds;
    }

    /// <summary>
    /// Отмена текущего слежения за каналами
    /// </summary>
    private void UnSubscribeIds()
    {
        foreach (var chConfig in _currentIds)
        {
            cameraListener.Unlink(_subscriberName, chConfig);
        }
        // Clearing stops a second call, such as Dispose right after an update, from unlinking the
        // same ids twice.
        _currentIds.Clear();
    }
}
