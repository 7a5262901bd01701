// Stand-in for the toolkit: the TimelineEditor.Generation namespace (timeline generation defaults, config and scenes).
using System.Runtime.CompilerServices;
using LSFrameworkPlugin.TimelineDataModel;

namespace TimelineEditor.Generation
{
    public class DefaultGenerationData
    {
        public double MediumCloseShotProbability { get; set; }

        public double ShoulderShotProbability { get; set; }

        public double CloseShotProbability { get; set; }

        public bool EnableQuestionCameras { get; set; }

        public double QuestionCameraCyclingTime { get; set; }

        public bool EnableMlEmotionTrack { get; set; }

        public double VoRightBufferSeconds { get; set; }

        public double MocapFadeIn { get; set; }

        public double MocapFadeOut { get; set; }

        public EPerformanceDrift PerformanceDrift { get; set; }
    }

    public static class DefaultGenerationDataHelper
    {
        // The generation defaults saved beside the editor, or blank ones when there are none.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DefaultGenerationData Load()
        {
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultGenerationData.xml");
            if (!System.IO.File.Exists(path))
            {
                return new DefaultGenerationData();
            }
            using (var stream = System.IO.File.OpenRead(path))
            {
                return (DefaultGenerationData)new System.Xml.Serialization.XmlSerializer(typeof(DefaultGenerationData)).Deserialize(stream);
            }
        }
    }

    public class GenerationConfig
    {
        public static string s_Path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GenerationConfig.xml");

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save()
        {
            using (var stream = System.IO.File.Create(s_Path))
            {
                new System.Xml.Serialization.XmlSerializer(typeof(GenerationConfig)).Serialize(stream, this);
            }
        }
    }

    public class GenerationTimelineTypeHelperDefault
    {
        public bool NeedsBaseScene
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => true;
        }
    }

    public class DefaultSceneContainer
    {
        public class DefaultScene
        {
            public LSCSharpCore.Path Path { get; set; }
        }

        public List<DefaultScene> DefaultScenes { get; set; } = new List<DefaultScene>();

        public DefaultScene FallbackScene { get; set; }
    }
}
