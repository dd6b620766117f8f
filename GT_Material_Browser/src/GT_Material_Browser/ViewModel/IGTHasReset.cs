namespace GT_Material_Browser.ViewModel
{
    /// <summary>
    /// Interface for viewmodels that should be resetable
    /// </summary>
    public interface IGTHasReset
    {
        /// <summary>
        /// Reset the current states and properties
        /// </summary>
        void Reset();
    }
}
