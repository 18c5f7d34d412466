using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Archiving;
using System.Runtime.Serialization;

using CommonTools;
using System;
using Gardalor.RealTimeFrameProviding;

#region EventDescriptionCompiler
/// <summary>
/// Компилятор описаний событий. Описание события по типу транслируется 
/// в формат, приемлемый для сохранения информации о событии в DB (ArchiveDbData).
/// </summary>
public class EventDbMapper
{
    /// <summary>
    /// Создание из события БД объектку
    /// </summary>
    /// <param name="ev"></param>
    /// <returns></returns>
    public static ArchiveDbData TryConvertToArchiveDbData(CoreEvent ev)
    {
        // The GUID of the raw event's runtime type is the key into the registered event
        // descriptions.
        var guid = ev.RawEvent.GetType().GUID;
        EventDescription eventDescription;
        if (ApplicationHost.Host.EventDescriptions.TryGetValue(guid, out eventDescription))
        {
            // A description with no database name cannot be stored, so the event is logged and
            // dropped with a null result.
            if (string.IsNullOrEmpty(eventDescription.DatabaseName))
            {
                LogHost.LogErrorMessage("Событие не имеет атрибута EventDatabaseName или атрибут не имеет содержимого.");
                return null;
            }
            // The CoreEvent's own channel, category and initiator are used as they are.
            return CompileFromEvent(eventDescription, ev);
        }
        else
        {
            LogHost.LogErrorMessage("Неизвестный тип " + guid + " события. Событие не зарегистрировано в системе.");
            return null;
        }
    }

