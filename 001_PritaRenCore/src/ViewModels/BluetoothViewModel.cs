/*
 * Exposes the base class's static SystemSettings as a public instance property, so a view bound to
 * this instance can reach it.
 */
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.simple_ioc;
using PritaRen.Core.Utils;
using System.Runtime.CompilerServices;

namespace PritaRen.Core.ViewModels
{
    public class BluetoothViewModel : PritaRenViewModel
    {
        public SystemSettings Settings { get { return PritaRenViewModel.Settings; } }
    }
}
