/*
 * Turns a string into a FormattedString whose http, https and ftp URLs become tappable, underlined
 * dark blue spans. ProcessString splits the text into plain and link sections, and CreateSpan
 * builds one span per section, giving links the shared navigationCommand. A tap asks Launcher
 * whether the URL can be opened before opening it. Each stage catches its own exceptions and
 * returns what it has built so far, so bad input gives a partial or empty label, not an error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public class HtmlLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fs = new FormattedString();
            try
            {
                // A non-string value fails the cast and a null value gives no sections; both
                // return an empty FormattedString.
                foreach (var section in ProcessString((string)value))
                    fs.Spans.Add(CreateSpan(section));

                return fs;
            }
            catch (Exception)
            {
                return fs;
            }
            
            
        }


        Span CreateSpan(StringSection section)
        {
            try
            {
                var span = new Span
                {
                    Text = section.Text
                };

                if (!string.IsNullOrEmpty(section.Link))
                {
                    span.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = navigationCommand,
                        CommandParameter = section.Link
                    });

                    span.TextColor = Color.DarkBlue;
                    span.TextDecorations = TextDecorations.Underline;
                }

                return span;
            }
            catch (Exception)
            {
                return new Span
                {
                    Text = section?.Text
                };
            }

            

        }

        private readonly ICommand navigationCommand =
                new Command<string>(async (string url) =>
                {
                    try
                    {
                        // A malformed URL throws in the Uri constructor and is caught, so the tap
                        // does nothing.
                        if (await Launcher.CanOpenAsync(new Uri(url)))
                            await Launcher.OpenAsync(new Uri(url));
                    }
                    catch (Exception)
                    {


                    }
                });


        public IList<StringSection> ProcessString(string rawText)
        {
            var sections = new List<StringSection>();

            try
            {

                rawText = rawText??"";

                // The host needs at least one dot, so a bare name such as localhost is not
                // matched; the path cannot end in '.' or ',', so a period ending a sentence stays
                // plain text.
                var links = Regex.Matches(
                                        rawText,
                                        @"(http|ftp|https)://([\w_-]+(?:(?:\.[\w_-]+)+))([\w.,@?^=%&:/~+#-]*[\w@?^=%&/~+#-])?",
                                         RegexOptions.IgnoreCase
                                   );

                var currentPossition = 0;
                foreach (Match link in links)
                {
                    var url = link.Value;
                    // Text before each link becomes its own section, an empty string when the text
                    // starts with a link or two links touch. E.g. "ver " plus a 13-character link
                    // plus " ya": the match is at index 4, giving "ver ", then the link, then "
                    // ya" from the tail below.
                    sections.Add(new StringSection { Text = rawText.Substring(currentPossition, link.Index - currentPossition) });
                    currentPossition = link.Index + link.Length;

                    sections.Add(new StringSection { Link = url, Text = link.Value });

                }

                if (rawText.Length > currentPossition)
                {
                    sections.Add(new StringSection { Text = rawText.Substring(currentPossition) });
                }

                return sections;
            }
            catch (Exception)
            {
                return sections;
            }
            
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
