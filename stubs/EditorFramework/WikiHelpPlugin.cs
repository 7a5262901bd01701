// Stand-in for the toolkit: the wiki help plugin's help info (its assembly holds the resources WikiHelpPlugin.Properties.Resources).
namespace WikiHelpPlugin
{
    public class WikiHelpInfo
    {
    }
}
