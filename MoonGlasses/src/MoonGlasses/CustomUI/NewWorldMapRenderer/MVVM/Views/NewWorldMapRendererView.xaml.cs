using System.Windows.Controls;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer.MVVM.Views;

/// <summary>
/// Interaction logic for NewWorldMapRendererView.xaml
/// </summary>
public partial class NewWorldMapRendererView : UserControl
{
    public NewWorldMapRendererView()
    {
        // Loads the XAML markup; named elements stay null until this runs.
        InitializeComponent();
    }
}
