// Stand-in for the toolkit: the EoCPlugin namespace (script editor panels, level plugin, item and character templates).
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using EditorFramework.Selection;
using EditorFramework.Sidebar;
using EoCPluginCSharp;
using LSFrameworkPlugin;
using LSToolFramework;
using ScintillaNET;

namespace EoCPlugin
{
    public class ScintillaLexer
    {
        private readonly Scintilla m_Scintilla;

        public ScintillaLexer(Scintilla scintilla)
        {
            m_Scintilla = scintilla;
        }

        private void Restyle()
        {
            m_Scintilla.Colorize(0, m_Scintilla.Text.Length);
        }
    }

    public class ScriptIntelliSense
    {
        private ScintillaLexer m_Lexer;

        public ScriptIntelliSense(Scintilla scintilla)
        {
            m_Lexer = new ScintillaLexer(scintilla);
        }
    }

    public class ScriptPanel : UserControl
    {
        private Scintilla m_TextEditor;
        private PictureBox m_ImageBuildStatus;
        private Label m_LabelBuildStatus;
        private ScriptIntelliSense m_IntelliSense;

        public ScriptPanel()
        {
            InitializeComponent();
            // InitializeComponent has to run first, because the lexer takes m_TextEditor, which is
            // null until then.
            m_IntelliSense = new ScriptIntelliSense(m_TextEditor);
            VisibleChanged += (sender, e) => OnVisibleChanged(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComponent()
        {
            m_TextEditor = new Scintilla();
            m_ImageBuildStatus = new PictureBox();
            m_LabelBuildStatus = new Label();
            SuspendLayout();
            m_LabelBuildStatus.AutoSize = true;
            m_LabelBuildStatus.Location = new Point(3, 6);
            m_LabelBuildStatus.Name = "m_LabelBuildStatus";
            m_LabelBuildStatus.Text = "Build status:";
            m_ImageBuildStatus.Location = new Point(80, 3);
            m_ImageBuildStatus.Name = "m_ImageBuildStatus";
            m_ImageBuildStatus.Size = new Size(24, 24);
            m_TextEditor.Location = new Point(0, 30);
            m_TextEditor.Name = "m_TextEditor";
            m_TextEditor.Size = new Size(400, 300);
            Controls.Add(m_LabelBuildStatus);
            Controls.Add(m_ImageBuildStatus);
            Controls.Add(m_TextEditor);
            Name = "ScriptPanel";
            ResumeLayout(false);
            PerformLayout();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshInternal()
        {
            m_TextEditor.Refresh();
        }

        // The toolkit overrides Control.OnVisibleChanged (public in the toolkit's assembly as MoonGlasses sees it);
        // C# cannot widen an override, so the stand-in declares it public and calls it from VisibleChanged.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public new void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                RefreshInternal();
            }
        }
    }

    public class ScriptSolutionPanel : UserControl
    {
        private ImageList m_ScriptSolutionIconList;
        private TreeView m_ScriptSolutionTree;

        public ScriptSolutionPanel()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComponent()
        {
            m_ScriptSolutionIconList = new ImageList();
            m_ScriptSolutionTree = new TreeView();
            SuspendLayout();
            m_ScriptSolutionTree.Dock = DockStyle.Fill;
            m_ScriptSolutionTree.ImageList = m_ScriptSolutionIconList;
            m_ScriptSolutionTree.Name = "m_ScriptSolutionTree";
            Controls.Add(m_ScriptSolutionTree);
            Name = "ScriptSolutionPanel";
            ResumeLayout(false);
        }
    }

    public class ScriptErrorPanel : UserControl
    {
        private DataGridView m_DataErrors;

        public ScriptErrorPanel()
        {
            m_DataErrors = new DataGridView { Dock = DockStyle.Fill, Name = "m_DataErrors" };
            m_DataErrors.Columns.Add("Message", "Message");
            Controls.Add(m_DataErrors);
        }

        public List<string> Errors { get; } = new List<string>();

        // Green when the scripts have no error.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshRows()
        {
            m_DataErrors.Rows.Clear();
            foreach (var error in Errors)
            {
                m_DataErrors.Rows.Add(error);
            }
            m_DataErrors.BackgroundColor = Errors.Count == 0 ? Color.LightGreen : Color.White;
        }
    }

    public class MLevelManager
    {
        public string ActiveLevelName { get; private set; }

        public void LoadLevel(string levelName)
        {
            ActiveLevelName = levelName;
        }

        public void UnloadLevel()
        {
            ActiveLevelName = null;
        }
    }

    public class LevelPlugin : PluginBase
    {
        private SelectionManager m_SelectionManager = new SelectionManager();
        private MLevelManager m_LevelManager = new MLevelManager();

        public override bool Init() => true;

        public override bool Start() => true;

        public override bool Stop() => true;

        public string GetCurrentLevelName()
        {
            return m_LevelManager.ActiveLevelName;
        }

