using Gardalor;
using Gardalor.Archiving;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using CommonTools;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

public class EventArchiveConverter
{
    /// <summary>
    /// Looks up the description by the runtime type GUID of the wrapped raw event. Returns null
    /// after logging when the type is unregistered or has no database name, otherwise whatever
    /// CompileFromEvent returns, which is itself null on failure.
    /// </summary>
    public static EventRecord TryConvertToArchiveDbData(CoreEvent ev)
    {
        Guid eventGuid = ev.RawEvent.GetType().GUID;

        EventDescription eventDescription = null;

        if (ApplicationHost.PluginHost.EventDescriptions
            .TryGetValue(eventGuid, out eventDescription))
        {
            if (string.IsNullOrEmpty(eventDescription.DatabaseName))
            {
                LogHost.LogMessage("The event has no EventDatabaseName attribute or the attribute does not have content.");

                return null;
            }

            return CompileFromEvent(eventDescription, ev);
        }
        else
        {
            LogHost.LogMessage("Unknown type " + eventGuid.ToString() + " events." +
                "Event is not registered in the system.");
        }

        return null;
    }

    /// <summary>
    /// Builds a record for an event type without a live instance. It creates the raw event with no
    /// constructor run, so every field holds its default, wraps it as a system event with the empty
    /// initiator and default category, and compiles it. Failures are logged and give null.
    /// </summary>
    public static EventRecord CompileDefault(EventDescription eventDescription)
    {
        try
        {
            RawEvent eventObj;

            // GetUninitializedObject skips constructors; the as-cast is null when the described
            // type is not a RawEvent, which is turned into an exception and caught below.
            eventObj = FormatterServices.GetUninitializedObject(eventDescription.EventType) as RawEvent;

            if (eventObj == null)
            {
                throw new Exception("Can't convert to RawChannelEvent");
            }

            var coreEvent = CoreEvent.CreateSystemEvent(eventObj, SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), default(EventCategories));

            return CompileFromEvent(eventDescription, coreEvent);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, string.Empty);
        }

        return null;
    }

    /// <summary>
    /// Rebuilds an event by reading items in the order CompileFromFiledsDescription writes them:
    /// keys 0 to 7, then the other described fields. When needOptionalFields is false, fields
    /// marked optional for reading are not assigned. Errors are logged and give null.
    /// </summary>
    public static CoreEvent DecompileToEvent(EventDescription eventDescription, EventRecord dbData,
        bool needOptionalFields = true)
    {
        try
        {
            EventInitiator eventInitiator;

            var eventObj = FormatterServices.GetUninitializedObject(eventDescription.EventType) as RawEvent;

            if (eventObj == null)
            {
                throw new Exception("Can't convert to RawChannelEvent");
            }

            // iItem is the read cursor into dbData and advances once per item consumed, so every
            // read must match the stored position exactly.
            int iItem = 0;

            eventObj.EventTime = dbData.GetDateTime(iItem++);

            Guid eviceId = dbData.GetGuid(iItem++);
            eventObj.Comment = dbData.GetString(iItem++);
            EventCategories eventCategory = (EventCategories)dbData.GetInt(iItem++);

            var unifiedEvent = eventObj as UnifiedLogEvent;

            // Only unified-log events carry items 4 to 7 (initiator type, initiator id, params
            // blob, item-type GUID, which becomes EventType). Other events get the empty system
            // initiator, and their own fields start at item 4.
            if (unifiedEvent != null)
            {
                int iniinitiatorType = dbData.GetInt(iItem++);
                Guid iniinitiatorId = dbData.GetGuid(iItem++);
                byte[] paramsBytes = dbData.GetBytes(iItem++);
                Guid actionDescriptionId = dbData.GetGuid(iItem++);

                unifiedEvent.EventType = actionDescriptionId;

                object[] eventOptionalParam, initiatorOptionalParams;
                BytesToEventAndInitiatorParams(paramsBytes, out eventOptionalParam,
                        out initiatorOptionalParams);

                eventInitiator = EventInitiatorCompiler.Compile((EventInitiatorTypes)iniinitiatorType, iniinitiatorId, initiatorOptionalParams);

                unifiedEvent.EventParams = eventOptionalParam;
            }
            else
            {
                eventInitiator = SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty);
            }

            // Field index i starts where the fixed items ended (4 or 8). iItem moves only when a
            // value is assigned, so a skipped field consumes no record item.
            for (int i = iItem; i < eventDescription.FieldsDescription.Count; i++)
            {
                var fieldDescription = eventDescription.FieldsDescription[i];

                // A field is read only when its save option names the table this event kind uses:
                // the unified-log table for UnifiedLogEvent, the special table otherwise.
                bool thisEventHasParam = fieldDescription.EventSaveOption
                    .HasFlag(unifiedEvent != null ? EventSaveOptions.SaveToUnifiedLogTable : EventSaveOptions.SaveToSpecialTable);

                bool ignore = !needOptionalFields && fieldDescription.IsOptionalForReading;

                if (thisEventHasParam && !ignore)
                {
                    fieldDescription.FieldInfo.SetValue(eventObj, dbData.GetDataItem(iItem++).Data);
                }
            }

            return CoreEvent.CreateChannelEvent(eviceId, eventObj, eventInitiator, eventCategory);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Reconstruction of the Event Object");
        }

        return null;
    }

    #region Methods

    private static EventRecord CompileFromEvent(EventDescription eventDescription, CoreEvent coreEvent)
    {
        return CompileFromFiledsDescription(eventDescription, coreEvent.RawEvent,
            coreEvent.ChannelId, coreEvent.EventCategory, coreEvent.EventInitiator);
    }

    /// <summary>
    /// Creates a record tagged with the description's GUID, database name and save mode, then emits
    /// one data item per field description. Keys 0 to 7 are fixed columns filled from the event,
    /// channel, category, initiator and packed blob; any other key reads the matching raw event
    /// field by reflection. Exceptions are logged and give null.
    /// </summary>
    private static EventRecord CompileFromFiledsDescription(EventDescription eventDescription,
        RawEvent eventObj, Guid channelId, EventCategories eventCategory, EventInitiator eventInitiator)
    {
        try
        {
            var dataToSave = new EventRecord(eventDescription.GUID, eventDescription.DatabaseName);
            dataToSave.SaveMode = eventDescription.SaveMode;


            // A null initiator becomes the empty system initiator, so keys 4 and 5 and the blob
            // packing always have an object to read.
            if (eventInitiator == null)
            {
                eventInitiator = SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty);
            }

            byte[] data = EventAndInitiatorParamsToBytes(eventDescription, eventObj, eventInitiator);

            foreach (var fieldDesc in eventDescription.FieldsDescription)
            {
                object val;

                switch (fieldDesc.Key)
                {
                    case 0:          // DateTime
                        val = eventObj.EventTime;
                        break;

                    case 1:          // ChannelId
                        val = channelId;
                        break;

                    case 2:          // Comment
                        val = eventObj.Comment;
                        break;

                    case 3:          // EventCategory
                        val = eventCategory;
                        break;

                    case 4:          // Initiator type

                        val = eventInitiator.EventInitiatorType;
                        break;

                    case 5:          // Initiator id
                        val = eventInitiator.EventInitiatorId;
                        break;

                    case 6:          // Event & initiator params
                        val = data;
                        break;

                    case 7:          // Item type
                        val = eventDescription.GUID;
                        break;

                    default:
                        val = fieldDesc.Value.FieldInfo.GetValue(eventObj);
                        break;
                }
                dataToSave.SetDataItem(fieldDesc.Key, fieldDesc.Value.Type, val, fieldDesc.Value.IsIndexable,
                            fieldDesc.Value.Name, fieldDesc.Value.EventSaveOption, fieldDesc.Value.IsOptionalForReading);
            }

            return dataToSave;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Extraction of the Event Object Fields");
        }

        return null;
    }

    /// <summary>
    /// Packs an Int32 count of the event fields flagged SaveToUnifiedLog and their values, then an
    /// Int32 count of the initiator's described fields and their values. For example, two flagged
    /// fields and one initiator field give 2, value, value, 1, value. The initiator description is
    /// found by the initiator's runtime type GUID.
    /// </summary>
    private static byte[] EventAndInitiatorParamsToBytes(EventDescription eventDescription, RawEvent eventObj,
        EventInitiator eventInitiator)
    {
        using (var cf = new ArchiveDbWriter())
        {
            var eventFields = eventDescription.FieldsDescription.Values
                .Where(description => description.SaveToUnifiedLog).ToList();

            cf.WriteValue(ArchiveDbDataType.Int32, eventFields.Count);

            foreach (var field in eventFields)
            {
                cf.WriteValue(field.Type,
                    field.FieldInfo.GetValue(eventObj));
            }

            var initiatorDesc = ApplicationHost.PluginHost.EventInitiatorDescriptions[eventInitiator.GetType().GUID];

            var iniatiatorFields = initiatorDesc.FieldsDescription;

            cf.WriteValue(ArchiveDbDataType.Int32, iniatiatorFields.Count);

            foreach (var field in iniatiatorFields)
            {
                var desc = field.Value;
                cf.WriteValue(desc.Type, desc.FieldInfo.GetValue(eventInitiator));
            }

            return cf.ToByteArray2();
        }
    }

    /// <summary>
    /// Reverses EventAndInitiatorParamsToBytes: reads a count and that many event values, then a
    /// second count and that many initiator values. Each count is unboxed with an int cast, so it
    /// must have been written as Int32.
    /// </summary>
    private static void BytesToEventAndInitiatorParams(byte[] bytes, out object[] eventParams, out object[] initiatorParams)
    {
        using (var cf = new ArchiveDbReader(bytes))
        {
            int eventItemsCount = (int)cf.ReadValue();

            eventParams = new object[eventItemsCount];

            for (int i = 0; i < eventParams.Length; i++)
            {
                eventParams[i] = cf.ReadValue();
            }

            int initiatorItemsCount = (int)cf.ReadValue();

            initiatorParams = new object[initiatorItemsCount];

            for (int i = 0; i < initiatorParams.Length; i++)
            {
                initiatorParams[i] = cf.ReadValue();
            }
        }
    }

    #endregion Methods
}
