/*
 * Gives the mappings screen bindable access to the shared system settings and their current model;
 * it holds no state or logic of its own.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using PritaRen.Core.Models;
using PritaRen.Core.Services;

namespace PritaRen.Core.ViewModels
{
    public class SetupMappingsViewModel : PritaRenViewModel
    {
        // <View commands and properties>

        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }
        public Model CurrentModel {	get	{ return Settings.CurrentModel; } }

        // </View commands and properties>

    }
}
