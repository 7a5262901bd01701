// Stand-in for the toolkit: EditorFramework's services (menu bar, messages and background tasks, saving, interaction modes).
using System.ComponentModel;
using System.Windows.Forms;
using LSCSharpCore;

namespace EditorFramework.Services
{
    public class MenuBarService
    {
        public MenuStrip MenuStrip { get; } = new MenuStrip();

        public void InsertSubMenuItem(string menuName, ToolStripItem item)
        {
            var menu = MenuStrip.Items.OfType<ToolStripMenuItem>().FirstOrDefault(m => m.Text == menuName || m.Name == menuName);
            if (menu == null)
            {
                menu = new ToolStripMenuItem(menuName) { Name = menuName };
                MenuStrip.Items.Add(menu);
            }
            menu.DropDownItems.Add(item);
        }
    }

    public class MessageService
    {
        public List<string> ErrorMessages { get; } = new List<string>();

        public void PostInfoMessage(string message)
        {
        }

        public void PostErrorMessage(string message)
        {
            ErrorMessages.Add(message);
        }

        public IBackgroundTaskItem AddTask(string name)
        {
            return new BackgroundTaskItem();
        }
    }

    public class SaveService
    {
        public bool FlushSaveTasks() => true;
    }

    public class InteractionModeService
    {
        public void ActivateDefaultInteractionMode()
        {
        }
    }

    public enum EProgressStage
    {
        Pending,
        Running,
        Done,
        Error,
    }

    public interface IBackgroundSubtaskItem
    {
        float Progress { get; set; }

        EProgressStage Stage { get; set; }

        Path OutputDirectory { get; }

        IBackgroundSubtaskItem GetSubtask(string name, float weight, bool activate);
    }

    public interface IBackgroundTaskItem
    {
        BackgroundWorker Worker { get; set; }

        IBackgroundSubtaskItem AddSubtask(string name);

        void ActivateSubtask(IBackgroundSubtaskItem subtask);

        void FinalizeSubtask(IBackgroundSubtaskItem subtask);
    }

    internal sealed class BackgroundTaskItem : IBackgroundTaskItem
    {
        public BackgroundWorker Worker { get; set; }

        public IBackgroundSubtaskItem AddSubtask(string name)
        {
            return new BackgroundSubtaskItem(name);
        }

        public void ActivateSubtask(IBackgroundSubtaskItem subtask)
        {
            subtask.Stage = EProgressStage.Running;
        }

        public void FinalizeSubtask(IBackgroundSubtaskItem subtask)
        {
            if (subtask.Stage != EProgressStage.Error)
            {
                subtask.Stage = EProgressStage.Done;
            }
        }
    }

    internal sealed class BackgroundSubtaskItem : IBackgroundSubtaskItem
    {
        public BackgroundSubtaskItem(string name)
        {
            OutputDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "BackgroundTasks", name);
        }

        public float Progress { get; set; }

        public EProgressStage Stage { get; set; }

        public Path OutputDirectory { get; }

        public IBackgroundSubtaskItem GetSubtask(string name, float weight, bool activate)
        {
            return new BackgroundSubtaskItem(name) { Stage = activate ? EProgressStage.Running : EProgressStage.Pending };
        }
    }
}
