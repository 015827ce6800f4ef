/*
 * Scans an assembly for pairs that can be registered automatically. A pair is a public,
 * non-abstract class with at most one public constructor that implements exactly one interface
 * named "I" plus the class name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace KsTuning
{
    /// <summary>
    /// Immutable pair of a service interface and the class that implements it.
    /// </summary>
    public class InterfaceImpl 
    {
        public InterfaceImpl(Type @interface, Type implementation)
        {
            Interface = @interface;
            Implementation = implementation;
        }

        public Type Interface { get; }
        public Type Implementation { get;}
    }

    public static class OneToOneImplFinder
    {
        //assemblyのクラスにおいて命名規則「I変数名=変数名」に一致するもの一覧を取得する
        public static IEnumerable<InterfaceImpl> GetOneToOneInterfaceToImpl(Assembly assembly)
        {
            // The IsAbstract test also drops interfaces and static classes. The constructor count
            // allows zero or one public constructors.
            var types = assembly.GetExportedTypes()
                .Where(t => !t.IsAbstract)

                //SimpleInjectorはコンストラクタが複数あると登録に失敗するため回避。
                //（特にConnectionSettingsVMで失敗してたっぽい）
                .Where(t => t.GetConstructors().Count(c => c.IsPublic) < 2);

            // SingleOrDefault throws if a class implements two interfaces with the same matching
            // name. For example, class AxisModel implementing IAxisModel yields (IAxisModel,
            // AxisModel).
            var interfaceImpls = types.Select(t => new InterfaceImpl(
                    @interface: t.GetInterfaces().SingleOrDefault(i => i.Name == "I" + t.Name),
                    implementation: t));

            // Classes with no matching interface get a null Interface and are dropped here. The
            // query runs lazily, when the caller enumerates it.
            return interfaceImpls.Where(a => a.Interface != null);
        }
    }
}
