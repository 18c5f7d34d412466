/*
 * Reads and writes the per-event action lists of a SystemActionsSettings under one lock, matching
 * actions by the GUID of their runtime type. A missing event entry is treated as an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Action_;

namespace Gardalor.Config
{
    public class SystemActionsSettingsController
    {
        private readonly SystemActionsSettings _systemActionsSettings;
        private readonly object _syncObject = new object();

        public SystemActionsSettingsController(SystemActionsSettings systemActionsSettings)
        {
            this._systemActionsSettings = systemActionsSettings;
        }

        /// <summary>
        /// Returns ObjectCloner.DeepCopy of the event's list, or of a fresh empty list when the
        /// event has none.
        /// </summary>
        public List<SystemInternalAction> GetActionsCopy(Guid systemEventId)
        {
            lock (_syncObject)
            {
                List<SystemInternalAction> systemInternalActions = GetActionsInternal(systemEventId);
                return ObjectCloner.DeepCopy(systemInternalActions);
            }
        }

        /// <summary>
        /// Returns the stored action whose type GUID equals systemActionId, cast to
        /// TSystemActionType, or a new TSystemActionType when none matches. A stored match is the
        /// instance held in the map.
        /// </summary>
        public TSystemActionType GetOrCreateAction<TSystemActionType>(Guid systemEventId, Guid systemActionId)
            where TSystemActionType : SystemInternalAction, new()
        {
            lock (_syncObject)
            {
                List<SystemInternalAction> actions = GetActionsInternal(systemEventId);
                if (actions == null)
                {
                    return new TSystemActionType();
                }

                SystemInternalAction action = actions.FirstOrDefault(x => x.GetType().GUID == systemActionId);
                if (action == null)
                {
                    return new TSystemActionType();
                }

                return action as TSystemActionType;
            }
        }

        public void SaveAction(Guid systemEventId, SystemInternalAction actionToSave)
        {
            lock (_syncObject)
            {
                // Replaces by type: an action with the same type GUID is removed and the new one
                // appended, so it moves to the end.
                Guid systemActionId = actionToSave.GetType().GUID;
                List<SystemInternalAction> actions = GetActionsInternal(systemEventId);
                SystemInternalAction oldAction = actions.FirstOrDefault(x => x.GetType().GUID == systemActionId);
                if (oldAction != null)
                {
                    actions.Remove(oldAction);
                }

                actions.Add(actionToSave);
                // Needed when the event had no entry, since GetActionsInternal then returned a new
                // list not yet in the map.
                _systemActionsSettings.SystemEventToActionsMap[systemEventId] = actions;
            }
        }

        private List<SystemInternalAction> GetActionsInternal(Guid systemEventId)
        {
            List<SystemInternalAction> systemInternalActions;

            // The lock is re-entrant for the same thread, so nesting it inside the public methods
            // does not block.
            lock (_syncObject)
            {
                _systemActionsSettings.SystemEventToActionsMap.TryGetValue(
                    systemEventId,
                    out systemInternalActions);
            }
           
            return systemInternalActions ?? new List<SystemInternalAction>();
        }
    }
}
