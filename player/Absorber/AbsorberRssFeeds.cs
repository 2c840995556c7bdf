using _Absorber.App.RssFeed;

namespace Absorber.Player
{
    /// <summary>AbsorberMain's RSS feed manager (006): each new item of the served feeds is shown as a notification.</summary>
    internal static class AbsorberRssFeeds
    {
        public static void AddToMain() => AbsorberScenes.SceneObject("RssFeedManager", typeof(RssFeedManager));
    }
}
