/*
 * Exposes the shared settings and current model as instance properties. Its InitFromBundle,
 * OnViewShowing and OnViewHiding overrides only call the base, so showing or hiding has no effect
 * beyond IsShown tracking.
 */
using MvvmCross.Core.ViewModels;
using PritaRen.Core.Models;

namespace PritaRen.Core.ViewModels
{
    public class SetupLightsViewModel : PritaRenViewModel
    {
        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }
        public Model CurrentModel { get { return Settings.CurrentModel; } }
        protected override void InitFromBundle(IMvxBundle jsosnParams)
        {
            base.InitFromBundle(jsosnParams);
        }

        public override void OnViewShowing()
        {
            base.OnViewShowing();
        }

        public override void OnViewHiding()
        {
            base.OnViewHiding();
        }        
    }
}
