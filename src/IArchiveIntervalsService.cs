using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveIntervalsService : IService
{
    /* Возвращает архивные интервалы по переданному списку источников в период между переданными датами */
    Task<List<ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(List<Guid> sourceIds, DateTime fromTime, DateTime toTime);
}
