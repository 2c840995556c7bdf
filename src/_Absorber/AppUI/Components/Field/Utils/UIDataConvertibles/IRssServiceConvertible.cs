using _Absorber.Infrastructure.Maps.Services;

namespace _Absorber.AppUI.Components.Field.Utils.UIDataConvertibles
{
    /// <summary>
    /// A UI value that is filled from, and written back to, an RSS feed service.
    /// </summary>
    public interface IRssServiceConvertible<TUIValue> : IDataConvertible<RssFeedService, TUIValue>
        where TUIValue : struct
    {
    }
}
