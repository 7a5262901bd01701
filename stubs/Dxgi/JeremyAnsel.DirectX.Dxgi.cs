// Stand-in for JeremyAnsel DXGI (a GPU device): the factory reports the adapters this machine has through DXGI; here there is no DXGI, so none.
namespace JeremyAnsel.DirectX.Dxgi
{
    public sealed class DxgiFactory
    {
        private DxgiFactory()
        {
        }

        public static DxgiFactory Create()
        {
            return new DxgiFactory();
        }

        public DxgiAdapter[] EnumAdapters()
        {
            return new DxgiAdapter[0];
        }
    }

    public sealed class DxgiAdapter
    {
        public object Handle { get; }

        public DxgiAdapterDesc Description { get; }
    }

    public struct DxgiAdapterDesc
    {
        public string AdapterDescription { get; }

        public uint VendorId { get; }

        public uint DeviceId { get; }

        public uint SubSysId { get; }

        public uint Revision { get; }

        public ulong DedicatedVideoMemory { get; }

        public ulong DedicatedSystemMemory { get; }

        public ulong SharedSystemMemory { get; }

        public long AdapterLuid { get; }
    }
}
