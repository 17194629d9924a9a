// Stand-in for Telerik.XamarinForms.Primitives.RadPopup and PopupBase (Telerik UI for Xamarin, not served here):
// a popup attached to a view, sharing its BindingContext, open while IsOpen.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum PopupAnimationType
    {
        Zoom
    }

    public enum PlacementMode
    {
        Relative,
        Top
    }

    public abstract class PopupBase : Element
    {
        // TwoWay by default: a popup closed on the view goes back to the bound flag.
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(PopupBase), false, BindingMode.TwoWay);

        private View content;

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public View Content
        {
            get => content;
            set
            {
                if (content != null)
                    content.Parent = null;
                content = value;
                if (content != null)
                {
                    content.Parent = this;
                    SetInheritedBindingContext(content, BindingContext);
                }
            }
        }

        public bool IsModal { get; set; }

        public Color OutsideBackgroundColor { get; set; }

        public PopupAnimationType AnimationType { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (content != null)
                SetInheritedBindingContext(content, BindingContext);
        }
    }

    public class RadPopup : PopupBase
    {
        // Attached to the view the popup belongs to: the popup takes that view as its parent and
        // follows its BindingContext.
        public static readonly BindableProperty PopupProperty =
            BindableProperty.CreateAttached("Popup", typeof(RadPopup), typeof(RadPopup), null, propertyChanged: CambiarPopup);

        public PlacementMode Placement { get; set; }

        public View PlacementTarget { get; set; }

        public static RadPopup GetPopup(BindableObject vista)
        {
            return (RadPopup)vista.GetValue(PopupProperty);
        }

        public static void SetPopup(BindableObject vista, RadPopup popup)
        {
            vista.SetValue(PopupProperty, popup);
        }

        private static void CambiarPopup(BindableObject vista, object anterior, object nuevo)
        {
            vista.BindingContextChanged -= PasarContexto;
            if (anterior is RadPopup viejo)
                viejo.Parent = null;
            if (nuevo is RadPopup popup)
            {
                popup.Parent = vista as Element;
                vista.BindingContextChanged += PasarContexto;
                SetInheritedBindingContext(popup, vista.BindingContext);
            }
        }

        private static void PasarContexto(object sender, EventArgs e)
        {
            var vista = (BindableObject)sender;
            SetInheritedBindingContext(GetPopup(vista), vista.BindingContext);
        }
    }
}
