/*
 * Builds the label catalogue used to filter templates in the asset browser. The private
 * constructor declares categories, each filled with LabelGroups. Every Label, OnOff, Matching or
 * FromEnum call on a group both records the label names the group will show and registers a
 * predicate in the static LabelGeneratorIndex. ApplyLabels later runs all those predicates against
 * one template and returns the labels it earns. Because registration happens inside the
 * constructor, the index stays empty until LabelDefinitions.Instance is first touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LSFrameworkUI.AssetBrowserPanel;
using EditorFramework.SearchLabels;
using EoCPlugin;
using MoonGlasses.Snag;

namespace MoonGlasses.Patches.AssetsTemplates
{
    public class LabelDefinitions
    {
        /// <summary>
        /// Appends to Categories at creation, so the order of Category calls in the constructor is
        /// the order of Categories; groups are attached afterwards through WithGroups.
        /// </summary>
        LabelCategory Category(string name, List<LabelGroup>? groups = null)
        {
            var category = new LabelCategory(name, groups);
            Categories.Add(category);
            return category;
        }
        public List<LabelCategory> Categories = new();

        /// <summary>
        /// Private, so only Instance runs it; a second run would register every generator again and
        /// ApplyLabels would return each label twice.
        /// </summary>
        LabelDefinitions()
        {
            var itemFlags = Category("Item Flags")
                .Color(LabelCategory.Colors.Orange);
            var itemFlagsGroups = new List<LabelGroup>(5);
                // Negated predicates name the missing state, so an item whose IsReady is false
                // gets WIP.
                itemFlagsGroups.Add(new LabelGroup("Misc")
                    .Label<MItem>("WIP", (i) => ! i.IsReady)
                    .Label<MItem>("StoryItem", (i) => i.StoryItem)
                    .Label<MItem>("NotDestroyed", (i) => ! i.IsDestroyed)
                    .Label<MItem>("CantBePickedUp", (i) => ! i.CanBePickedUp));
                itemFlagsGroups.Add(new LabelGroup("Movement")
                    .Label<MItem>("Movable", (i) => i.CanBeMoved)
                    .Label<MItem>("Walkable", (i) => i.WalkOn)
                    .Label<MItem>("WalkThrough", (i) => i.CanWalkThrough));
                // Door is detected by an Unlock entry among the use actions, not by a flag.
                itemFlagsGroups.Add(new LabelGroup("Things")
                    .Label<MItem>("Ladder", (i) => i.IsLadder)
                    .Label<MItem>("Key", (i) => i.IsKey)
                    .Label<MItem>("Trap", (i) => i.IsTrap)
                    .Label<MItem>("Door", (i) => TemplateHelpers.HasActions(i.OnUseActions.Value, EoCPluginCSharp.EActionType.Unlock))
                );
                itemFlagsGroups.Add(new LabelGroup("Use Actions")
                    .Label<MItem>("Consumable", (i) => TemplateHelpers.HasActions(i.OnUseActions.Value, EoCPluginCSharp.EActionType.Consume))
                    .Label<MItem>("Combinable", (i) => TemplateHelpers.HasActions(i.OnUseActions.Value, EoCPluginCSharp.EActionType.Combine))
                );
                itemFlagsGroups.Add(new LabelGroup("Scripting")
                    .Label<MItem>("HasAnubis", (c) => c.AnubisConfigName != "")
                    .Label<MItem>("HasConstellation", (c) => c.ConstellationConfigName != "")
                );
            itemFlags.WithGroups(itemFlagsGroups);



            var itemLists = Category("Item Lists")
                .Color(LabelCategory.Colors.Orange);
            // Here the explicit list only decides which enum labels are listed; the generator
            // still emits the template's actual value. Labels are formatted by
            // LabelFormatter.Enum, so EBookType values become Book:X and EInventoryType values
            // become Inventory:X. A HandNote item thus receives Book:HandNote, Book:Paper and
            // Book:Scroll, and a Scroll item gets Book:Scroll from both FromEnum and Matching.
            var itemListsGroups = new List<LabelGroup>(1)
            {
                new LabelGroup("Basic")
                .FromEnum<MItem, EBookType>([ EBookType.Normal ], i => i.BookType.Value)
                .Matching<MItem, EBookType>("Book:Paper", [ EBookType.HandNote, EBookType.Book ], i => i.BookType.Value)
                .Matching<MItem, EBookType>("Book:Scroll", [ EBookType.HandNote, EBookType.Scroll], i => i.BookType.Value)
                .FromEnum<MItem, EInventoryType>(new List<EInventoryType> { EInventoryType.None, EInventoryType.Key, EInventoryType.Gold }, i => (EInventoryType)i.InventoryType)
                .FromEnum<MItem, ETooltip>(i => i.TooltipType.Value)
                };
                itemLists.WithGroups(itemListsGroups);



            // Marked not visible through Visible(false); its generators are still registered like
            // those of any other category.
            var itemFlagPlus = Category("Items+ (More Labels)")
                .Color(LabelCategory.Colors.Orange)
                .Visible(false);
            var itemFlagPlusGroups = new List<LabelGroup>(3);
            itemFlagPlusGroups.Add(new LabelGroup("Misc")
                    .Label<MItem>("AlchemyName", (i) => i.DisplayNameAlchemy.Value.Content != "")
                    .Label<MItem>("NoDescription", (i) => i.Description.Value.Content == "")
                    .Label<MItem>("HasItems", (i) => i.Items.Value.Any())
                    .Label<MItem>("HasTrasureItems", (i) => i.Inventory.Value.Any()));
            // OnOff gives every item exactly one of ImprovisedWeapon or !ImprovisedWeapon, so both
            // states can be filtered.
            itemFlagPlusGroups.Add(new LabelGroup("(Inter)actions")
                    .OnOff<MItem>("ImprovisedWeapon", (i) => i.CanBeImprovisedWeapon)
                    .OnOff<MItem>("InteractionDisabled", (i) => i.IsInteractionDisabled)
                    .Label<MItem>("OnDestroyActions", (i) => i.OnDestroyActions.Value.Any())
                    .Label<MItem>("OnUseActions", (i) => i.OnUseActions.Value.Any())
                    .Label<MItem>("CanBePickedUp", (i) => i.CanBePickedUp));
            itemFlagPlusGroups.Add(new LabelGroup("Movement")
                    .Label<MItem>("Unwalkable", (i) => ! i.WalkOn)
                    .Label<MItem>("Unmovable", (i) => ! i.CanBeMoved)
                    .Label<MItem>("CantWalkThrough", (i) => ! i.CanWalkThrough));
            itemFlagPlus.WithGroups(itemFlagPlusGroups);



            var characterFlags = Category("Character")
                .Color(LabelCategory.Colors.Magenta);
            // Two groups come from the initializer and two more are appended below; the capacity
            // of four only presizes the list.
            var characterFlagsGroups = new List<LabelGroup>(4)
            {
                new LabelGroup("Misc")
                .Label<MCharacter>("WIP", (c) =>  ! c.IsReady)
                .Label<MCharacter>("Boss", (c) => c.IsBoss)
                .Label<MCharacter>("HasTitle", (c) => c.DisplayTitle.Value.Content != ""),
                new LabelGroup("Interaction")
                .Label<MCharacter>("Pickpocketable", (c) => c.CanBePickpocketed)
                .Label<MCharacter>("Lootable", (c) => c.IsLootable)
                .Label<MCharacter>("CanConsumeItems", (c) => c.CanConsumeItems),
            };
                characterFlagsGroups.Add(new LabelGroup("Inventory")
                .Label<MCharacter>("HasEquipment", (c) => c.Equipment != "")
                .Label<MCharacter>("HasItems", (c) => c.Items.Value.Any())
                .Label<MCharacter>("HasTreasure", (c) => c.Treasure.Value.Any())
                .Label<MCharacter>("HasTradeTreasure", (c) => c.TradeTreasure.Value.Any()));
                characterFlagsGroups.Add(new LabelGroup("Scripting")
                .Label<MCharacter>("HasAnubis", (c) => c.AnubisConfigName != ""));
            characterFlags.WithGroups(characterFlagsGroups);



            var characterFlagsPlus = Category("Characters+ (More Labels)")
                .Color(LabelCategory.Colors.Magenta)
                .Visible(false);
            var characterFlagsPlusGroups = new List<LabelGroup>(1);
                characterFlagsPlusGroups.Add(new LabelGroup("Misc")
                .OnOff<MCharacter>("IsSimpleCharacter", (c) => c.IsSimpleCharacter)
                .OnOff<MCharacter>("CanFight", (c) => c.CanFight)
                .Label<MCharacter>("InfluenceTreasureLevel", (c) => c.InfluenceTreasureLevel)
                .Label<MCharacter>("HasNoTitle", (c) => c.DisplayTitle.Value.Content == "")
                .Label<MCharacter>("HasNoDisplayName", (c) => c.DisplayNameString.Value.Content == ""));
            characterFlagsPlus.WithGroups(characterFlagsPlusGroups);
        }

        /// <summary>
        /// Static initializer, so the constructor and all generator registration run on first
        /// access to LabelDefinitions.
        /// </summary>
        public static LabelDefinitions Instance = new LabelDefinitions();
    }

    public static class LabelFormatter
    {
        /// <summary>
        /// Builds the pair used by OnOff groups: the bare name when true, the name prefixed with !
        /// when false.
        /// </summary>
        public static string OnOff(string name, bool state)
        {
            return (state ? name : "!" + name);
        }
        /// <summary>
        /// Drops the first character of the enum type name and removes every Type substring, then
        /// appends the value name: EInventoryType.Gold gives Inventory:Gold, and ETooltip values
        /// give Tooltip:X.
        /// </summary>
        public static string Enum<E>(E value) where E : System.Enum
        {
            var name = typeof(E).Name;
            return name.Substring(1, name.Length-1).Replace("Type", "") + ":" + typeof(E).GetEnumName(value);
        }
    }

    public static class LabelGeneratorIndex
    {
        /// <summary>
        /// Every generator is stored as taking the base template type, so one list can hold both
        /// item and character generators.
        /// </summary>
        private static List<LabelGenerator<LSFrameworkPlugin.MGameObjectTemplate>> LabelGenerators = new();

        public static void AddGenerator<T>(LabelGenerator<T> generator)
        {
            // The type test lets a generator for MCharacter return an empty list for an item
            // template instead of failing a cast.
            LabelGenerators.Add((template) => {
                if (template is T tt) {
                    return generator.Invoke(tt);
                } else {
                    return new List<string>();
                }
            });
        }

        /// <summary>
        /// Runs every generator in registration order and concatenates the results without removing
        /// duplicates; a template matching nothing yields an empty list.
        /// </summary>
        public static List<string> ApplyLabels(LSFrameworkPlugin.MGameObjectTemplate template)
        {
            var labels = new List<string>();
            foreach(var generator in LabelGenerators)
            {
                labels.AddRange(generator.Invoke(template));
            }
            return labels;
        }

    }

    /// <summary>
    /// Labels holds only the names the search UI lists; the predicates that decide them are
    /// registered globally in LabelGeneratorIndex at the moment each builder method is called.
    /// Builder methods return this so calls can be chained.
    /// </summary>
    public class LabelGroup
    {
        public string Name;
        List<string> Labels;

        public LabelGroup(string name)
        {
            Name = name;
            Labels = new();
        }

        /// <summary>
        /// Yields a one-element list holding name when func is true, otherwise an empty list.
        /// </summary>
        public LabelGroup Label<T>(string name, Func<T, bool> func)
        {
            Labels.Add(name);
            LabelGeneratorIndex.AddGenerator<T>((T template) => {
                if (func(template))
                {
                    return new List<string>(1) { name };
                } else
                {
                    return new List<string>();
                }
            });
            return this;
        }
    
        /// <summary>
        /// Both the on and off names are listed, and exactly one of them is produced per template.
        /// </summary>
        public LabelGroup OnOff<T>(string attribute, Func<T, bool> func)
        {
            string on = LabelFormatter.OnOff(attribute, true);
            string off = LabelFormatter.OnOff(attribute, false);
            Labels.AddRange([on, off]);
            LabelGeneratorIndex.AddGenerator<T>((T template) => {
                if (func(template))
                {
                    return new List<string>(1) { on };
                } else
                {
                    return new List<string>(1) { off };
                }
            });
            return this;
        }

        /// <summary>
        /// Reuses Label, so the template earns name when its value is one of active, for example
        /// HandNote within [HandNote, Book].
        /// </summary>
        internal LabelGroup Matching<T, E>(string name, IList<E> active, Func<T, E> func)
        {
            this.Label<T>(name, (i) => active.Contains(func(i)));
            return this;
        }

        /// <summary>
        /// active only selects what the group lists; the generator formats whatever value func
        /// returns, including values not in active.
        /// </summary>
        internal LabelGroup FromEnum<T, E>(IList<E> active, Func<T, E> func) where E : System.Enum
        {
            Labels.AddRange(active.Select(n => LabelFormatter.Enum<E>(n)));
            LabelGeneratorIndex.AddGenerator<T>((T template) => {
                var value = func(template);
                if (value == null)
                {
                    return new List<string>();
                }
                else
                {
                    return new List<string>(1) { LabelFormatter.Enum<E>(value) };
                }
            });
            return this;
        }

        /// <summary>
        /// GetEnumValues returns an array typed as E, so the cast gives every declared value and
        /// all of them are listed.
        /// </summary>
        internal LabelGroup FromEnum<T, E>(Func<T, E> func) where E : System.Enum
        {
            this.FromEnum<T, E>((typeof(E).GetEnumValues() as E[])!, func);
            return this;
        }

        /// <summary>
        /// Each label's text becomes both Name and CustomSearch, matching the strings ApplyLabels
        /// produces.
        /// </summary>
        public static explicit operator SearchLabelGroup(LabelGroup group)
        {
            SearchLabelGroup searchGroup = new SearchLabelGroup();
            foreach (var l in group.Labels)
            {
                searchGroup.Labels.Add(new SearchLabel() { Name = l, CustomSearch = l });
            }
            return searchGroup;
        }
    }
}
