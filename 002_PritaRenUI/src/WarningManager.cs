using Android.Content.Res;
using PritaRen.Core.Services;

namespace PritaRen.UI
{
	/// <summary>
	/// Gives a model warning's text from Android string resources, so it follows the device locale.
	/// </summary>
	public class WarningManager : IWarningManager
	{
		Resources _resources;

		public WarningManager(Resources resources)
		{
			_resources = resources;
		}

		public string GetWarningDescription(EWarning warning)
		{
			switch (warning)
			{
				case EWarning.DuplicateModelMatch:
					return _resources.GetString(Resource.String.warning_duplicate_model_match);
				default:
					return warning.ToString();
			}
		}
	}
}
