namespace PritaRen.Core.Services
{
    /// <summary>
    /// Published through IMessageService when the settings have been written.
    /// </summary>
    public class SettingsPersistedMessage
    {
    }
}
