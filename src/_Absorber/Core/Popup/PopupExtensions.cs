/*
 * Sends popup open, close and close-all requests as signals on popup streams, each send wrapped in
 * AsyncUtils.RunOnMainThread, and converts PopupDuration values to seconds. Show and Close pass
 * the popup data itself as the signal payload, while CloseAllPopups sends none.
 */
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Utility.Extensions;
using Doozy.Runtime.Signals;

namespace _Absorber.Core.Popup {
    public static class PopupExtensions {
        private const float ShortDuration   = 1f;
        private const float RegularDuration = 3f;
        private const float LongDuration    = 5f;
        // Forever: about 32 years, longer than any session, yet finite for the timers that take it (TimeSpan, milliseconds as long).
        private const float ForeverDuration = 1_000_000_000f;

        public static void Show(this IPopupData data) {
            AsyncUtils.RunOnMainThread(() => Signal.Send(StreamId.Popup.Open, data));
        }

        public static void Close(this IPopupData data) {
            AsyncUtils.RunOnMainThread(() => Signal.Send(StreamId.Popup.Close, data));
        }
        
        public static void CloseAllPopups() {
            AsyncUtils.RunOnMainThread(() => Signal.Send(StreamId.Popup.CloseAll));
        }

        public static float GetDuration(this PopupDuration duration) {
            // Short, Regular, Long and Forever map to 1, 3, 5 and 1e9 seconds, and any other enum
            // value falls back to Regular's 3.
            return duration switch {
                PopupDuration.Short   => ShortDuration,
                PopupDuration.Regular => RegularDuration,
                PopupDuration.Long    => LongDuration,
                PopupDuration.Forever => ForeverDuration,
                _                     => RegularDuration
            };
        }
    }
}
