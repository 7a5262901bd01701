// Stand-in for the toolkit: the publishing terms view model (WPF in the toolkit, a plain class here).
namespace EoCUI.ProjectSettings.ViewModels.AuthenticationVariants
{
    public class TermsAndConditionsLarianViewModel
    {
        public string TermsAndConditionsUrl { get; set; }
    }
}
