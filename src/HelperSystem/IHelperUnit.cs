// A helper condition, action or message, keyed by its message.
namespace HelperSystem
{
    public interface IHelperUnit
    {
        HelperMessageType GetHelperMessageID();
    }
}
