/*
 * Supplies default display names for a user, drive mode, model and mix by reading string resources
 * from the Android Resources passed in. Each property reads its resource anew on every call, and
 * nothing is cached here.
 */
using Android.Content.Res;
using PritaRen.Core.Services;

namespace PritaRen.UI
{
	public class LocalizedStringService : ILocalizedStringService
	{
		Resources _resources;

		public LocalizedStringService(Resources resources)
		{
			_resources = resources;
		}

		public string DefaultUsername
		{
			get 
            {
                return _resources.GetString(Resource.String.DefaultUsername);
            }
		}

        public string DefaultDriveModeName
        {
            get
            {
                return _resources.GetString(Resource.String.DefaultDriveModeName);
            }
        }

		public string DefaultModelName
		{
			get
			{
				return _resources.GetString(Resource.String.DefaultModelName);
			}
		}

		public string DefaultMixName
		{
			get
			{
				return _resources.GetString(Resource.String.DefaultMixName);
			}
		}
		
	}
}
