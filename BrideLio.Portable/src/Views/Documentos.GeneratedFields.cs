/*
 * Wires up the Documentos page: it loads the page's XAML, keeps references to its named elements,
 * and builds the label views for the data grid's date cells and column headers.
 * __InitComponentRuntime must run before either template is used, because both bind font size (and
 * the cell its width) to DocumentosPage's BindingContext rather than to the row item.
 */
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataGrid;
using BrideLio.Portable.Modelo.Documentos;
using System.ComponentModel;
using Telerik.XamarinForms.DataGrid.Commands;
using Xamarin.CommunityToolkit.UI.Views;

namespace BrideLio.Portable.Views {
	[XamlFilePath("Views\\Documentos.xaml")]
	public partial class Documentos : ContentPage {
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		ContentPage DocumentosPage;

		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		public RadDataGrid grid;

		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		public PdfWebView PdfView;

		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		Editor Editor;

		private void __InitComponentRuntime() {
			// FindByName only finds elements that LoadFromXaml has created, so loading must come
			// first.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(Documentos));
			DocumentosPage = this.FindByName<ContentPage>("DocumentosPage");
			grid = this.FindByName<RadDataGrid>("grid");
			PdfView = this.FindByName<PdfWebView>("PdfView");
			Editor = this.FindByName<Editor>("Editor");
		}

		// Cell showing the document date.
		private View CreateFechaCellTemplate() {
			var label = new Label {
				Margin = new Thickness(5, 0, 0, 0),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				VerticalTextAlignment = TextAlignment.Center
			};
			// The source is DocumentosPage, so this path reads the page's BindingContext; the
			// other bindings resolve against the row item.
			label.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.Size11", source: DocumentosPage));
			// Shows day, abbreviated month, two-digit year and 24-hour time, formatted in the
			// current culture.
			label.SetBinding(Label.TextProperty, new Binding("Fecha", stringFormat: "{0:d-MMM-yy HH:mm}"));
			label.SetBinding(Label.TextColorProperty, new Binding("ColorTexto"));
			label.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.SizeFecha", source: DocumentosPage));
			return label;
		}

		// Column header text.
		private View CreateHeaderTemplate() {
			var label = new Label {
				Margin = new Thickness(5, 0, 5, 0),
				FontAttributes = FontAttributes.Bold,
				VerticalTextAlignment = TextAlignment.Center
			};
			label.SetBinding(Label.FontSizeProperty, new Binding("BindingContext.Size11", source: DocumentosPage));
			label.SetBinding(Label.TextProperty, new Binding("HeaderText"));
			object color;
			// The page's own resources take precedence; the application dictionary is the
			// fallback, and its indexer throws if the key is missing there too.
			if (!Resources.TryGetValue("ColorTema32", out color))
				color = Application.Current.Resources["ColorTema32"];
			label.TextColor = (Color)color;
			return label;
		}
	}
}
