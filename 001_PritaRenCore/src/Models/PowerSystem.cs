/*
 * Power source of a model: electric 0, gas or nitro 1.
 */
namespace PritaRen.Core.Models
{
    public enum PowerSystem : int
    {
        Electric = 0,
        GasNitro = 1
    }
}
