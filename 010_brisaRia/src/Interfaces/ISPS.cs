namespace brisaRia.Interfaces
{
    /// <summary>A sequence parameter set.</summary>
    public interface ISPS : IParameterSet
    {
        /// <summary>profile_idc, constraint flags and level_idc as six hex digits.</summary>
        string ProfileLevelId { get; }
    }
}
