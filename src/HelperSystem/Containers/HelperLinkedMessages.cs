/*
 * Holds a fixed table that maps a parent message to follow-up messages.
 * HelperController.CheckLinkedMessages uses it so that showing a workbench-placed message also
 * marks the matching inventory-tab message as shown. Update then skips that tab message.
 */
using System.Collections.Generic;

namespace HelperSystem.Containers
{
    public static class HelperLinkedMessages
    {
        internal class LinkedMessage 
        {
            public HelperMessageType MessageType;   //parent
            public List<HelperMessageType> LinkedMessages;
        }

        /// <summary>
        /// Find returns the first entry for a parent, so a second entry for the same parent would
        /// be ignored. For example, WorkbenchEatPlaced yields the list [InventoryOpenEat].
        /// </summary>
        static List<LinkedMessage> _messages = new List<LinkedMessage>()
        {
            new LinkedMessage()
            {
                MessageType = HelperMessageType.WorkbenchEatPlaced,
                LinkedMessages = new List<HelperMessageType>()                
                {
                    HelperMessageType.InventoryOpenEat,
                }
            },
            new LinkedMessage()
            {
                MessageType = HelperMessageType.WorkbenchSmithyPlaced,
                LinkedMessages = new List<HelperMessageType>()                
                {
                    HelperMessageType.InventoryOpenWeapons,
                }
            },
            new LinkedMessage()
            {
                MessageType = HelperMessageType.WorkbenchWoodPlaced,
                LinkedMessages = new List<HelperMessageType>()                
                {
                    HelperMessageType.InventoryOpenConstructions,
                }
            }
        };

        /// <summary>
        /// Returns the table's own list instance, or null for a parent with no entry, such as
        /// WorkbenchStonePlaced. Callers check for null before iterating.
        /// </summary>
        public static List<HelperMessageType> GetLinkedMessages(HelperMessageType message)
        {
            LinkedMessage lm = _messages.Find(msg => msg.MessageType == message);
            if (lm != null)
                return lm.LinkedMessages;
            return null;
        }
    }
}
