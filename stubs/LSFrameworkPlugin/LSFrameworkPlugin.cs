// Stand-in for the toolkit: the LSFrameworkPlugin namespace (translated strings, flags, the .lsf visitor, the framework plugin, mods,
// resources and packages, triggers, render frames, and the content browser and animation panels).
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using EditorFramework.Sidebar;
using LSCSharpCore;
using LSToolFramework;
using UiLibrary.WinForms.Synchronization.Controls;

namespace LSFrameworkPlugin
{
    public class MTranslatedStringHandle
    {
        public MTranslatedStringHandle(string handle, int version)
        {
            Handle = handle;
            Version = version;
        }

        public string Handle { get; }

        public int Version { get; }
    }

    public class MTranslatedString
    {
        private MTranslatedStringHandle m_Handle;
        private string m_Content = string.Empty;

        public MTranslatedStringHandle Handle
        {
            get => m_Handle;
            set
            {
                m_Handle = value;
                IsDirty = false;
            }
        }

        public string Content
        {
            get => m_Content;
            set
            {
                IsDirty |= value != m_Content;
                m_Content = value;
            }
        }

        // Set when the content changes, cleared when the string gets a handle for it.
        public bool IsDirty { get; private set; }
    }

    public class MFlagBase
    {
    }

    public class MTag : MFlagBase
    {
        public MTranslatedString DisplayNameString { get; } = new MTranslatedString();

        public MTranslatedString TooltipString { get; } = new MTranslatedString();
    }

    public interface IFrameworkLocalizationService
    {
        void OpenStringInBrowser(string stringhandle);

        void LocalizeFlagsSync(List<MFlagBase> flags);
    }

    // The mounted .pak files of the stand-in are the folders named "*.pak" in the game data folder
    // (FrameworkClass.Instance.GameDataPath); each holds its entries under their data-relative paths.
    public static class LSFileSystem
    {
        public static bool Exists(LSCSharpCore.Path path, bool includePackedFiles)
        {
            return LSCSharpCore.IO.File.Exists(path) || (includePackedFiles && DoesEntryExistInPackedFile(path));
        }

        public static bool DoesEntryExistInPackedFile(LSCSharpCore.Path path)
        {
            string dataPath = EditorFramework.FrameworkClass.Instance.GameDataPath;
            string entry = path.ToString();
            if (string.IsNullOrEmpty(dataPath) || string.IsNullOrEmpty(entry) || !System.IO.Directory.Exists(dataPath))
            {
                return false;
            }
            entry = entry.Replace('\\', '/');
            string root = System.IO.Path.GetFullPath(dataPath).Replace('\\', '/').TrimEnd('/') + "/";
            if (entry.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                entry = entry.Substring(root.Length);
            }
            else if (System.IO.Path.IsPathRooted(entry))
            {
                return false;
            }
            return System.IO.Directory.GetDirectories(dataPath, "*.pak")
                .Any(pak => System.IO.File.Exists(System.IO.Path.Combine(pak, entry)));
        }
    }

    public enum EIOType
    {
        Read,
        Write
    }

    // The toolkit's .lsf reader/writer; this stand-in keeps the same tree (regions, nodes, attributes) as a plain XML file:
    // <lsf><region id=".."><node id=".."><attribute id=".." type=".." value=".." /><node id="..">..</node></node></region></lsf>
    public class MLSFObjectVisitor : IDisposable
    {
        private System.Xml.Linq.XDocument m_Document = new System.Xml.Linq.XDocument(new System.Xml.Linq.XElement("lsf"));
        private readonly Stack<System.Xml.Linq.XElement> m_Elements = new Stack<System.Xml.Linq.XElement>();
        private readonly Dictionary<System.Xml.Linq.XElement, Dictionary<string, int>> m_EnteredChildren = new Dictionary<System.Xml.Linq.XElement, Dictionary<string, int>>();
        private EIOType m_IOType = EIOType.Read;
        private string m_FilePath;

        public bool IsReading => m_IOType == EIOType.Read;

