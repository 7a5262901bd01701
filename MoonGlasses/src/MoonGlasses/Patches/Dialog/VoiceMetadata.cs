/*
 * Reads and writes voice metadata through MLSFObjectVisitor, using one Visit method per class for
 * both directions. IsReading chooses between building children from visited counts and visiting
 * existing children. The tree runs from the VoiceMetaData region to speaker nodes, each with a
 * MapKey and a MapValue node of text entries. Each text entry holds a MapKey and a MapValue with
 * codec, length, priority and source.
 */
using LSFrameworkPlugin;
using LSFrameworkPluginCSharp.FrameworkPlugin;

namespace MoonGlasses.Patches.Dialog;

public class VoiceMetaData
{
    public List<VoiceSpeakerMetaData> Speakers = [];
    private void Visit(MLSFObjectVisitor visitor)
    {
        visitor.EnterRegion("VoiceMetaData");
        if (visitor.IsReading)
        {
            uint count = 0u;
            visitor.VisitCount("VoiceSpeakerMetaData", ref count);
            // The uint count is cast to int; a count above int.MaxValue becomes negative and the
            // loop reads nothing.
            for (int i = 0; i < (int)count; i++)
            {
                VoiceSpeakerMetaData voiceSpeakerMetaData = new VoiceSpeakerMetaData();
                voiceSpeakerMetaData.Visit(visitor);
                // Load appends to the existing list, so loading into a populated object keeps the
                // earlier speakers.
                Speakers.Add(voiceSpeakerMetaData);
            }
        }
        else
        {
            // Writing emits no count of its own and visits each speaker in list order.
            foreach (VoiceSpeakerMetaData speaker in Speakers)
            {
                speaker.Visit(visitor);
            }
        }

        visitor.ExitRegion("VoiceMetaData");
    }

    public void Save(string path)
    {
        using MLSFObjectVisitor mLSFObjectVisitor = new MLSFObjectVisitor();
        // Save sets the path and Write mode, fills the visitor from the object tree, and then
        // writes the file.
        mLSFObjectVisitor.SetFilePath(path);
        mLSFObjectVisitor.SetIOType(EIOType.Write);
        Visit(mLSFObjectVisitor);
        mLSFObjectVisitor.Save(path);
    }

    public void Load(string speakerSoundbankFile)
    {
        using MLSFObjectVisitor mLSFObjectVisitor = new MLSFObjectVisitor();
        // Load sets Read mode and loads the file before Visit copies its data into the object
        // tree.
        mLSFObjectVisitor.SetIOType(EIOType.Read);
        mLSFObjectVisitor.Load(speakerSoundbankFile);
        Visit(mLSFObjectVisitor);
    }
}

public class VoiceSpeakerMetaData
{
    public string MapKey;
    public List<VoiceTextMetaData> TextEntries = [];
    public void Visit(MLSFObjectVisitor visitor)
    {
        visitor.EnterNode("VoiceSpeakerMetaData", string.Empty);
        visitor.VisitFixedString("MapKey", ref MapKey, string.Empty);
        // Text entries are nested inside a MapValue node. The two ExitNode calls close it before
        // closing the speaker node.
        visitor.EnterNode("MapValue", string.Empty);
        if (visitor.IsReading)
        {
            uint count = 0u;
            visitor.VisitCount("VoiceTextMetaData", ref count);
            for (int i = 0; i < (int)count; i++)
            {
                VoiceTextMetaData voiceTextMetaData = new VoiceTextMetaData();
                voiceTextMetaData.Visit(visitor);
                TextEntries.Add(voiceTextMetaData);
            }
        }
        else
        {
            foreach (VoiceTextMetaData textEntry in TextEntries)
            {
                textEntry.Visit(visitor);
            }
        }

        visitor.ExitNode("MapValue");
        visitor.ExitNode("VoiceSpeakerMetaData");
    }
}

public class VoiceTextMapValue
{
    public string Codec;
    public float Length;
    public string Priority;
    public string Source;

    public void Visit(MLSFObjectVisitor visitor)
    {
        visitor.EnterNode("MapValue", string.Empty);
        visitor.VisitFixedString("Codec", ref Codec, string.Empty);
        // Length is a float, so it goes through the generic Visit rather than VisitFixedString.
        visitor.Visit("Length", ref Length);
        visitor.VisitFixedString("Priority", ref Priority, string.Empty);
        visitor.VisitFixedString("Source", ref Source, string.Empty);
        visitor.ExitNode("MapValue");
    }
}

public class VoiceTextMetaData
{
    public string MapKey;
    public VoiceTextMapValue MapValue;

    public void Visit(MLSFObjectVisitor visitor)
    {
        visitor.EnterNode("VoiceTextMetaData", string.Empty);
        visitor.VisitFixedString("MapKey", ref MapKey, string.Empty);
        // Reading always creates a new MapValue. Writing skips a null MapValue, leaving the entry
        // without that node.
        if (visitor.IsReading)
        {
            MapValue = new VoiceTextMapValue();
            MapValue.Visit(visitor);
        }
        else
        {
            MapValue?.Visit(visitor);
        }

        visitor.ExitNode("VoiceTextMetaData");
    }
}
