/*
 * A named publisher that ISubscriber of the same T is notified with.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces
{
    public interface IPublisher<T>
    {
        string Name { get; }
    }
}
