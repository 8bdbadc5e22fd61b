using PritaRen.Core.Services;

namespace PritaRen.Tests
{
    /// <summary>
    /// The names a new model, drive mode and mix get, as the UI's LocalizedStringService gives them.
    /// </summary>
    internal class TestStrings : ILocalizedStringService
    {
        public string DefaultUsername => "Driver";
        public string DefaultDriveModeName => "Mode";
        public string DefaultModelName => "Car";
        public string DefaultMixName => "Mix";
    }

    /// <summary>
    /// A persistence store that holds nothing: the settings start from their defaults.
    /// </summary>
    internal class TestStore : IPersistenceService
    {
        public bool PopulateInto(string key, object target) => false;
        public void SavePublicValues(string key, object source) { }
    }
}
