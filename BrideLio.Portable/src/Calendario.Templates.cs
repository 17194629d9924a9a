/*
 * Builds the appointment calendar's cells in code. A shared label factory binds each label's text
 * to a property path. The appointment template stacks a Title label over a Detail label inside a
 * RadBorder. The loaders return either a single Title label whose background binds to Fondo, or a
 * fresh instance of the appointment template, and the day loaders inherit their base's output
 * unchanged.
 */
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// The appointments (Citas) calendar page.
    /// </summary>
    public partial class Calendario : ContentPage
    {
        private static DataTemplate CreateAppointmentTemplate()
        {
            // The factory runs on every CreateContent call, so each cell gets its own layout and
            // labels.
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
            // The binding names no source, so it resolves against whatever BindingContext the cell
            // receives.
            label.SetBinding(Label.TextProperty, new Binding(path));
            return label;
        }

        /// <summary>
        /// Loaders of the day views' templates: SpecialSlotLoader and DaySpecialSlotLoader build a special slot
        /// (BreakSlot), AppointmentLoader and DayAppointmentLoader an appointment.
        /// </summary>
        private class SpecialSlotLoader
        {
            internal Calendario root;
            internal object[] parentValues;

            internal virtual object LoadDataTemplate()
            {
                var label = CreateAppointmentLabel("Title");
                // The slot's background comes from the bound item's Fondo property, while its text
                // comes from Title.
                label.SetBinding(VisualElement.BackgroundColorProperty, "Fondo");
                return new RadBorder { Content = label };
            }
        }

        /// <summary>
        /// Adds nothing, so day-view special slots are built exactly like the base ones.
        /// </summary>
        private sealed class DaySpecialSlotLoader : SpecialSlotLoader
        {
        }

        private class AppointmentLoader : SpecialSlotLoader
        {
            internal override object LoadDataTemplate()
            {
                // Creates and instantiates a new template, so loaded appointments look the same as
                // template cells.
                return CreateAppointmentTemplate().CreateContent();
            }
        }

        /// <summary>
        /// Adds nothing, so day-view appointments reuse the appointment template unchanged.
        /// </summary>
        private sealed class DayAppointmentLoader : AppointmentLoader
        {
        }
    }
}
