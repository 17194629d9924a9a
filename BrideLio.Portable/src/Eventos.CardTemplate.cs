/*
 * Builds one event card in code: a rounded frame wrapping a grid that stacks a fallback text
 * label, the photo and a gradient caption with title and date. Item fields bind to the card's own
 * binding context, while the tap command and font sizes bind to the page's BindingContext through
 * source: this. Theme colours come from dynamic resources, so they follow changes to the resource
 * dictionary.
 */
using Xamarin.Forms;

namespace BrideLio.Portable
{
	public partial class Eventos : ContentPage
	{
		/// <summary>
		/// Each call creates a fresh, unshared set of views and returns the root frame, so it can
		/// act as a factory producing one card per item.
		/// </summary>
		internal object LoadDataTemplate()
		{
			var cardFrame = new Frame();
			cardFrame.SetValue(View.MarginProperty, new Thickness(0));
			cardFrame.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));
			cardFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorTema19");
			cardFrame.SetValue(Frame.CornerRadiusProperty, 10f);
			cardFrame.SetValue(Frame.HasShadowProperty, true);

			var cardGrid = new Grid();

			var tapGesture = new TapGestureRecognizer();
			// The command is looked up on the page's view model rather than on the item, because
			// the binding source is the page itself.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TapCommand", source: this));
			// The "." path passes the whole bound item to the command, so the handler knows which
			// card was tapped.
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			tapGesture.SetValue(TapGestureRecognizer.NumberOfTapsRequiredProperty, 1);
			cardGrid.GestureRecognizers.Add(tapGesture);

			// Grid children added without rows or columns share the single cell, and later
			// children draw on top: this label sits behind the image, and the caption then covers
			// the bottom.
			var photoTextLabel = new Label();
			photoTextLabel.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
			photoTextLabel.SetValue(Label.FontFamilyProperty, "Helvetica");
			photoTextLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
			photoTextLabel.SetBinding(Label.TextProperty, new Binding("TextoFoto"));
			photoTextLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema");
			photoTextLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
			cardGrid.Children.Add(photoTextLabel);

			var photoImage = new Image();
			photoImage.SetValue(Image.AspectProperty, Aspect.AspectFit);
			photoImage.SetBinding(Image.SourceProperty, new Binding("Url"));
			cardGrid.Children.Add(photoImage);

			var captionFrame = new Frame();
			captionFrame.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));
			captionFrame.SetValue(VisualElement.OpacityProperty, 0.8);
			captionFrame.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);

			var captionBrush = new LinearGradientBrush();
			// The brush takes the binding context of the nearest ancestor Frame, so TColor and
			// TColor2 below resolve against the same item as the card's other bindings.
			captionBrush.SetBinding(BindableObject.BindingContextProperty,
				new Binding("BindingContext", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Frame))));
			captionBrush.SetValue(LinearGradientBrush.StartPointProperty, new Point(1, 1));
			captionBrush.SetValue(LinearGradientBrush.EndPointProperty, new Point(1, 1));

			var firstStop = new GradientStop();
			firstStop.SetValue(GradientStop.OffsetProperty, 0f);
			firstStop.SetBinding(GradientStop.ColorProperty, new Binding("TColor"));
			captionBrush.GradientStops.Add(firstStop);

			var secondStop = new GradientStop();
			secondStop.SetValue(GradientStop.OffsetProperty, 0f);
			secondStop.SetBinding(GradientStop.ColorProperty, new Binding("TColor2"));
			captionBrush.GradientStops.Add(secondStop);

			captionFrame.SetValue(VisualElement.BackgroundProperty, captionBrush);

			var captionStack = new StackLayout();
			captionStack.SetValue(StackLayout.SpacingProperty, 0d);
			captionStack.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);

			var titleLabel = new Label();
			titleLabel.SetValue(View.MarginProperty, new Thickness(5, 0, 0, 0));
			titleLabel.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
			titleLabel.SetValue(Label.FontFamilyProperty, "Helvetica");
			titleLabel.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeBody", source: this));
			titleLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
			titleLabel.SetBinding(Label.TextProperty, new Binding("Titulo"));
			titleLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema30");
			titleLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
			captionStack.Children.Add(titleLabel);

			var dateLabel = new Label();
			dateLabel.SetValue(View.MarginProperty, new Thickness(5, 0, 0, 5));
			dateLabel.SetValue(Label.FontFamilyProperty, "Helvetica");
			dateLabel.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.SizeSmall", source: this));
			// Backslashes keep "de" and "del" literal so their letters are not read as date
			// specifiers; the month name follows the current culture.
			dateLabel.SetBinding(Label.TextProperty, new Binding("FechaInicioPublicacion", stringFormat: "{0:dd \\de MMMM \\del yyyy}"));
			dateLabel.SetDynamicResource(Label.TextColorProperty, "ColorTema30");
			captionStack.Children.Add(dateLabel);

			captionFrame.SetValue(ContentView.ContentProperty, captionStack);
			cardGrid.Children.Add(captionFrame);
			cardFrame.SetValue(ContentView.ContentProperty, cardGrid);
			return cardFrame;
		}
	}
}
