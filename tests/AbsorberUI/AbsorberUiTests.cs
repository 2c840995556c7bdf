using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Components.Feedbacks.Label.TimeLabels;
using _Absorber.AppUI.Components.Property.UserPreference;
using _Absorber.AppUI.Utility.Element;
using Xunit;

namespace Tests.AbsorberUI
{
    // 018's user preferences (the values the desktop UI's menus remember for the session).
    [Collection(UiEngineCollection.Name)]
    public class AbsorberUiTests : UiEngineTest
    {
        [Fact]
        public void UserPreferencesKeepTheFirstDefaultForTheSession()
        {
            var ints = UserPreferenceInts.Instance;
            Assert.Same(ints, UserPreferenceInts.Instance);

            Assert.Equal(3, ints.GetPreference(UserPreferenceIntKey.AssetPalletIndex, 3));
            // The first default was stored: a later, different default does not replace it.
            Assert.Equal(3, ints.GetPreference(UserPreferenceIntKey.AssetPalletIndex, 7));

            ints.SetPreference(UserPreferenceIntKey.AssetPalletIndex, 5);
            Assert.Equal(5, ints.GetPreference(UserPreferenceIntKey.AssetPalletIndex, 7));
        }

        [Fact]
        public void AnElapsedTimeLabelWithItsDefaultFormatShowsZeroWithoutAStopwatch()
        {
            var label = new LocalizedLabel().WithManipulator(new DateTimeDeltaManipulator { Stopwatch = null });
            Assert.Equal("00:00:00", label.LocalizedText.Arguments[0]);
        }
    }
}
