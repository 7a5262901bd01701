// Stand-in for the toolkit: LSImport.Base, the import pipeline's tokenizer, validators, providers and intermediate file paths.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using EditorFramework;
using EditorFramework.Interfaces;
using LSCSharpCore;
using LSCSharpCore.Common;
using LSVirtualTextureBuilder;

namespace LSImport.Base
{
    public interface ITokenizeResult
    {
        string TokenizedPath { get; }

        IDictionary<string, string> TokenizedItems { get; }
    }

    public interface IResolveResult
    {
        ICollection<string> ResolvedTokens { get; }
    }

    public class TokenSettings
    {
        public string DataToken { get; set; } = Tokenizer.DATA_TOKEN;
    }

    public class TokenizerSettings
    {
        public TokenSettings Token { get; } = new TokenSettings();
    }

    public interface ITokenizer
    {
        TokenizerSettings Settings { get; }

        IResult<string> Tokenize(Path path, IEnumerable<string> tokens);
    }

    // Replaces the data and source folders of a path by tokens, and back.
    public class Tokenizer : ITokenizer
    {
        public const string DATA_TOKEN = "$(DATA)";
        public const string SOURCE_TOKEN = "$(SOURCE)";

        public static Tokenizer Instance { get; } = new Tokenizer();

        public TokenizerSettings Settings { get; } = new TokenizerSettings();

        private static IEnumerable<KeyValuePair<string, string>> Roots => new[]
        {
            new KeyValuePair<string, string>(DATA_TOKEN, FrameworkClass.Instance.GameDataPath),
            new KeyValuePair<string, string>(SOURCE_TOKEN, FrameworkClass.Instance.Configuration.SourceAssetPath),
        };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITokenizeResult Tokenize(Path path)
        {
            var result = new TokenizeResult { TokenizedPath = path.StringPath };
            foreach (var root in Roots)
            {
                if (!string.IsNullOrEmpty(root.Value) && path.StartsWith(root.Value))
                {
                    result.TokenizedPath = root.Key + path.StringPath.Substring(root.Value.Length);
                    result.TokenizedItems[root.Key] = root.Value;
                    break;
                }
            }
            return result;
        }

        public IResult<string> Tokenize(Path path, IEnumerable<string> tokens)
        {
            var result = Tokenize(path);
            return result.TokenizedItems.Keys.All(tokens.Contains) ? Result.Ok(result.TokenizedPath) : Result.Fail<string>("Path cannot be tokenized with the given tokens: " + path.StringPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IResolveResult TryResolve(string tokenizedPath)
        {
            var result = new ResolveResult();
            foreach (var root in Roots)
            {
                if (tokenizedPath.StartsWith(root.Key, StringComparison.Ordinal))
                {
                    result.ResolvedTokens.Add(root.Key);
                }
            }
            return result;
        }

        private sealed class TokenizeResult : ITokenizeResult
        {
            public string TokenizedPath { get; set; }

            public IDictionary<string, string> TokenizedItems { get; } = new Dictionary<string, string>();
        }

        private sealed class ResolveResult : IResolveResult
        {
            public ICollection<string> ResolvedTokens { get; } = new List<string>();
        }
    }

    public interface IValidator<in T>
    {
        IResult Validate(T value);
    }

    public class UniversalValidator<T> : IValidator<T>
    {
        private readonly Func<T, object, IResult> m_Validate;

        public UniversalValidator(Func<T, object, IResult> validate)
        {
            m_Validate = validate;
        }

        public IResult Validate(T value) => m_Validate(value, null);
    }

    public interface ISettingsProvider<out T>
    {
        T GetSourceSettings(Path source);

        T GetDefaultSettings();
    }

    public interface IIntermediateSettingsDeserializer<T>
    {
    }

    public interface ISourceDataProvider<out TData, TSettings>
    {
        ELayer Layer { get; }
    }

    public interface IIntermediateSource<TKey, TValue>
    {
    }

    public struct PatchIndex
    {
        public PatchIndex(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }

        public int Y { get; }
    }

    // A file path pattern holding "_%x_%y" (or "_x_y") where a patch's index goes.
    public class PatchFilePath
    {
        public PatchFilePath(Path pattern)
        {
            Pattern = pattern;
        }

        public Path Pattern { get; }

        public string GenerateForPatchIndex(PatchIndex index) => Pattern.StringPath.Replace("_%x_%y", $"_{index.X}_{index.Y}").Replace("_x_y", $"_{index.X}_{index.Y}");
    }

    public class IntermediateFilePath
    {
        public IntermediateFilePath(Path path)
        {
            FilePath = new PatchFilePath(path);
        }

        public PatchFilePath FilePath { get; }
    }

    public class FileExtensions
    {
        public const string SettingsExtension = ".settings";

        public FileExtensions(string dataExtension)
        {
            DataExtension = dataExtension;
        }

        public string DataExtension { get; }
    }

    public class IntermediateFilePaths
    {
        public IntermediateFilePaths(Path dataFilePath)
            : this(dataFilePath, System.IO.Path.ChangeExtension(dataFilePath.StringPath, FileExtensions.SettingsExtension))
        {
        }

        public IntermediateFilePaths(Path dataFilePath, Path settingsFilePath)
        {
            DataFilePath = dataFilePath;
            SettingsFilePath = settingsFilePath;
        }

        public IntermediateFilePaths(List<Path> dataFilePaths, Path settingsFilePath)
        {
            DataFilePath = dataFilePaths.FirstOrDefault();
            SettingsFilePath = settingsFilePath;
        }

        public Path DataFilePath { get; }

        public Path SettingsFilePath { get; }

        public Path GetSettingsFile(PatchIndex index) => new PatchFilePath(SettingsFilePath).GenerateForPatchIndex(index);
    }

    public interface IIntermediateFilePathsProvider
    {
        IntermediateFilePaths GetIntermediateFilePaths(IPathProvider pathProvider, Path sourcePath, string module, FileExtensions fileExtensions);
    }

    public class IntermediateSettingsProvider<T>
    {
        private readonly Func<Path, Task<T>> m_Deserialize;

        public IntermediateSettingsProvider(string extension, Func<Path, Task<T>> deserialize)
        {
            m_Deserialize = deserialize;
        }

        public Task<T> DeserializeIntermediateSettingsAsync(Path settingsFile) => m_Deserialize(settingsFile);
    }

    public static class IntermediateSettingsProviderExtensions
    {
        // Reads the settings file as XML into a new TSettings (which is also visitable when it reads anything).
        public static async Task<TInterface> DeserializeIntermediateSettingsAsync<TSettings, TInterface>(Path settingsFile)
            where TSettings : TInterface, new()
        {
            if (!LSCSharpCore.IO.File.Exists(settingsFile))
            {
                throw new System.IO.FileNotFoundException("Intermediate settings file not found.", settingsFile.StringPath);
            }
            var settings = new TSettings();
            if (settings is LSCSharpCore.Xml.IVisitable visitable)
            {
                await Task.Run(() => EditorFramework.Xml.XmlFileExtensions.LoadFile(visitable, settingsFile));
            }
            return settings;
        }
    }

    public static class ExceptionUtility
    {
        public static IResult<T> HandleExceptions<T>(Func<T> function)
        {
            try
            {
                return Result.Ok(function());
            }
            catch (Exception e)
            {
                return Result.Fail<T>(e.Message);
            }
        }

        public static async Task<IResult<T>> HandleExceptionsAsync<T>(Func<Task<T>> function)
        {
            try
            {
                return Result.Ok(await function());
            }
            catch (Exception e)
            {
                return Result.Fail<T>(e.Message);
            }
        }
    }
}
