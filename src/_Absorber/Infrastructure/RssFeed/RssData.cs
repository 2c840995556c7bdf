/*
 * Immutable value that carries one newly detected feed item to subscribers.
 */
namespace _Absorber.Infrastructure.RssFeed
{
    public readonly record struct RssData(string Name, string link, string Content, string Time, string Language);
}
