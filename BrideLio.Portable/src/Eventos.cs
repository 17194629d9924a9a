/*
 * Builds in code the content for a list of events: a two-row grid whose lower row holds a
 * two-column vertical CollectionView. The CollectionView takes its items from "Datos" and its
 * single selection from "Seleccion" on the inherited binding context, with each card built by
 * LoadDataTemplate.
 */
using System;


using BrideLio.Portable;

using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BrideLio.Portable
{
    public partial class Eventos : ContentPage
    {
        private object LoadEventosTemplate()
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };
            // The first row gets 0.03 star against the second's default 1 star, so it takes about
            // 3% of the height as a top gap.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.03, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition());

            var eventosList = new CollectionView
            {
                Margin = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.Transparent,
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
                SelectionMode = SelectionMode.Single
            };
            Grid.SetRow(eventosList, 1);
            // These bindings give only a path, so they resolve against whatever BindingContext the
            // grid inherits.
            eventosList.SetBinding(ItemsView.ItemsSourceProperty, "Datos");
            eventosList.SetBinding(SelectableItemsView.SelectedItemProperty, "Seleccion");
            eventosList.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                HorizontalItemSpacing = 10,
                SnapPointsAlignment = SnapPointsAlignment.Center,
                Span = 2,
                VerticalItemSpacing = 10
            };
            // Each card is built by LoadDataTemplate.
            eventosList.ItemTemplate = new DataTemplate(LoadDataTemplate);

            grid.Children.Add(eventosList);
            // The object return type matches the Func<object> that a DataTemplate constructor
            // accepts.
            return grid;
        }
    }
}
