using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using LSCSharpCore.Commands;
using LSFrameworkPlugin;
using MoonGlasses.CustomUI.NewWorldMapRenderer.Documents;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer.MVVM.ViewModels;

/// <summary>
/// The minimap renderer panel's state: the level's minimap atlas, the triggers selected in the editor,
/// and the commands that add, delete, render and save minimaps.
/// </summary>
public class NewWorldMapRendererViewModel : INotifyPropertyChanged
{
    private readonly CustomWorldMapRendererPlugin m_Plugin;
    private HashSet<Guid> m_TriggersEditorSelected = new HashSet<Guid>();

    public NewWorldMapRendererViewModel(CustomWorldMapRendererPlugin plugin, MinimapAtlasDocument document)
    {
        m_Plugin = plugin;
        Document = document;

        AddMinimapsCommand = new DelegateCommand(_ => AddMinimapsForSelectedTriggers());
        DeleteMinimapsCommand = new DelegateCommand(_ => DeleteSelectedMinimaps());
        // SelectedMinimaps builds a new list on each read, so later selection changes do not alter
        // the minimaps being rendered.
        RenderSelectedMinimapsCommand = new DelegateCommand(_ => m_Plugin.RenderWorldMaps(SelectedMinimaps));
        RenderAllMinimapsCommand = new DelegateCommand(_ => m_Plugin.RenderWorldMaps(Minimaps.ToList()));
        SaveCommand = new DelegateCommand(_ => Document.Save());

        // Adding or deleting minimaps changes which triggers have one, so both selection lists are
        // announced again.
        Minimaps.CollectionChanged += (_, _) => OnSelectionChanged();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public MinimapAtlasDocument Document { get; }

    public ObservableCollection<MinimapModel> Minimaps => Document.Atlas.Minimaps;

    /// <summary>
    /// The minimap triggers selected in the editor.
    /// </summary>
    public IReadOnlyCollection<Guid> TriggersEditorSelected => m_TriggersEditorSelected;

    /// <summary>
    /// The minimaps of the triggers selected in the editor.
    /// </summary>
    public List<MinimapModel> SelectedMinimaps =>
        Minimaps.Where(m => m_TriggersEditorSelected.Contains(m.TriggerId)).ToList();

    /// <summary>
    /// The triggers selected in the editor that have no minimap yet.
    /// </summary>
    public List<Guid> SelectedTriggersWithoutMinimap =>
        m_TriggersEditorSelected.Where(id => Minimaps.All(m => m.TriggerId != id)).ToList();

    public ICommand AddMinimapsCommand { get; }

    public ICommand DeleteMinimapsCommand { get; }

    public ICommand RenderSelectedMinimapsCommand { get; }

    public ICommand RenderAllMinimapsCommand { get; }

    public ICommand SaveCommand { get; }

    /// <summary>
    /// Takes the minimap triggers now selected in the editor.
    /// </summary>
    public void SetTriggersEditorSelected(HashSet<Guid> triggerIds)
    {
        // A null set clears the selection. The caller's set is kept, not copied, so later changes
        // to it show on the next query but raise no notification.
        m_TriggersEditorSelected = triggerIds ?? new HashSet<Guid>();
        OnPropertyChanged(nameof(TriggersEditorSelected));
        OnSelectionChanged();
    }

    /// <summary>
    /// Adds a minimap, named after its trigger, for each selected trigger that has none (one undoable step).
    /// </summary>
    public void AddMinimapsForSelectedTriggers()
    {
        // A trigger that cannot be found is named by its Guid text. The whole batch is built first
        // so the document receives it in one call.
        var toAdd = SelectedTriggersWithoutMinimap
            .Select(id => new MinimapModel(EntityHelpers.GetTrigger(id)?.Name ?? id.ToString(), id))
            .ToList();

        // Skipping an empty batch keeps an empty selection from adding an undo step.
        if (toAdd.Count > 0)
        {
            Document.AddMinimaps(toAdd);
        }
    }

    /// <summary>
    /// Deletes the minimaps of the selected triggers (one undoable step).
    /// </summary>
    public void DeleteSelectedMinimaps()
    {
        // Read once into a separate list, so deleting from Minimaps does not disturb it.
        var toDelete = SelectedMinimaps;
        if (toDelete.Count > 0)
        {
            Document.DeleteMinimaps(toDelete);
        }
    }

    private void OnSelectionChanged()
    {
        OnPropertyChanged(nameof(SelectedMinimaps));
        OnPropertyChanged(nameof(SelectedTriggersWithoutMinimap));
    }

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
