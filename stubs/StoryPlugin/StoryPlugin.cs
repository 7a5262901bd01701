// Stand-in for the toolkit: the story (Osiris) editor's windows and build backend.
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ScintillaNET;
using WeifenLuo.WinFormsUI.Docking;

namespace StoryPlugin
{
    public enum EBuildType
    {
        BT_Build,
        BT_BuildAndReload,
        BT_DefinitionsOnly
    }

    public class StoryEditorBackend
    {
        public static StoryEditorBackend Instance { get; } = new StoryEditorBackend();

        // The builds asked for, in order (the stand-in compiles nothing).
        public List<(EBuildType BuildType, bool Automated)> Builds { get; } = new List<(EBuildType, bool)>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnBuild(EBuildType buildType, bool automated)
        {
            Builds.Add((buildType, automated));
        }
    }

    public class StoryEditorColorSettings
    {
        public bool DarkMode { [MethodImpl(MethodImplOptions.NoInlining)] get; set; }
    }

    public class StoryIntelliSense
    {
        private readonly Dictionary<int, Color> m_LexerColors = new Dictionary<int, Color>();
        private Scintilla m_Scintilla;

        public void InitScintilla(Scintilla scintilla)
        {
            m_Scintilla = scintilla;
            ApplyLexerColorList(scintilla);
        }

        public void BuildLexerColorList(bool darkMode)
        {
            m_LexerColors.Clear();
            m_LexerColors[0] = darkMode ? Color.Gainsboro : Color.Black;
        }

        public void ApplyLexerColorList()
        {
            if (m_Scintilla != null)
            {
                ApplyLexerColorList(m_Scintilla);
            }
        }

        public void ApplyLexerColorList(Scintilla scintilla)
        {
            foreach (var pair in m_LexerColors)
            {
                scintilla.Styles[pair.Key].ForeColor = pair.Value;
            }
        }
    }

    public class StoryEditor : Form
    {
        private DockPanel dpMain;

        public StoryEditor()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            dpMain = new DockPanel();
            SuspendLayout();
            dpMain.Dock = DockStyle.Fill;
            dpMain.Name = "dpMain";
            Controls.Add(dpMain);
            Text = "Story Editor";
            ResumeLayout(false);
        }
    }

    public class StoryErrorWindow : UserControl
    {
        private ListView lvErrorList;

        public StoryErrorWindow()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            lvErrorList = new ListView();
            SuspendLayout();
            lvErrorList.Columns.Add("Type");
            lvErrorList.Columns.Add("Line");
            lvErrorList.Columns.Add("Message");
            lvErrorList.Columns.Add("File");
            lvErrorList.Dock = DockStyle.Fill;
            lvErrorList.FullRowSelect = true;
            lvErrorList.Name = "lvErrorList";
            lvErrorList.View = View.Details;
            Controls.Add(lvErrorList);
            Name = "StoryErrorWindow";
            ResumeLayout(false);
        }
    }

    public class StoryPanel : UserControl
    {
        private static Color s_BgColor = Color.White;

        private Panel pnlTop;
        private Panel pnlButtonHolder;
        private Button btnBuild;
        private Scintilla sciEditor;

        public StoryPanel()
        {
            InitializeComponent();
            UpdateBgColorForScintilla(sciEditor, s_BgColor);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            pnlTop = new Panel();
            pnlButtonHolder = new Panel();
            btnBuild = new Button();
            sciEditor = new Scintilla();
            pnlTop.SuspendLayout();
            pnlButtonHolder.SuspendLayout();
            SuspendLayout();
            btnBuild.Name = "btnBuild";
            btnBuild.Text = "Build";
            btnBuild.Click += (sender, e) => StoryEditorBackend.Instance.OnBuild(EBuildType.BT_Build, false);
            pnlButtonHolder.Controls.Add(btnBuild);
            pnlButtonHolder.Dock = DockStyle.Left;
            pnlButtonHolder.Name = "pnlButtonHolder";
            pnlTop.Controls.Add(pnlButtonHolder);
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Name = "pnlTop";
            sciEditor.Dock = DockStyle.Fill;
            sciEditor.Name = "sciEditor";
            Controls.Add(sciEditor);
            Controls.Add(pnlTop);
            BackColor = s_BgColor;
            Name = "StoryPanel";
            pnlButtonHolder.ResumeLayout(false);
            pnlTop.ResumeLayout(false);
            ResumeLayout(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateBgColorForScintilla(Scintilla sci, Color bgColor)
        {
            for (int i = 0; i <= sci.Styles.Max.Index; i++)
            {
                sci.Styles[i].BackColor = bgColor;
            }
        }
    }

    public class StoryEditorFileExplorer : UserControl
    {
        private TabControl tcFiles;
        private TreeView tvScripts;

        public StoryEditorFileExplorer()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            tcFiles = new TabControl();
            tvScripts = new TreeView();
            var tpScripts = new TabPage("Scripts");
            SuspendLayout();
            tvScripts.Dock = DockStyle.Fill;
            tpScripts.Controls.Add(tvScripts);
            tcFiles.TabPages.Add(tpScripts);
            tcFiles.Dock = DockStyle.Fill;
            Controls.Add(tcFiles);
            ResumeLayout(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TreeNode CreateScriptNode(string name)
        {
            return new TreeNode(name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TreeNode CreateFilterNode(string name)
        {
            return new TreeNode(name);
        }

        // A script of another mod shows greyed out.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddScriptItem(string name, bool owned)
        {
            TreeNode node = CreateScriptNode(name);
            if (!owned)
            {
                node.BackColor = Color.LightGray;
            }
            tvScripts.Nodes.Add(node);
        }
    }

    public class StoryEditorTextEditor : UserControl
    {
        private TabControl tcEditors;

        public StoryEditorTextEditor()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            tcEditors = new TabControl();
            SuspendLayout();
            tcEditors.Dock = DockStyle.Fill;
            Controls.Add(tcEditors);
            ResumeLayout(false);
        }
    }

    public class BuildProgressDialog : Form
    {
        private Label lblProgressText;

        public BuildProgressDialog()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            lblProgressText = new Label();
            SuspendLayout();
            lblProgressText.Dock = DockStyle.Fill;
            lblProgressText.Name = "lblProgressText";
            Controls.Add(lblProgressText);
            Text = "Building story";
            ResumeLayout(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCompilationStatus(string text, bool succeeded)
        {
            lblProgressText.Text = text;
            lblProgressText.BackColor = succeeded ? Color.AliceBlue : Color.LightCoral;
        }
    }
}