    /// <summary>
    /// Формирует объект события с объектом по умолчанию.
    /// </summary>
    /// <param name="eventDescription">Описание класса</param>
    /// <returns></returns>
    public static ArchiveDbData CompileDefault(EventDescription eventDescription)
    {
        // GetUninitializedObject runs no constructor, so every event field holds its default value
        // (zero, null, default DateTime) in the resulting record.
        try
        {
            //Создаем объект по типу
            var obj = FormatterServices.GetUninitializedObject(eventDescription.EventType) as RawEvent;


            // A type that does not derive from RawEvent makes the cast yield null; the exception
            // thrown here is caught below and the method returns null.
            if (obj == null)
                throw new Exception("Can't convert to RawChannelEvent");

            //Так как объект инициализирован по умолчанию, то и канал устанавливаем в empty
            var coreEvent = CoreEvent.CreateSystemEvent(obj, SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), EventCategories._NULL);

            return CompileFromEvent(eventDescription, coreEvent);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, string.Empty);
        }
        return null;
    }

    /// <summary>
    /// Создает событие по объекту ArchiveDbData.
    /// </summary>
    /// <param name="eventDescription"></param>
    /// <param name="dbData"></param>
    /// <returns></returns>
    public static CoreEvent DecompileToEvent(EventDescription eventDescription, ArchiveDbData dbData)
    {
        try
        {
            //Создаем объект по типу
            var obj = FormatterServices.GetUninitializedObject(eventDescription.EventType) as RawEvent;

            if (obj == null)
                throw new Exception("Can't convert to RawChannelEvent");

            // The counter is the position of the next data item to read. The first four positions
            // are fixed as time, channel id, comment and category.
            int counter = 0;
            obj.EventTime = dbData.GetDateTime(counter++);
            var chanId = dbData.GetGuid(counter++);
            obj.Comment = dbData.GetString(counter++);
            var cat = (EventCategories)dbData.GetInt(counter++);

            //Парсим мдификации
            EventInitiator snd = null;
            // Only unified log events carry the initiator type, initiator id, packed parameters
            // and event type guid, in that order after the common four.
            UnifiedLogEvent ule = obj as UnifiedLogEvent;
            if (ule != null)
            {
                int initType = dbData.GetInt(counter++);
                Guid sndId = dbData.GetGuid(counter++);
                byte[] data = dbData.GetBytes(counter++);
                Guid iGuidType = dbData.GetGuid(counter++);

                ule.EventType = iGuidType;

                object[] obArr;
                object[] csArr;
                // The byte block holds the event's parameter values followed by the initiator's
                // field values.
                ReadParams(data, out obArr, out csArr);
                // The initiator is rebuilt from its stored type and id plus the field values
                // unpacked from the byte block.
                snd = EventInitiatorCompiler.Compile((EventInitiatorTypes)initType, sndId, csArr);
                ule.EventParams = obArr;
            }
            else
            {
                // Other events store no initiator, so an empty system initiator is used.
                snd = SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty);
            }

            // Descriptions are looked up by integer key from the current position onward. A field
            // consumes the next data item only when its save option includes UnifiedLog (for
            // unified log events) or EventTable (otherwise), so skipped fields do not advance the
            // counter.
            for (int i = counter; i < eventDescription.FieldsDescription.Count; i++)
            {
                var fd = eventDescription.FieldsDescription[i];
                if (fd.EventSaveOption.HasFlag(ule != null ? EventSaveOptions.UnifiedLog : EventSaveOptions.EventTable))
                    fd.FieldInfo.SetValue(obj, dbData.GetDataItem(counter++).Value);
            }
            // The event is rebuilt as a channel event on the stored channel id with the stored
            // category.
            return CoreEvent.CreateChannelEvent(chanId, obj, snd, cat);
        }
        catch (Exception ex)
        {
            // Any read or cast failure while rebuilding is logged and turns into a null result.
            LogHost.LogException(ex, "Реконструкция объекта события");
        }

        return null;
    }

    /// <summary>
    /// Формирует объект события по объекту события.
    /// </summary>
    /// <param name="eventDescription">Описание класса</param>
    /// <returns></returns>
    private static ArchiveDbData CompileFromEvent(EventDescription eventDescription, CoreEvent coreEvent)
    {
        return CompileFromFiledsDescription(eventDescription, coreEvent.RawEvent, coreEvent.ChannelId, coreEvent.EventCategory, coreEvent.EventInitiator);
    }

    /// <summary>
    /// /// Формирует объект события по списку полей.
    /// </summary>
    /// <param name="eventDescription"></param>
    /// <param name="eventObj"></param>
    /// <param name="channelId"></param>
    /// <param name="eventCategory"></param>
    /// <returns></returns>
    private static ArchiveDbData CompileFromFiledsDescription(EventDescription eventDescription, RawEvent eventObj,
        Guid channelId, EventCategories eventCategory, EventInitiator eventInitiator)
    {
        try
        {
            // The record is tagged with the description's GUID and database name and copies its
            // save mode.
            ArchiveDbData dbData = new ArchiveDbData(eventDescription.GUID, eventDescription.DatabaseName)
            { SaveMode = eventDescription.SaveMode };

            // A null initiator is replaced so the initiator fields and packed parameters always
            // have an object to read from.
            if (eventInitiator == null)
                eventInitiator = SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty);

            // The packed block is built once before the loop, even when no field uses it.
            var paramsBytes = EventAndInitiatorParamsToBytes(eventDescription, eventObj, eventInitiator);

            foreach (var fieldDescr in eventDescription.FieldsDescription)
            {
                object value;
                // Keys matching EventDbFields values take their value from the method arguments;
                // every other key is read by reflection from the raw event.
                switch (fieldDescr.Key)
                {
                    case (int)EventDbFields.Time:
                        value = eventObj.EventTime;
                        break;
                    case (int)EventDbFields.CameraId:
                        value = channelId;
                        break;
                    case (int)EventDbFields.Comment:
                        value = eventObj.Comment;
                        break;
                    case (int)EventDbFields.Category:
                        value = eventCategory;
                        break;
                    case (int)EventDbFields.InitiatorType:
                        value = eventInitiator.EventInitiatorType;
                        break;
                    case (int)EventDbFields.InitiatorId:
                        value = eventInitiator.EventInitiatorId;
                        break;
                    case (int)EventDbFields.Data:
                        value = paramsBytes;
                        break;
                    case (int)EventDbFields.EventType:
                        value = eventDescription.GUID;
                        break;
                    default:
                        value = fieldDescr.Value.FieldInfo.GetValue(eventObj);
                        break;
                }

                dbData.SetDataItem(fieldDescr.Key,
                    fieldDescr.Value.Type,
                    value,
                    fieldDescr.Value.IsIndexable,
                    fieldDescr.Value.Name,
                    fieldDescr.Value.EventSaveOption);
            }

            return dbData;

        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Извлечение полей объекта события");
        }

        return null;
    }

    /// <summary>
    /// Layout: an Int32 count of the fields marked SaveToUnifiedLog, then each value written by its
    /// declared type, then an Int32 count of initiator fields and their values. For example, two
    /// event fields and one initiator field give 2, v1, v2, 1, i1.
    /// </summary>
    private static byte[] EventAndInitiatorParamsToBytes(EventDescription eventDescription, RawEvent eventObj, EventInitiator eventInitiator)
    {
        //Пишем 
        byte[] data;
        using (var bw = new EventDataWriter())
        {
            List<EventFieldDescription> modUnit = eventDescription.FieldsDescription.Values.Where(description => description.SaveToUnifiedLog).ToList();
            bw.Write(ArchiveDbDataType.Int32, modUnit.Count);
            foreach (EventFieldDescription descr in modUnit)
                bw.Write(descr.Type, descr.FieldInfo.GetValue(eventObj));

            // The initiator's field list is chosen by the GUID of its runtime type. An exception
            // here is caught by the caller, which then returns null.
            var initFields = ApplicationHost.Host.EventInitiatorDescriptions[eventInitiator.GetType().GUID].FieldsDescription;
            bw.Write(ArchiveDbDataType.Int32, initFields.Count);
            foreach (var pair in initFields)
            {
                var initFieldDescr = pair.Value;
                bw.Write(initFieldDescr.Type, initFieldDescr.FieldInfo.GetValue(eventInitiator));
            }

            data = bw.ToArray();
        }
        return data;
    }

    /// <summary>
    /// Mirrors EventAndInitiatorParamsToBytes. Each count is read back as an object and cast to int
    /// before its values are read.
    /// </summary>
    private static void ReadParams(byte[] data, out object[] eventParams, out object[] initParams)
    {
        using (var br = new EventDataReader(data))
        {
            var len = (int)br.Read();
            eventParams = new object[len];
            for (int i = 0; i < eventParams.Length; i++)
                eventParams[i] = br.Read();

            len = (int)br.Read();
            initParams = new object[len];
            for (int i = 0; i < initParams.Length; i++)
                initParams[i] = br.Read();
        }
    }
}
#endregion
