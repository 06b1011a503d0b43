/*
 * Stand-in for WPF's PresentationFramework and PresentationCore under Mono, which has no WPF. A class
 * whose field is of a WPF type (AccountManager keeps the QR window's owner, a System.Windows.Window;
 * TorlaVex.AccountPay's AccountHelper a System.Windows.Media.ImageSource, EasyPay's purchase page a BitmapImage) cannot
 * even load there, so its non-window jobs could not run. Install() answers Mono's request for
 * PresentationFramework or PresentationCore with an assembly that holds only the bare type names
 * such fields name; nothing of WPF runs, and any window path still fails. On .NET Framework it does
 * nothing.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace WpfOnMono
{
    public static partial class StandIn
    {
        private static readonly string[] typeNames = { "System.Windows.Window", "System.Windows.Controls.WebBrowser", "System.Windows.Media.ImageSource", "System.Windows.Media.Imaging.BitmapImage" };
        private static Assembly standIn;

        public static void Install()
        {
            if (Type.GetType("Mono.Runtime") == null || standIn != null)
            {
                return;
            }
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("WpfOnMono.PresentationFramework"), AssemblyBuilderAccess.Run);
            var module = builder.DefineDynamicModule("WpfOnMono.PresentationFramework");
            foreach (var name in typeNames)
            {
                module.DefineType(name, TypeAttributes.Public | TypeAttributes.Class).CreateType();
            }
            DefineMembers(module);
            standIn = builder;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                new AssemblyName(args.Name).Name == "PresentationFramework" || new AssemblyName(args.Name).Name == "PresentationCore" ? standIn : null;
        }

        static partial void DefineMembers(ModuleBuilder module);
    }
}
