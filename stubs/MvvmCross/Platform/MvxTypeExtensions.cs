// Stand-in for MvvmCross 5 (MvvmCross.Platform.IoC): registering an assembly's creatable types.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Platform.IoC
{
    public class MvxTypeMapping
    {
        public Type ServiceType { get; set; }
        public Type ImplementationType { get; set; }
    }

    public static class MvxTypeExtensions
    {
        /// <summary>Concrete classes of the assembly with a public constructor.</summary>
        public static IEnumerable<Type> CreatableTypes(this System.Reflection.Assembly assembly)
        {
            return assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters
                                                  && t.GetConstructors().Length > 0);
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix)
        {
            return types.Where(t => t.Name.EndsWith(suffix, StringComparison.Ordinal));
        }

        public static IEnumerable<MvxTypeMapping> AsTypes(this IEnumerable<Type> types)
        {
            return types.Select(t => new MvxTypeMapping { ServiceType = t, ImplementationType = t });
        }

        public static void RegisterAsLazySingleton(this IEnumerable<MvxTypeMapping> mappings)
        {
            foreach (var mapping in mappings)
            {
                var implementation = mapping.ImplementationType;
                Mvx.RegisterSingleton(mapping.ServiceType, () => Mvx.IocConstruct(implementation));
            }
        }
    }
}
