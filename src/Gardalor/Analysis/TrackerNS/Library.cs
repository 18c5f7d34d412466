/*
 * Shared tracker constants and index helpers, plus TrackBuilder, which keeps one OneTrackBuilder
 * per group id in a Hashtable. Library clamps coordinates into 0..65000. It also converts channel
 * indices between an internal numbering shifted by pyrEdgeFirst and a visible numbering, with
 * index 0 fixed in both. TrackBuilder.Add creates or updates the builder for an incoming
 * GroupDescriptionEx, and Delete removes it and hands it back.
 */
using System.Collections;
using System.Collections.Generic;
using CommonTools;
using CommonTools.CS2CppWrapper.Scenarios.LineCounting;
using CommonTools.CS2CppWrapper.Scenarios.Tracker;
using log4net;

namespace Gardalor.Analysis.TrackerNS
{
	public class Library
	{
	    public const int DEBUG_PAINT_NEED = 1;
	    public const int DEBUG_PAINT_NOT_NEED = 2;

	    public const int SCALE_MAX_VALUE = 65000;
	    public const long TICKS_PER_SEC = 10000000; // 1 ticks = 100 ns			
	    // = 1 * 10^-7 s


		#region param constants
		public const int AllPyrIndex = -1;
		/// <summary>
		/// Single-bit values, so they can be combined with bitwise OR into one flags argument.
		/// </summary>
		public const int FlagClearBack = 0x01;
		public const int FlagGlobalParams = 0x02;
        public const int FlagPyrParams  = 0x04;
        public const int FlagNeedSolveParams = 0x08;
		#endregion

        /// <summary>
        /// Clamps to the range 0..SCALE_MAX_VALUE, which fits a ushort. For example, 70000 gives
        /// 65000, -5 gives 0 and 1200 stays 1200.
        /// </summary>
        public static ushort Truncate(int crd)
        {
            if (crd > SCALE_MAX_VALUE)
                return SCALE_MAX_VALUE;
            else if (crd < 0)
                return 0;
            return (ushort)crd;
        }

		/// <summary>
		/// Inverse of VisibleChannelIndexToInternalIndex. With pyrEdgeFirst = 3, internal index 5
		/// gives visible index 5 - 3 + 1 = 3, and 0 always stays 0.
		/// </summary>
		public static int InternalChannelIndexToVisibleIndex(int index, ref ChannelBackParams recogParams)
		{
			if (index == 0)
				return index;
			return index - recogParams.pyrEdgeFirst + 1;
		}

		public static int VisibleChannelIndexToInternalIndex(int index, ref ChannelBackParams recogParams)
		{
			if (index == 0)
				return index;
			return index + recogParams.pyrEdgeFirst - 1;
		}
	}

    public class TrackBuilder
    {
        private readonly Hashtable _table = new Hashtable();

        public Hashtable Table
        {
            get
            {
                return _table;
            }
        }

        
        public OneTrackBuilder Add(GroupDescriptionEx gd)
        {
            OneTrackBuilder builder;
            if (_table.ContainsKey(gd.Group.id))
            {
                builder = (OneTrackBuilder)_table[gd.Group.id];
                builder.Update(gd);
            }
            else
            {
                builder = new OneTrackBuilder();
                builder.Update(gd);
                // Update has just set builder.Id from gd.Group.id, so the new entry uses the same
                // key that later lookups test.
                _table.Add(builder.Id, builder);
            }

            return builder;
        }

        /// <summary>
        /// Returns the removed builder, or null when no track with this group id is held.
        /// </summary>
        public OneTrackBuilder Delete(GroupDescriptionEx gd)
        {
            if (_table.ContainsKey(gd.Group.id))
            {
                var res = (OneTrackBuilder)_table[gd.Group.id];
                _table.Remove(gd.Group.id);
                return res;
            }
            else
            {
                return null;
            }
        } 
    }



}
