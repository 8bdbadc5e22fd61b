/*
 * Defines a callback through which a custom keyboard passes entered text.
 */
namespace PritaRen.UI.Common
{
    public interface ICustomKeyboardDataPass
    {
        void OnDataPass(string data);
    }
}
