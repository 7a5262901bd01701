// Stand-in for the toolkit: the EoCPluginCSharp namespace (item action types).
namespace EoCPluginCSharp
{
    public enum EActionType
    {
        None,
        Consume,
        Unlock,
        Combine
    }
}
