namespace PritaRen.Core.Models.Smart
{
    /// <summary>
    /// A wrapper class for a type T value. This can be used to explicitly check if 
    /// we are able to create an instance from a located value
    /// </summary>
    /// <typeparam name="T">The type of the wrapped value</typeparam>
    public class VerifiableField<T>
    {
        /// <summary>
        /// Stays false until a caller sets it. Value is meaningful only when this is true.
        /// </summary>
        public bool IsValid;    //< indicates that the Value field is valid (false until a Value is added)
        public T Value;

        public VerifiableField()
        {
            IsValid = false;
        }
    }
}