        public void SetFilePath(string path)
        {
            m_FilePath = path;
        }

        public void SetIOType(EIOType ioType)
        {
            m_IOType = ioType;
        }

        public void Load(string path)
        {
            m_FilePath = path;
            m_Document = System.Xml.Linq.XDocument.Load(path);
            m_Elements.Clear();
            m_EnteredChildren.Clear();
        }

        public void Save(string path)
        {
            m_FilePath = path;
            m_Document.Save(path);
        }

        public bool EnterRegion(string name)
        {
            var root = m_Document.Root;
            var region = root.Elements("region").FirstOrDefault(e => (string)e.Attribute("id") == name);
            bool found = region != null;
            if (!found)
            {
                region = new System.Xml.Linq.XElement("region", new System.Xml.Linq.XAttribute("id", name));
                if (!IsReading)
                {
                    root.Add(region);
                }
            }
            m_Elements.Push(region);
            return found || !IsReading;
        }

        public void ExitRegion(string name)
        {
            ExitElement("region", name);
        }

        public bool EnterNode(string name, string key)
        {
            var parent = Current;
            System.Xml.Linq.XElement node;
            if (IsReading)
            {
                if (!m_EnteredChildren.TryGetValue(parent, out var entered))
                {
                    entered = new Dictionary<string, int>();
                    m_EnteredChildren[parent] = entered;
                }
                entered.TryGetValue(name, out var index);
                node = ChildNodes(parent, name).ElementAtOrDefault(index);
                if (node == null)
                {
                    // A missing node is entered empty, so its attributes read as their defaults.
                    m_Elements.Push(new System.Xml.Linq.XElement("node", new System.Xml.Linq.XAttribute("id", name)));
                    return false;
                }
                entered[name] = index + 1;
            }
            else
            {
                node = new System.Xml.Linq.XElement("node", new System.Xml.Linq.XAttribute("id", name));
                parent.Add(node);
            }
            m_Elements.Push(node);
            return true;
        }

        public void ExitNode(string name)
        {
            ExitElement("node", name);
        }

        public IDisposable EnterNodeDisposable(string name, string key)
        {
            EnterNode(name, key);
            return new NodeScope(this, name);
        }

        public bool VisitCount(string name, ref uint count)
        {
            int value = (int)count;
            bool result = VisitCount(name, ref value);
            count = (uint)value;
            return result;
        }

        public bool VisitCount(string name, ref int count)
        {
            if (IsReading)
            {
                count = ChildNodes(Current, name).Count();
            }
            return true;
        }

        public bool VisitFixedString(string name, ref string value, string defaultValue)
        {
            string text = value;
            bool found = VisitAttribute(name, "FixedString", ref text);
            value = found ? text : IsReading ? defaultValue : value;
            return found;
        }

        public bool Visit(string name, ref float value)
        {
            string text = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            bool found = VisitAttribute(name, "float", ref text);
            if (found && IsReading)
            {
                value = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            }
            return found;
        }

        public void Dispose()
        {
            m_Elements.Clear();
            m_EnteredChildren.Clear();
        }

        private System.Xml.Linq.XElement Current => m_Elements.Count > 0 ? m_Elements.Peek() : m_Document.Root;

        private static IEnumerable<System.Xml.Linq.XElement> ChildNodes(System.Xml.Linq.XElement parent, string name)
        {
            return parent.Elements("node").Where(e => (string)e.Attribute("id") == name);
        }

        private bool VisitAttribute(string name, string type, ref string value)
        {
            if (IsReading)
            {
                var attribute = Current.Elements("attribute").FirstOrDefault(e => (string)e.Attribute("id") == name);
                if (attribute == null)
                {
                    return false;
                }
                value = (string)attribute.Attribute("value");
                return true;
            }
            Current.Add(new System.Xml.Linq.XElement("attribute",
                new System.Xml.Linq.XAttribute("id", name),
                new System.Xml.Linq.XAttribute("type", type),
                new System.Xml.Linq.XAttribute("value", value ?? string.Empty)));
            return true;
        }

