/*
 * Unit for roll-out values, with Inches as 0 and Centimeters as 1.
 */
namespace PritaRen.Core.Models
{
    public enum RollOutDisplay
    {
        Inches = 0,
        Centimeters = 1
    }
}
