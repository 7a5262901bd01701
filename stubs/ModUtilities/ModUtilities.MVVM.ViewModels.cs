// Stand-in for the toolkit: the mod data mover's view model (WPF in the toolkit, a plain class here).
using System.Runtime.CompilerServices;

namespace ModUtilities.MVVM.ViewModels
{
    public class ModDataMoverVM
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModDataMoverVM()
        {
        }

        public bool IsMovingData { get; set; }

        public int MovingDataCount { get; set; }
    }
}
