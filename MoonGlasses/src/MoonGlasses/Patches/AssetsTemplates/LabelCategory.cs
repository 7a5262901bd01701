using System.Collections.Generic;
using EditorFramework.SearchLabels;

namespace MoonGlasses.Patches.AssetsTemplates
{
    public delegate List<string> LabelGenerator<in T>(T template);

    /// <summary>
    /// A category of template search labels, shown in the asset browser's shared label settings.
    /// </summary>
    public class LabelCategory
    {
        public static class Colors
        {
            public static readonly System.Drawing.Color Orange = System.Drawing.Color.Orange;
            public static readonly System.Drawing.Color Magenta = System.Drawing.Color.Magenta;
        }

        private readonly string name;
        private readonly List<LabelGroup> groups = new();
        private System.Drawing.Color color = System.Drawing.Color.Empty;
        private bool visible = true;

        public LabelCategory(string name, List<LabelGroup>? groups = null)
        {
            this.name = name;
            if (groups != null)
                this.groups.AddRange(groups);
        }

        public LabelCategory Color(System.Drawing.Color value)
        {
            color = value;
            return this;
        }

        public LabelCategory Visible(bool value)
        {
            visible = value;
            return this;
        }

        public LabelCategory WithGroups(List<LabelGroup> value)
        {
            groups.AddRange(value);
            return this;
        }

        public static explicit operator SearchLabelSubCategory(LabelCategory category)
        {
            var subCategory = new SearchLabelSubCategory
            {
                Name = category.name,
                Color = category.color,
                Visible = category.visible
            };
            foreach (var group in category.groups)
                subCategory.Groups.Add((SearchLabelGroup)group);
            return subCategory;
        }
    }
}
