using System;
using System.Collections.Generic;

        public interface IChannelGroupMap {
            string Title { get; }

            /// <summary>
            /// Keyed by group Guid, with a list of member Guids as each value. The setter is
            /// absent, but the returned dictionary itself is mutable.
            /// </summary>
            Dictionary<Guid, List<Guid>> ChannelGroups { get; }
        }
