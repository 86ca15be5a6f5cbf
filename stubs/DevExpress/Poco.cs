// Stand-in for DevExpress.Mvvm.POCO (no registry serves DevExpress): ViewModelSource builds, at run
// time, a subclass whose virtual auto-properties raise PropertyChanged and call On<Name>Changed().
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace DevExpress.Mvvm.POCO
{
    public static class ViewModelSource
    {
        private static readonly ConcurrentDictionary<Type, Type> Types = new ConcurrentDictionary<Type, Type>();
        private static readonly ModuleBuilder Module = AssemblyBuilder
            .DefineDynamicAssembly(new AssemblyName("DevExpress.Mvvm.POCO.Generated"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("DevExpress.Mvvm.POCO.Generated");

        /// <summary>Only a parameterless constructor call, as in () => new LoginViewModel().</summary>
        public static T Create<T>(Expression<Func<T>> constructorExpression) where T : class
        {
            // The expression is never run, and the type is built through its parameterless
            // constructor, whereas DevExpress honors a constructor call with arguments.
            return (T)Create(typeof(T));
        }

        public static object Create(Type viewModelType)
        {
            return Activator.CreateInstance(Types.GetOrAdd(viewModelType, BuildType));
        }

        private static Type BuildType(Type baseType)
        {
            lock (Module)
            {
                TypeBuilder type = Module.DefineType(baseType.FullName + "_" + Guid.NewGuid().ToString("N"),
                    TypeAttributes.Public | TypeAttributes.Class, baseType);
                type.DefineDefaultConstructor(MethodAttributes.Public);
                MethodInfo raise = typeof(ViewModelBase).GetMethod("RaisePropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic,
                    null, new[] { typeof(string) }, null);
                MethodInfo equals = typeof(object).GetMethod("Equals", BindingFlags.Static | BindingFlags.Public);
                // Only properties are rewritten, so no commands are generated for public methods
                // as DevExpress does.
                foreach (PropertyInfo property in baseType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    MethodInfo getter = property.GetGetMethod();
                    MethodInfo setter = property.GetSetMethod(true);
                    if (getter == null || setter == null || !getter.IsVirtual || getter.IsFinal || setter.IsPrivate || setter.IsAssembly || setter.IsFamilyAndAssembly
                        || !getter.IsDefined(typeof(CompilerGeneratedAttribute), false))
                    {
                        continue;
                    }
                    // Only a parameterless On<Name>Changed is found, whereas DevExpress also calls
                    // one taking the old value, and an On<Name>Changing.
                    MethodInfo changed = baseType.GetMethod("On" + property.Name + "Changed",
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    MethodBuilder set = type.DefineMethod(setter.Name,
                        (setter.Attributes & MethodAttributes.MemberAccessMask) | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.SpecialName,
                        typeof(void), new[] { property.PropertyType });
                    ILGenerator il = set.GetILGenerator();
                    Label done = il.DefineLabel();
                    // if (Equals(base.P, value)) return; base.P = value; RaisePropertyChanged("P"); OnPChanged();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Call, getter);
                    il.Emit(OpCodes.Box, property.PropertyType);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Box, property.PropertyType);
                    il.Emit(OpCodes.Call, equals);
                    il.Emit(OpCodes.Brtrue, done);
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Call, setter);
                    // A base type not derived from ViewModelBase raises no PropertyChanged here,
                    // whereas DevExpress makes any POCO class implement INotifyPropertyChanged.
                    if (raise != null && typeof(ViewModelBase).IsAssignableFrom(baseType))
                    {
                        il.Emit(OpCodes.Ldarg_0);
                        il.Emit(OpCodes.Ldstr, property.Name);
                        il.Emit(OpCodes.Call, raise);
                    }
                    if (changed != null && (changed.IsPublic || changed.IsFamily || changed.IsFamilyOrAssembly))
                    {
                        il.Emit(OpCodes.Ldarg_0);
                        il.Emit(OpCodes.Call, changed);
                    }
                    il.MarkLabel(done);
                    il.Emit(OpCodes.Ret);
                    type.DefineMethodOverride(set, setter);
                }
                return type.CreateTypeInfo().AsType();
            }
        }
    }

    public static class POCOViewModelExtensions
    {
        /// <summary>A view model's own services (falling back to the default container); for any other object the default container's.</summary>
        public static T GetService<T>(this object viewModel) where T : class
        {
            var owner = viewModel as ViewModelBase;
            return owner != null ? owner.ServiceContainer.GetService<T>() : ServiceContainer.Default.GetService<T>();
        }
    }
}
