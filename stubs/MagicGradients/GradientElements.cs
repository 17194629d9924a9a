// Stands in for MagicGradients GradientElements: the list of a gradient's parts.
using System.Collections.ObjectModel;

namespace MagicGradients
{
    public class GradientElements<T> : ObservableCollection<T>
    {
    }
}
