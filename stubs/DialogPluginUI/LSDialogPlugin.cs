// Stand-in for the toolkit: the LSDialogPlugin namespace of DialogPluginUI (the dialog model, the dialog editor's forms and lines, the localization interface).
using System.Runtime.CompilerServices;

namespace LSDialogPlugin
{
    public class MDialog
    {
        private readonly List<MDialogNode> m_Nodes = new List<MDialogNode>();

        public MDialog(string filePath, bool readOnly)
        {
            FilePath = filePath;
            ReadOnly = readOnly;
        }

        public string FilePath { get; }

        public bool ReadOnly { get; }

        public List<MDialogNode> Nodes => m_Nodes;

        public void GetNodes(List<MDialogNode> nodes)
        {
            nodes.AddRange(m_Nodes);
        }
    }

    public class MDialogNodeProperties
    {
    }

    public class MDialogNode
    {
        public MDialogNodeProperties Properties { get; set; }
    }

    public class MBaseTaggedNode : MDialogNode
    {
    }

    public class MBaseTaggedNodeProperties : MDialogNodeProperties
    {
        private List<MTaggedText> m_TaggedTexts = new List<MTaggedText>();

        public IList<MTaggedText> TaggedTexts => m_TaggedTexts;

        public void SetTaggedTextsNoNotify(List<MTaggedText> taggedTexts)
        {
            m_TaggedTexts = taggedTexts;
        }
    }

    public class MActiveRollNodeProperties : MDialogNodeProperties
    {
        public LSFrameworkPlugin.MTranslatedString AdvantageReason { get; } = new LSFrameworkPlugin.MTranslatedString();
    }

    public class MTaggedText
    {
        public List<MTaggedTextLine> TextLines { get; set; } = new List<MTaggedTextLine>();
    }

    public class MTaggedTextLine
    {
        private readonly LSFrameworkPlugin.MTranslatedString m_TranslatedString = new LSFrameworkPlugin.MTranslatedString();

        public LSFrameworkPlugin.MTranslatedString TranslatedString => m_TranslatedString;

        public bool IsSmallChange { get; set; }

        public string Text
        {
            get => m_TranslatedString.Content;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => m_TranslatedString.Content = value;
        }
    }

    public class MSpeaker
    {
        public string m_ID;

        public string DisplayName { get; set; }
    }

    public interface IDialogLocalizationService
    {
        System.Threading.Tasks.Task LocalizeDialogAsync(MDialog dialog);
    }

    public class MTextLine : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.RichTextBox m_RichTextBox;
        private System.Windows.Forms.FlowLayoutPanel m_BottomPanel;

        public MTextLine()
        {
            InitializeComponent();
        }

        public event EventHandler TextUpdated;

        public System.Windows.Forms.RichTextBox RichTextBox => m_RichTextBox;

