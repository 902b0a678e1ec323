/*
 * Class with no state or behaviour beyond a default constructor.
 */
namespace Zendeto.Metric {
    internal class EventContainer
    {
        public EventContainer()
        {
        }
    }
}
