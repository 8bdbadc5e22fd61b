/*
 * Loads view models by resolving them from the IoC container, where App registers them as lazy
 * singletons, so each type's single instance is reused and rerun through the lifecycle.
 */
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using System;

namespace PritaRen.Core
{
    public class SingletonViewModelLocator : MvxDefaultViewModelLocator
    {
        public override IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState)
        {
            var vm = (IMvxViewModel)Mvx.Resolve(viewModelType);
            RunViewModelLifecycle(vm, parameterValues, savedState);
            return vm;
        }

    }
}
