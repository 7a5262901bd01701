/*
 * At the PreInitPlugins_2 hook, sets the story panel's static background colour to RGB(40, 40,
 * 40).
 */
using StoryPlugin;
using AddonFramework.AddonSystem;
using MoonGlasses.Snag;
using System.Drawing;

namespace MoonGlasses.Patches.Story
{
    [RunHook("PreInitPlugins_2")]
    public static class SetBgColorStatic
    {
        static void Run()
        {
            Snag_StoryPanel.s_BgColor(Color.FromArgb(40, 40, 40));
        }
    }
}
