/*
 * The callback a subscriber implements; Notified receives the publisher of the same T.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces
{
    public interface ISubscriber<T>
    {
        void Notified(IPublisher<T> publisher);
    }
}