        public string StringHandle { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHTMLText(string text)
        {
            m_RichTextBox.Text = text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRecordedSpeakers(ICollection<MSpeaker> recordedSpeakers, ICollection<MSpeaker> unrecordedSpeakers)
        {
        }

        protected void raise_TextUpdated(object sender, EventArgs e)
        {
            TextUpdated?.Invoke(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            m_RichTextBox = new System.Windows.Forms.RichTextBox();
            m_BottomPanel = new System.Windows.Forms.FlowLayoutPanel();
            SuspendLayout();
            m_RichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            m_BottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            m_BottomPanel.Height = 29;
            Controls.Add(m_RichTextBox);
            Controls.Add(m_BottomPanel);
            ResumeLayout(false);
        }
    }

    public class MTopDialogDockPanel : System.Windows.Forms.UserControl
    {
    }

    public class MMainDialogForm : System.Windows.Forms.Form
    {
        private MTopDialogDockPanel m_TopDialogDockPanel;
        private System.Windows.Forms.Panel m_TopDialogContent;
        private System.Windows.Forms.Label m_lblCinematicArtistTitle;
        private System.Windows.Forms.Label m_lblCinematicArtist;
        private System.Windows.Forms.Label m_lblScripterTitle;
        private System.Windows.Forms.Label m_lblScripter;
        private System.Windows.Forms.Label m_lblWriterTitle;
        private System.Windows.Forms.Label m_lblWriter;
        private System.Windows.Forms.Button m_PlayButton;
        private System.Windows.Forms.Label m_DialogCategoryLabel;
        private System.Windows.Forms.ComboBox m_DialogCategoryBox;
        private System.Windows.Forms.Label m_SpeakersLabel;
        private System.Windows.Forms.ComboBox m_SpeakerList;
        private System.Windows.Forms.Button m_EditSpeakers;
        private System.Windows.Forms.Label m_lblNbrNodesText;
        private System.Windows.Forms.Label m_lblNbrNodes;
        private System.Windows.Forms.Label m_lblSynopsis;
        private System.Windows.Forms.TextBox m_Synopsis;
        private System.Windows.Forms.Label m_lblHowToTrigger;
        private System.Windows.Forms.TextBox m_HowToTrigger;
        private System.Windows.Forms.CheckedListBox m_DialogProperties;
        private System.Windows.Forms.CheckedListBox m_DialogProperties2;
        private System.Windows.Forms.TabControl m_PropertyTabs;
        private VisualHint.SmartPropertyGrid.PropertyGrid m_NodeProperties;

        public MMainDialogForm()
        {
            InitializeComponent();
        }

        public MDialog ActiveDialog { get; private set; }

        public void OpenDialog(MDialog dialog)
        {
            ActiveDialog = dialog;
            Text = dialog.FilePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckDefaultValue(VisualHint.SmartPropertyGrid.PropertyEnumerator propEnum)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            m_TopDialogDockPanel = new MTopDialogDockPanel();
            m_TopDialogContent = new System.Windows.Forms.Panel();
            m_lblCinematicArtistTitle = new System.Windows.Forms.Label();
            m_lblCinematicArtist = new System.Windows.Forms.Label();
            m_lblScripterTitle = new System.Windows.Forms.Label();
            m_lblScripter = new System.Windows.Forms.Label();
            m_lblWriterTitle = new System.Windows.Forms.Label();
            m_lblWriter = new System.Windows.Forms.Label();
            m_PlayButton = new System.Windows.Forms.Button();
            m_DialogCategoryLabel = new System.Windows.Forms.Label();
            m_DialogCategoryBox = new System.Windows.Forms.ComboBox();
            m_SpeakersLabel = new System.Windows.Forms.Label();
            m_SpeakerList = new System.Windows.Forms.ComboBox();
            m_EditSpeakers = new System.Windows.Forms.Button();
            m_lblNbrNodesText = new System.Windows.Forms.Label();
            m_lblNbrNodes = new System.Windows.Forms.Label();
            m_lblSynopsis = new System.Windows.Forms.Label();
            m_Synopsis = new System.Windows.Forms.TextBox();
            m_lblHowToTrigger = new System.Windows.Forms.Label();
            m_HowToTrigger = new System.Windows.Forms.TextBox();
            m_DialogProperties = new System.Windows.Forms.CheckedListBox();
            m_DialogProperties2 = new System.Windows.Forms.CheckedListBox();
            m_PropertyTabs = new System.Windows.Forms.TabControl();
            m_NodeProperties = new VisualHint.SmartPropertyGrid.PropertyGrid();
            var nodePropertiesPage = new System.Windows.Forms.TabPage();
            m_TopDialogDockPanel.SuspendLayout();
            m_TopDialogContent.SuspendLayout();
            m_PropertyTabs.SuspendLayout();
            SuspendLayout();

            m_lblCinematicArtistTitle.Text = "Cinematic Artist:";
            m_lblScripterTitle.Text = "Scripter:";
            m_lblWriterTitle.Text = "Writer:";
            m_PlayButton.Text = "Play";
            m_DialogCategoryLabel.Text = "Category:";
            m_SpeakersLabel.Text = "Speakers:";
            m_EditSpeakers.Text = "Edit";
            m_lblNbrNodesText.Text = "Nodes:";
            m_lblNbrNodes.Text = "0";
            m_lblSynopsis.Text = "Synopsis:";
            m_Synopsis.Multiline = true;
            m_lblHowToTrigger.Text = "How to trigger:";
            m_HowToTrigger.Multiline = true;
            m_TopDialogContent.Dock = System.Windows.Forms.DockStyle.Fill;
            m_TopDialogContent.Controls.AddRange(new System.Windows.Forms.Control[]
            {
                m_lblCinematicArtistTitle, m_lblCinematicArtist, m_lblScripterTitle, m_lblScripter, m_lblWriterTitle, m_lblWriter,
                m_PlayButton, m_DialogCategoryLabel, m_DialogCategoryBox, m_SpeakersLabel, m_SpeakerList, m_EditSpeakers,
                m_lblNbrNodesText, m_lblNbrNodes, m_lblSynopsis, m_Synopsis, m_lblHowToTrigger, m_HowToTrigger,
                m_DialogProperties, m_DialogProperties2
            });
            m_TopDialogDockPanel.Dock = System.Windows.Forms.DockStyle.Top;
            m_TopDialogDockPanel.Height = 160;
            m_TopDialogDockPanel.Controls.Add(m_TopDialogContent);

            m_NodeProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            nodePropertiesPage.Text = "Node Properties";
            nodePropertiesPage.Controls.Add(m_NodeProperties);
            m_PropertyTabs.Dock = System.Windows.Forms.DockStyle.Fill;
            m_PropertyTabs.TabPages.Add(nodePropertiesPage);

            Controls.Add(m_PropertyTabs);
            Controls.Add(m_TopDialogDockPanel);
            m_TopDialogContent.ResumeLayout(false);
            m_TopDialogDockPanel.ResumeLayout(false);
            m_PropertyTabs.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