        private void ExitElement(string kind, string name)
        {
            var current = m_Elements.Count > 0 ? m_Elements.Peek() : null;
            if (current == null || current.Name != kind || (string)current.Attribute("id") != name)
            {
                throw new InvalidOperationException($"MLSFObjectVisitor: exiting {kind} '{name}' that is not the current one ({m_FilePath}).");
            }
            m_Elements.Pop();
        }

        private sealed class NodeScope : IDisposable
        {
            private readonly MLSFObjectVisitor m_Visitor;
            private readonly string m_Name;

            public NodeScope(MLSFObjectVisitor visitor, string name)
            {
                m_Visitor = visitor;
                m_Name = name;
            }

            public void Dispose()
            {
                m_Visitor.ExitNode(m_Name);
            }
        }
    }

    public class FrameworkPlugin : PluginBase
    {
        public static MModManager MModManager { get; } = new MModManager();

        public static MTemplateManager TemplateManager { get; } = new MTemplateManager();

        public SceneEventListener SceneEventListener { get; } = new SceneEventListener();

        public override bool Init() => true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Start() => true;

        public override bool Stop() => true;
    }

    public class MModManager
    {
        public MModule ActiveMod { get; set; }

        public string GetActiveModFolder() => ActiveMod?.Folder;
    }

    public class MModule : LSFrameworkPluginCSharp.FrameworkPlugin.IModule
    {
        public string Folder { get; set; }

        public string Path { get; set; }

        public string EditorPath { get; set; }

        public LSCSharpCore.Path DataPath { get; set; }

        public bool IsStandardModule { get; set; }

        public EditorFramework.Interfaces.IPathProvider PathProvider { get; set; }

        // The native ls::Module (none in the stand-in).
        public IntPtr GetModule() => IntPtr.Zero;
    }

    // Counts its saves (the stand-in writes no template file).
    public class MTemplateManager
    {
        public int SaveCount { get; private set; }

        public void Save()
        {
            SaveCount++;
        }
    }

    public class SceneEventListener
    {
        public void SetEnabled(bool enabled)
        {
        }
    }

    public class MResource
    {
        private string m_ModFolderName;

        public string Name { get; set; }

        public Guid GUID { get; set; }

        public string FileName { get; set; }

        public string PackageName { get; set; }

        public bool CompareResourceType(MResource other) => other != null && other.GetType() == GetType();

        private unsafe ls.Resource* m_Resource;

        // The native ls::Resource, made in the engine's (unmanaged) memory when first asked for.
        public unsafe ls.Resource* GetResource()
        {
            if (m_Resource == null)
            {
                m_Resource = (ls.Resource*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(ls.Resource));
                *m_Resource = default;
            }
            return m_Resource;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MoveToMod(MModule module)
        {
            FileName = LevelHelpers.ReplaceFolder(FileName, m_ModFolderName, module.Folder);
            m_ModFolderName = module.Folder;
            return true;
        }
    }

    public class ResourcePackage
    {
        private readonly List<MResource> m_Resources = new List<MResource>();
        private readonly string m_Path;

        public ResourcePackage(string path)
        {
            m_Path = path;
            Name = ResourceBank.GetPackageFullName(path);
        }

        public string Name { get; }

        public string GetPath() => m_Path;

        public IEnumerable<MResource> GetResources() => m_Resources;

        public void AddResource(MResource resource)
        {
            m_Resources.Add(resource);
        }

        public void RemoveResource(MResource resource)
        {
            m_Resources.Remove(resource);
        }

        public object FindEditableObject(Type type, Guid guid)
        {
            return m_Resources.FirstOrDefault(r => type.IsInstanceOfType(r) && r.GUID == guid);
        }

        public void AddToPackage(MResource resource)
        {
            resource.PackageName = Name;
            AddResource(resource);
        }
    }

    // A package's full name is its file's path without the extension.
    public class ResourceBank
    {
        private readonly List<ResourcePackage> m_Packages = new List<ResourcePackage>();

