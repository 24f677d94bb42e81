/*
 * Base for helper conditions: subclasses set _messageType and answer IsAvailable.
 */
namespace HelperSystem
{
    public abstract class AbstractHelperCondition : IHelperUnit
    {
        protected HelperMessageType _messageType;
        public abstract bool IsAvailable();

        public HelperMessageType GetHelperMessageID()
        {
            return _messageType;
        }
    }
}
