namespace PritaRen.Core.Models
{
    /// <summary>
    /// For tracking which view to show for certain model settings.
    /// <para>0           = Surface </para>
    /// <para>1           = Motorcycle</para>
    /// <para>Update the list in BuildStructs.cs if needed.</para>
    /// </summary>
    public enum ModelType
    {
        /// <summary>
        /// Numbering must stay in line with the list the summary points to.
        /// </summary>
        Surface = 0,
        Motorcycle = 1
    }
}
