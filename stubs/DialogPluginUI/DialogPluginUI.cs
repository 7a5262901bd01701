// Stand-in for the toolkit: the DialogPluginUI namespace (the dialog plugin's interface to the dialog editor).
namespace DialogPluginUI
{
    public interface IDialogPluginInterface
    {
        LSDialogPlugin.MDialog CreateDialogInstanceFrom(string path, bool asReadonly);
    }
}
