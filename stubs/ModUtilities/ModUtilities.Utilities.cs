// Stand-in for the toolkit: the mod data mover (moves a mod's files to another mod).
using System.Runtime.CompilerServices;
using System.Threading;
using EditorFramework.Extensions;
using EditorFramework.VersionControl;
using LSCSharpCore;
using LSFrameworkPlugin;
using ModUtilities.MVVM.ViewModels;

namespace ModUtilities.Utilities
{
    public class Payload
    {
        // A System.Windows.Threading.Dispatcher in the toolkit (the view's); object here, as WPF is not referenced.
        public object Dispatcher;

        public ModDataMoverVM VM = new ModDataMoverVM();

        public List<Path> Files = new List<Path>();
    }

    // The stand-in has no Perforce: MoveData works out the moves, FileAccess.MoveFiles would carry them out.
    public static class ModDataMover
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MoveDataToMod(Payload payload, MModule module, Action<object, bool> continuation)
        {
            var token = CancellationToken.None;
            payload.VM.IsMovingData = true;
            payload.VM.MovingDataCount = GetAffectedFiles(payload, module).Count;
            var movedFiles = MoveData(token, payload, module, null, Changelist.InvalidChangelist, out var failedMoves);
            if (failedMoves.Count == 0)
            {
                PostMoveData(token, payload, module, movedFiles, null, Changelist.InvalidChangelist);
            }
            payload.VM.IsMovingData = false;
            continuation(payload, failedMoves.Count == 0);
        }

        public static List<Path> GetAffectedFiles(Payload payload, MModule module)
        {
            return payload.Files.ToList();
        }

        public static List<Tuple<Path, Path>> MoveData(CancellationToken token, Payload payload, MModule module, IVersionControl vc, Changelist cl, out List<(string, string)> failedMoves)
        {
            failedMoves = new List<(string, string)>();
            var moves = new List<Tuple<Path, Path>>();
            foreach (var file in GetAffectedFiles(payload, module))
            {
                token.ThrowIfCancellationRequested();
                if (!System.IO.File.Exists(file.StringPath))
                {
                    failedMoves.Add((file.StringPath, "File not found"));
                    continue;
                }
                moves.Add(Tuple.Create(file, (Path)LevelHelpers.ReplaceFolder(file.StringPath, file.GetModName(), module.Folder)));
            }
            return moves;
        }

        // The payload refers to the files where they are now.
        public static void PostMoveData(CancellationToken token, Payload payload, MModule module, List<Tuple<Path, Path>> movedFiles, IVersionControl vc, Changelist cl)
        {
            foreach (var move in movedFiles)
            {
                int index = payload.Files.IndexOf(move.Item1);
                if (index >= 0)
                {
                    payload.Files[index] = move.Item2;
                }
            }
        }
    }
}
