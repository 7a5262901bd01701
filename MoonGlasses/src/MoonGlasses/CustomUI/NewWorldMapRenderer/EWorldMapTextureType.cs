namespace MoonGlasses.CustomUI.NewWorldMapRenderer;

    /// <summary>
    /// The textures a minimap render writes per patch: rendered layers, then the stylized result.
    /// </summary>
    public enum EWorldMapTextureType
    {
        Base,
        Depth,
        Ai,
        AO,
        /// <summary>
        /// Final is the stylized composite that the virtual texture import reads.
        /// </summary>
        Final
    }
