/*
 * Queries over an action list return the first action, or the first of a given type, and null when
 * there is none; the HasActions overloads test those results against null.
 */
using EoCPlugin;
using EoCPluginCSharp;

namespace MoonGlasses.Patches.AssetsTemplates
{
    public static class TemplateHelpers
    {
        public static bool HasActions(MActionDataList actions)
        {
            return FirstAction(actions) != null;
        }

        public static MActionData? FirstAction(MActionDataList actions)
        {
            // Returns on the first iteration, so only the first element is ever read.
            foreach (var action in actions)
            {
                return action;
            }
            return null;
        }

        public static bool HasActions(MActionDataList actions, EActionType type)
        {
            return FirstAction(actions, type) != null;
        }

        public static MActionData? FirstAction(MActionDataList actions, EActionType type)
        {
            foreach (var action in actions)
            {
                if (action.ActionType == type)
                {
                    return action;
                }
            }
            return null;
        }

    }
}
