using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// Календарь событий.
    /// </summary>
    public partial class Calendario : ContentPage
    {
        private static DataTemplate CreateAppointmentTemplate()
        {
            // The factory runs once per appointment cell, so each cell gets its own border, layout
            // and labels; a shared instance could not sit in several cells.
            return new DataTemplate(() =>
            {
                var content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center
                };
                // Title goes first, so it sits above the detail in the cell.
                content.Children.Add(CreateAppointmentLabel("Title"));
                content.Children.Add(CreateAppointmentLabel("Detail"));

                return new RadBorder
                {
                    Content = content
                };
            });
        }

        private static Label CreateAppointmentLabel(string path)
        {
            var label = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Helvetica",
                FontSize = 11,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The path is resolved against the cell's binding context, the appointment; a missing
            // property leaves the label empty rather than throwing.
            label.SetBinding(Label.TextProperty, new Binding(path));
            return label;
        }

        /// <summary>
        /// Loaders of the day views' templates: ih and ij build a special slot (BreakSlot), ii and ik an appointment.
        /// </summary>
        private class ih
        {
            internal Calendario root;
            internal object[] parentValues;

            internal virtual object LoadDataTemplate()
            {
                var label = CreateAppointmentLabel("Title");
                label.SetBinding(VisualElement.BackgroundColorProperty, "Fondo");
                return new RadBorder { Content = label };
            }
        }

        private sealed class ij : ih
        {
        }

        private class ii : ih
        {
            internal override object LoadDataTemplate()
            {
                return CreateAppointmentTemplate().CreateContent();
            }
        }

        private sealed class ik : ii
        {
        }
    }
}
