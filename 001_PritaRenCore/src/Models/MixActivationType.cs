/*
 * When a mix is active: always 0, by button 1, or by drive mode 2.
 */
namespace PritaRen.Core.Models
{
    public enum MixActivationType : int
    {
        Always = 0,
        Button,
        DriveMode
    }
}
