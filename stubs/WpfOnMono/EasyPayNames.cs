/*
 * Stand-in (with WpfOnMono.cs) for the WPF members EasyPay's LY sign-in (NationUserAccount.LYAutoLoginAsync)
 * names in a method that must run without a window: Application.Current / MainWindow (no
 * application: null), WindowInteropHelper(window).Handle (zero) and MessageBox.Show(text) (shows
 * nothing). Mono compiles a method whole, so these names must resolve even where the code does not
 * reach them; nothing of WPF runs.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace WpfOnMono
{
    public static partial class StandIn
    {
        static partial void DefineMembers(ModuleBuilder module)
        {
            var window = module.GetType("System.Windows.Window");
            var application = module.DefineType("System.Windows.Application", TypeAttributes.Public | TypeAttributes.Class);
            ReturnsDefault(application.DefineMethod("get_Current", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, application, Type.EmptyTypes));
            ReturnsDefault(application.DefineMethod("get_MainWindow", MethodAttributes.Public | MethodAttributes.SpecialName, window, Type.EmptyTypes));
            application.CreateType();

            var helper = module.DefineType("System.Windows.Interop.WindowInteropHelper", TypeAttributes.Public | TypeAttributes.Class);
            var il = helper.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { window }).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
            il.Emit(OpCodes.Ret);
            ReturnsDefault(helper.DefineMethod("get_Handle", MethodAttributes.Public | MethodAttributes.SpecialName, typeof(IntPtr), Type.EmptyTypes));
            helper.CreateType();

            var result = module.DefineEnum("System.Windows.MessageBoxResult", TypeAttributes.Public, typeof(int)).CreateType();
            var box = module.DefineType("System.Windows.MessageBox", TypeAttributes.Public | TypeAttributes.Class);
            ReturnsDefault(box.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, result, new[] { typeof(string) }));
            box.CreateType();
        }

        private static void ReturnsDefault(MethodBuilder method)
        {
            var il = method.GetILGenerator();
            if (method.ReturnType == typeof(IntPtr))
            {
                il.Emit(OpCodes.Ldc_I4_0);
                il.Emit(OpCodes.Conv_I);
            }
            else if (method.ReturnType.IsEnum)
            {
                il.Emit(OpCodes.Ldc_I4_0);
            }
            else
            {
                il.Emit(OpCodes.Ldnull);
            }
            il.Emit(OpCodes.Ret);
        }
    }
}
