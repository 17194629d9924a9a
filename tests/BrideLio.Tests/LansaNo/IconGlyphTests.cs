/*
 * Checks that AWIconSource.Glyph and AWIcon.Text return the IconFont value for the chosen
 * IconKind, and that AWIcon.Glyph finds a glyph for every kind except none.
 */
using System;
using System.Linq;
using LansaNo.Xamarin.Essentials.Controls;
using Xunit;

namespace BrideLio.Tests.LansaNo
{
    // AWIcon and AWIconSource pick the IconFont field named like their IconKind.
    public class IconGlyphTests
    {
        [Fact]
        public void EveryIconKindFindsItsGlyph()
        {
            var font = new IconFont();
            Assert.Equal(font.Mail, new AWIconSource { Icon = IconKind.Mail }.Glyph);
            Assert.Equal(font.i500px, new AWIconSource { Icon = IconKind.i500px }.Glyph);
            Assert.Equal(font.Calendar, new AWIcon { Icon = IconKind.Calendar }.Text);
            // Pins one glyph to its exact character, not only to the matching IconFont value.
            Assert.Equal("\uF26E", new AWIcon { Icon = IconKind.i500px }.Text);

            // Goes through every IconKind value, so a newly added kind with no glyph fails here.
            var missing = Enum.GetValues(typeof(IconKind)).Cast<IconKind>().Where(k => k != IconKind.none && AWIcon.Glyph(k) == null);
            Assert.Empty(missing);
        }
    }
}