        /// <summary>
        /// sandboxMode is ignored here: loading only records the level name, which
        /// GetCurrentLevelName then returns.
        /// </summary>
        public void LoadLevel(string levelName, bool sandboxMode)
        {
            m_LevelManager.LoadLevel(levelName);
        }
    }

    // The asset browser lists the save games (.lsv) of a folder.
    public class BrowserPluginHelper
    {
        public List<string> SaveGames { get; } = new List<string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetupSaveGames(string saveGamesFolder)
        {
            // A missing folder leaves SaveGames as it is; repeated calls append, so the same save
            // can be listed twice.
            if (!System.IO.Directory.Exists(saveGamesFolder))
            {
                return;
            }
            SaveGames.AddRange(System.IO.Directory.EnumerateFiles(saveGamesFolder, "*.lsv", System.IO.SearchOption.AllDirectories));
        }
    }

    public class MActionData
    {
        public EActionType ActionType { get; set; }
    }

    public class MActionDataList : List<MActionData>
    {
    }

    public enum EBookType
    {
        Normal,
        Book,
        HandNote,
        Scroll
    }

    public enum EInventoryType
    {
        None,
        Key,
        Gold
    }

    public enum ETooltip
    {
    }

    public enum ECharacterState
    {
    }

    public enum ECinematicArenaFlags
    {
    }

    public enum EItemGravityType
    {
    }

    public enum EMLevelTemplateType
    {
    }

    public enum EObscuredState
    {
    }

    public enum ERotateMode
    {
    }

    public enum ETradableType
    {
    }

    public enum ETrajectoryType
    {
    }

    public enum EVelocityMode
    {
    }

    public enum EShootThroughType
    {
    }

    public class MItem : MGameObjectTemplate
    {
        public bool IsReady { get; set; }

        public bool StoryItem { get; set; }

        public bool IsDestroyed { get; set; }

        public bool CanBePickedUp { get; set; }

        public bool CanBeMoved { get; set; }

        public bool WalkOn { get; set; }

        public bool CanWalkThrough { get; set; }

        public bool IsLadder { get; set; }

        public bool IsKey { get; set; }

        public bool IsTrap { get; set; }

        public bool CanBeImprovisedWeapon { get; set; }

        public bool IsInteractionDisabled { get; set; }

        public string AnubisConfigName { get; set; } = string.Empty;

        public string ConstellationConfigName { get; set; } = string.Empty;

        public EInventoryType InventoryType { get; set; }

        public InheritableValue<MActionDataList> OnUseActions { get; } = new InheritableValue<MActionDataList>(new MActionDataList(), null);

        public InheritableValue<MActionDataList> OnDestroyActions { get; } = new InheritableValue<MActionDataList>(new MActionDataList(), null);

        public InheritableValue<EBookType> BookType { get; } = new InheritableValue<EBookType>(EBookType.Normal, null);

        public InheritableValue<ETooltip> TooltipType { get; } = new InheritableValue<ETooltip>(default, null);

        public InheritableValue<MTranslatedString> DisplayNameAlchemy { get; } = new InheritableValue<MTranslatedString>(new MTranslatedString(), null);

        public InheritableValue<MTranslatedString> Description { get; } = new InheritableValue<MTranslatedString>(new MTranslatedString(), null);

        public InheritableValue<List<string>> Items { get; } = new InheritableValue<List<string>>(new List<string>(), null);

        public InheritableValue<List<string>> Inventory { get; } = new InheritableValue<List<string>>(new List<string>(), null);
    }

    public class MCharacter : MGameObjectTemplate
    {
        public bool IsReady { get; set; }

        public bool IsBoss { get; set; }

        public bool CanBePickpocketed { get; set; }

        public bool IsLootable { get; set; }

        public bool CanConsumeItems { get; set; }

        public bool IsSimpleCharacter { get; set; }

        public bool CanFight { get; set; }

        public bool InfluenceTreasureLevel { get; set; }

        public string Equipment { get; set; } = string.Empty;

        public string AnubisConfigName { get; set; } = string.Empty;

        public InheritableValue<MTranslatedString> DisplayTitle { get; } = new InheritableValue<MTranslatedString>(new MTranslatedString(), null);

        public InheritableValue<MTranslatedString> DisplayNameString { get; } = new InheritableValue<MTranslatedString>(new MTranslatedString(), null);

        public InheritableValue<List<string>> Items { get; } = new InheritableValue<List<string>>(new List<string>(), null);

        public InheritableValue<List<string>> Treasure { get; } = new InheritableValue<List<string>>(new List<string>(), null);

        public InheritableValue<List<string>> TradeTreasure { get; } = new InheritableValue<List<string>>(new List<string>(), null);
    }

    public class MEoCTrigger : MTrigger
    {
        public int Floor { get; set; }

        public string BuildingUUID { get; set; } = string.Empty;
    }
}
