namespace PritaRen.Core.Constants.PritaRen
{
    /// <summary>
    /// Imported by the main screen; the sounds themselves are named by AlertSound.
    /// </summary>
    public static class SoundConstants
    {
    }
}