        public static string GetPackageFullName(string packagePath)
        {
            return System.IO.Path.ChangeExtension(packagePath, null).Replace('\\', '/');
        }

        public ResourcePackage GetPackage(string name)
        {
            return m_Packages.FirstOrDefault(p => p.Name == name);
        }

        public bool CreateSpoofablePackage(string parentFolder, string name, bool isStandardModule)
        {
            m_Packages.Add(new ResourcePackage(System.IO.Path.Combine(parentFolder, name + ".lsf")));
            return true;
        }
    }

    // Counts its saves (the stand-in writes no resource file).
    public class ResourceManager
    {
        public static ResourceManager Instance { get; } = new ResourceManager();

        public ResourceBank ResourceBank { get; } = new ResourceBank();

        public int SaveCount { get; private set; }

        public void Save()
        {
            SaveCount++;
        }
    }

    public static class LevelHelpers
    {
        // Replaces the path's first folder named oldFolder by newFolder.
        public static string ReplaceFolder(string path, string oldFolder, string newFolder)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(oldFolder))
            {
                return path;
            }
            return new System.Text.RegularExpressions.Regex(@"(?<=^|[\\/])" + System.Text.RegularExpressions.Regex.Escape(oldFolder) + @"(?=$|[\\/])")
                .Replace(path, newFolder.Replace("$", "$$"), 1);
        }
    }

    [Flags]
    public enum ETriggerType
    {
        TRIGGER_TELEPORT = 1,
        TRIGGER_TELEPORT_USER = 2,
        TRIGGER_MESSAGE = 4
    }

    public enum ETriggerPhysicsType
    {
        None,
        Sphere,
        Box,
        Polygon
    }

    public interface ITriggerPhysics
    {
        InheritableValue<ETriggerPhysicsType> PhysicsType { get; }

        Vector3 Position { get; }

        float Radius { get; }

        Vector3 Extents { get; }

        List<Vector2> Points { get; }

        float TriggerHeight { get; }
    }

    public class MTrigger
    {
        public Guid GUID { get; set; }

        public string Name { get; set; }

        public ETriggerType TriggerType { get; set; }
    }

    public static class EntityHelpers
    {
        // The level's triggers by GUID (the stand-in's store).
        public static Dictionary<Guid, MTrigger> Triggers { get; } = new Dictionary<Guid, MTrigger>();

        public static MTrigger GetTrigger(Guid guid) => Triggers.TryGetValue(guid, out var trigger) ? trigger : null;
    }

    public enum ESurfaceCategory
    {
    }

    public enum ESurfaceType
    {
    }

    public enum EFogVolumeLayer
    {
    }

    public enum EFogVolumeShape
    {
    }

    public enum ELightChannelFlags
    {
    }

    public enum ELightChannelValue
    {
    }

    public enum ELightDirectionAttenuationFunction
    {
    }

    public enum ELightProbeCaptureType
    {
    }

    public enum ELightProbeShape
    {
    }

    public enum ELightProbeType
    {
    }

    public enum ELightType
    {
    }

    public enum ERenderChannel
    {
    }

    public enum MMaterialType
    {
    }

    public struct MSoundObjectIndex
    {
    }

    public enum EViewMode
    {
        BaseColor,
        MapAO
    }

    public class MCamera
    {
        public Vector3 Position { get; set; }

        public Vector3 Target { get; set; }

        // The native rf::CameraController (none in the stand-in).
        public IntPtr GetCameraController() => IntPtr.Zero;
    }

    public unsafe class TimelinePreviewOffscreenFrame
    {
        public Size Size { get; set; }

        public MCamera ActiveCamera { get; } = new MCamera();

        // The native render view and scene (none in the stand-in).
        public ls.GameRenderView* GameRenderView => null;

        public ls.Scene* Scene { get; set; }

        public bool Enabled { get; set; }

        public int RenderFrameId { get; } = 1;

        public void ActivateCamera(Guid cameraId)
        {
        }
    }

    // A screenshot of a render frame into a file; the stand-in renders nothing and finishes at once.
    public class MScreenshot
    {
        private readonly Action<MScreenshot> m_OnFinished;

        public MScreenshot(LSCSharpCore.Path path, bool showWhenDone, Action<MScreenshot> onFinished)
        {
            m_OnFinished = onFinished;
        }

        public int RenderFrameId { get; set; }

        public uint ImageWidth { get; set; }

        public uint ImageHeight { get; set; }

        public void StartScreenshot()
        {
            m_OnFinished?.Invoke(this);
        }

        public void CancelScreenshot()
        {
        }
    }

    public class PreAndPostRenderPlugin : PluginBase
    {
        public override bool Init() => true;

        public override bool Start() => true;

        public override bool Stop() => true;

        public void OnPreRender()
        {
        }

        public void OnPostRender()
        {
        }
    }

    public class MThumbnailScreenshot
    {
    }

    public class ContentBrowser : UserControl
    {
        private ImageList ilTreeview;
        private TreeView tvPackages;

        public ContentBrowser()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComponent()
        {
            ilTreeview = new ImageList();
            tvPackages = new TreeView();
            SuspendLayout();
            tvPackages.Dock = DockStyle.Fill;
            tvPackages.ImageList = ilTreeview;
            tvPackages.Name = "tvPackages";
            Controls.Add(tvPackages);
            Name = "ContentBrowser";
            ResumeLayout(false);
        }
    }

    public class AnimationPropertyPanel : UserControl
    {
        public VisualHint.SmartPropertyGrid.PropertyGrid propertyGrid1;

        public AnimationPropertyPanel()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            propertyGrid1 = new VisualHint.SmartPropertyGrid.PropertyGrid();
            SuspendLayout();
            propertyGrid1.Dock = DockStyle.Fill;
            propertyGrid1.Name = "propertyGrid1";
            Controls.Add(propertyGrid1);
            Name = "AnimationPropertyPanel";
            ResumeLayout(false);
        }
    }

    public class AnimationPreviewToolPanel : UserControl
    {
        private SynchControl m_AnimationControl;

        public AnimationPreviewToolPanel()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            m_AnimationControl = new ScaleableAssetSynchControl();
            SuspendLayout();
            m_AnimationControl.Dock = DockStyle.Fill;
            m_AnimationControl.Name = "m_AnimationControl";
            Controls.Add(m_AnimationControl);
            Name = "AnimationPreviewToolPanel";
            ResumeLayout(false);
        }
    }

    // Draws the animation's text keys.
    public class AnimationPreviewTextkeyControl : Control
    {
        public List<string> TextKeys { get; } = new List<string>();

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Draw(Graphics graphics)
        {
            using (var brush = new SolidBrush(Color.Black))
            {
                float y = 0;
                foreach (var key in TextKeys)
                {
                    graphics.DrawString(key, Font, brush, 0, y);
                    y += Font.Height;
                }
            }
        }
    }

    public class AnimationsDialog : Form
    {
        public MenuItem m_AnimationPropertyPanelMenuItem;
        public MenuItem m_AnimationsListPanelMenuItem;
        public MenuItem m_AnimationPreviewToolPanelMenuItem;
        public MenuItem m_UseAnimFramesItem;
        public MenuItem m_SnapToAnimFramesItem;
        public MenuItem m_UndoMenuItem;
        public MenuItem m_RedoMenuItem;
        private AnimationPropertyPanel m_AnimationPropertyPanel;
        private ListBox m_AnimationsListPanel;
        private AnimationPreviewToolPanel m_AnimationPreviewToolPanel;

        public AnimationsDialog()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComponent()
        {
            m_AnimationPropertyPanelMenuItem = new MenuItem("Animation Properties", OnAnimationPropertyPanelMenuItemClick) { Checked = true };
            m_AnimationsListPanelMenuItem = new MenuItem("Animation List", OnAnimationsListPanelMenuItemClick) { Checked = true };
            m_AnimationPreviewToolPanelMenuItem = new MenuItem("Animation Preview Tool", OnAnimationPreviewToolPanelMenuItemClick) { Checked = true };
            m_UseAnimFramesItem = new MenuItem("Use Animation Frames", OnUseAnimFramesClick);
            m_SnapToAnimFramesItem = new MenuItem("Snap to Animation Frames", OnSnapToAnimFramesClick);
            m_UndoMenuItem = new MenuItem("Undo", OnUndoClick) { Enabled = false };
            m_RedoMenuItem = new MenuItem("Redo", OnRedoClick) { Enabled = false };
            m_AnimationPropertyPanel = new AnimationPropertyPanel();
            m_AnimationsListPanel = new ListBox();
            m_AnimationPreviewToolPanel = new AnimationPreviewToolPanel();
            SuspendLayout();
            m_AnimationPropertyPanel.Dock = DockStyle.Right;
            m_AnimationsListPanel.Dock = DockStyle.Left;
            m_AnimationPreviewToolPanel.Dock = DockStyle.Fill;
            Controls.Add(m_AnimationPreviewToolPanel);
            Controls.Add(m_AnimationsListPanel);
            Controls.Add(m_AnimationPropertyPanel);
            m_AnimationPropertyPanel.VisibleChanged += OnAnimationPropertyPanelVisibleChanged;
            m_AnimationsListPanel.VisibleChanged += OnAnimationsListPanelVisibleChanged;
            m_AnimationPreviewToolPanel.VisibleChanged += OnAnimationPreviewToolPanelVisibleChanged;
            Menu = new MainMenu(new[]
            {
                new MenuItem("View", new[] { m_AnimationPropertyPanelMenuItem, m_AnimationsListPanelMenuItem, m_AnimationPreviewToolPanelMenuItem }),
                new MenuItem("Options", new[] { m_UseAnimFramesItem, m_SnapToAnimFramesItem }),
                m_UndoMenuItem,
                m_RedoMenuItem
            });
            Text = "Animations";
            ResumeLayout(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnAnimationPropertyPanelMenuItemClick(object sender, EventArgs e)
        {
            m_AnimationPropertyPanel.Visible = !m_AnimationPropertyPanel.Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnAnimationsListPanelMenuItemClick(object sender, EventArgs e)
        {
            m_AnimationsListPanel.Visible = !m_AnimationsListPanel.Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnAnimationPreviewToolPanelMenuItemClick(object sender, EventArgs e)
        {
            m_AnimationPreviewToolPanel.Visible = !m_AnimationPreviewToolPanel.Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnAnimationPropertyPanelVisibleChanged(object sender, EventArgs e)
        {
            m_AnimationPropertyPanelMenuItem.Checked = m_AnimationPropertyPanel.Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnAnimationsListPanelVisibleChanged(object sender, EventArgs e)
        {
            m_AnimationsListPanelMenuItem.Checked = m_AnimationsListPanel.Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnAnimationPreviewToolPanelVisibleChanged(object sender, EventArgs e)
        {
            m_AnimationPreviewToolPanelMenuItem.Checked = m_AnimationPreviewToolPanel.Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnUseAnimFramesClick(object sender, EventArgs e)
        {
            m_UseAnimFramesItem.Checked = !m_UseAnimFramesItem.Checked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnSnapToAnimFramesClick(object sender, EventArgs e)
        {
            m_SnapToAnimFramesItem.Checked = !m_SnapToAnimFramesItem.Checked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnUndoClick(object sender, EventArgs e)
        {
            m_RedoMenuItem.Enabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnRedoClick(object sender, EventArgs e)
        {
            m_UndoMenuItem.Enabled = true;
        }

        // The animation document's modified status: a modified document has something to undo.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnModifiedStatus(object sender, EditorFramework.Documents.ModifiedStatusEventArgs e)
        {
            m_UndoMenuItem.Enabled = e.Modified;
            m_RedoMenuItem.Enabled = m_RedoMenuItem.Enabled && e.Modified;
        }
    }

    public class ImportResourceWizard : Form
    {
        private Label lblName;
        private TextBox tbName;
        private Label lblPackage;
        private ComboBox cbPackage;
        private VisualHint.SmartPropertyGrid.PropertyGrid pgOptions;

        public ImportResourceWizard()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComponent()
        {
            lblName = new Label();
            tbName = new TextBox();
            lblPackage = new Label();
            cbPackage = new ComboBox();
            pgOptions = new VisualHint.SmartPropertyGrid.PropertyGrid();
            SuspendLayout();
            lblName.Location = new Point(12, 12);
            lblName.Name = "lblName";
            lblName.Text = "Name:";
            tbName.Location = new Point(120, 12);
            tbName.Name = "tbName";
            lblPackage.Location = new Point(12, 40);
            lblPackage.Name = "lblPackage";
            lblPackage.Text = "Package:";
            cbPackage.Location = new Point(120, 40);
            cbPackage.Name = "cbPackage";
            pgOptions.Location = new Point(12, 70);
            pgOptions.Name = "pgOptions";
            pgOptions.Size = new Size(400, 300);
            Controls.Add(lblName);
            Controls.Add(tbName);
            Controls.Add(lblPackage);
            Controls.Add(cbPackage);
            Controls.Add(pgOptions);
            Text = "Import Resource";
            ResumeLayout(false);
        }

        // Marks the missing inputs in red.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ValidateInput()
        {
            bool nameValid = !string.IsNullOrWhiteSpace(tbName.Text);
            bool packageValid = cbPackage.SelectedItem != null;
            lblName.ForeColor = nameValid ? SystemColors.ControlText : Color.Red;
            lblPackage.ForeColor = packageValid ? SystemColors.ControlText : Color.Red;
            cbPackage.ForeColor = packageValid ? SystemColors.WindowText : Color.Red;
            return nameValid && packageValid;
        }
    }

    public class TranslatedStringKeyPanel : UserControl
    {
        private DataGridView dataGridView1;

        public TranslatedStringKeyPanel()
        {
            dataGridView1 = new DataGridView { Dock = DockStyle.Fill, Name = "dataGridView1" };
            Controls.Add(dataGridView1);
        }
    }

    public class WorldMapRendererPanel : UserControl
    {
        private List<string> m_HiddenObjects = new List<string>();
    }

    public class WorldMapRendererPlugin : PluginBase
    {
        private WorldMapRendererPanel m_WorldMapRendererPanel;

        public WorldMapRendererPlugin(FrameworkPlugin frameworkPlugin, WorldMapRendererPanel panel)
        {
            m_WorldMapRendererPanel = panel;
        }

        public override bool Init() => true;

        public override bool Start() => true;

        public override bool Stop() => true;

        public void OnWorldMapRenderBegin(bool hideObjects)
        {
        }

        public void OnWorldMapRenderEnd(bool showObjects)
        {
        }
    }

    public class MVirtualTextureResource : MResource
    {
        private readonly Dictionary<LSVirtualTextureBuilder.ELayer, MVirtualTextureLayer> m_Layers = new Dictionary<LSVirtualTextureBuilder.ELayer, MVirtualTextureLayer>();

        public LSVirtualTextureImport.Models.ITileSet TileSet { get; set; }

        public MVirtualTextureLayer this[LSVirtualTextureBuilder.ELayer layer]
        {
            get => m_Layers.TryGetValue(layer, out var value) ? value : new MVirtualTextureLayer();
            set => m_Layers[layer] = value;
        }

        // Rebuilds the engine's per-type lookups of the layers (nothing to rebuild in the stand-in).
        public void RebuildAllTypeMaps()
        {
        }
    }

    public struct MVirtualTextureLayer
    {
        public LSCSharpCore.Common.IResult UpdateGenericSettings(ref LSVirtualTextureBuilder.VirtualTextureGenericSettings settings)
        {
            return LSCSharpCore.Common.Result.Ok();
        }
    }
}
