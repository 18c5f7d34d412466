using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using System;
using System.Collections.Generic;

/// <summary>
/// Межкамерный поиск.
/// </summary>
public interface ICrossCameraSearch
{
    /// <summary>
    /// Запуск поиска.
    /// </summary>
    /// <param name="sessionId">Идентификатор сессии.</param>
    /// <param name="startTime">Время начала поиска.</param>
    /// <param name="direction">Направление поиска.</param>
    /// <param name="atSelectedTime">Поиск по времени выделенной метки, или по всем меткам.</param>
    /// <param name="callback">Обработчик завершения.</param>
    /// <returns>Успех или провал.</returns>
    bool StartSearch(Guid sessionId, DateTime startTime,
        CrossCameraTrackingStartSearchDirection direction, bool atSelectedTime,
        OperationCompletedHandler callback);

    /// <summary>
    /// Stops the search started by StartSearch.
    /// </summary>
    void StopSearch();

    /// <summary>
    /// Search that follows a frame-part link across cameras in the given topology.
    /// </summary>
    ITrackSearch CreateLinkSearch(FramePartLink link,
        IServerTopology topology, IArchiveReceiverFactory pointTransformer);

    /// <summary>
    /// Search that finds matches for an indexed pattern, starting from a frame.
    /// </summary>
    ITrackSearch CreatePatternSearch(IndexatorPattern pattern,
        IVideoFrame2 frame, IServerTopology topology);

    /// <summary>
    /// Returns repository items for the requested frame parts.
    /// </summary>
    List<RepositoryItem> GetRepositoryItems(List<FramePartWithReqId> frameParts);
}
