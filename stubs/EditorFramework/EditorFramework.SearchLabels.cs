// Stand-in for the toolkit: EditorFramework's search labels (categories, sub-categories, groups) and their saved settings.
using System.Drawing;
using System.Runtime.CompilerServices;

namespace EditorFramework.SearchLabels
{
    public class SearchLabel
    {
        public string Name { get; set; }

        public string CustomSearch { get; set; }
    }

    public class SearchLabelGroup
    {
        public List<SearchLabel> Labels { get; } = new List<SearchLabel>();
    }

    public class SearchLabelSubCategory
    {
        public string Name { get; set; }

        public Color Color { get; set; }

        public bool Visible { get; set; } = true;

        public List<SearchLabelGroup> Groups { get; } = new List<SearchLabelGroup>();
    }

    public class SearchLabelCategory
    {
        private readonly List<SearchLabelSubCategory> m_SubCategories = new List<SearchLabelSubCategory>();

        public IReadOnlyList<SearchLabelSubCategory> SubCategories => m_SubCategories;

        public void AddSubCategory(SearchLabelSubCategory subCategory)
        {
            m_SubCategories.Add(subCategory);
        }
    }

    public class SearchLabelSavedSettings
    {
        // Joins the newly shipped shared sub-categories into the saved shared ones.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadSettings(SearchLabelCategory shared, SearchLabelCategory newShared, SearchLabelCategory local)
        {
            if (newShared == null)
            {
                return;
            }
            foreach (var subCategory in newShared.SubCategories)
            {
                if (shared.SubCategories.All(s => s.Name != subCategory.Name))
                {
                    shared.AddSubCategory(subCategory);
                }
            }
        }
    }
}
