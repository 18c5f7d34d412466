using Gardalor;
using Gardalor.Archiving;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

        public interface IArchiveIntervalQuery : IService {

            Task<List<ArchiveDateTimeInterval>> GetArchiveIntervalsAsync(List<Guid> channelIds, DateTime fromTime, DateTime toTime);
        }
