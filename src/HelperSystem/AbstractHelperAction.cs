/*
 * Base for helper actions. Subclasses set _messageType and OnCompleteAction, implement Execute,
 * and read their message configuration from HelperController by that type. They call
 * RaiseOnCompleteAction to report completion with the type. A per-instance list remembers analytic
 * IDs that were already used.
 */
using System;
using System.Collections.Generic;
using HelperSystem.Data;
using HelperSystem.Utils;

namespace HelperSystem
{
    public abstract class AbstractHelperAction : IHelperUnit
    {
        /// <summary>
        /// Belongs to one action instance, so a new action object starts with no IDs recorded.
        /// </summary>
        private List<int> _showedEvents = new List<int>();

        protected Action<HelperMessageType> OnCompleteAction;
        protected HelperMessageType _messageType;

        public abstract void Execute();

        protected HelperMessageData GetData()
        {
            return HelperController.Instance.GetConfiguration(GetHelperMessageID());
        }

        public HelperMessageType GetHelperMessageID()
        {
            return _messageType;
        }

        protected void RaiseOnCompleteAction()
        {
            // Completion is reported only when a callback was set.
            if (OnCompleteAction != null)
                OnCompleteAction(GetHelperMessageID());
        }

        // Analytic
        protected void SendOneTimeAnalyticEvent(int internalID, string category, string action, string label)
        {
            if (!_showedEvents.Contains(internalID))
            {
                _showedEvents.Add(internalID);
            }
        }
    }
}
