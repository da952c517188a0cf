using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

// Test helper. Under Mono the tests run against Mono's WindowsBase, which lacks
// Dispatcher.Invoke(Action) (added in .NET 4.5): every method that calls it fails to compile,
// whatever dispatcher it is given. This writes, beside the tests,
// - a copy of Mono's WindowsBase with that overload added: it runs the callback through
//   Invoke(DispatcherPriority.Send, Delegate), as the overload does on .NET;
// - the PresentationFramework stand-in (tests/PresentationFramework) with WindowsBase's public
//   key, so that it answers the libraries' references to PresentationFramework.
// Usage: MonoWpf <Mono's WindowsBase.dll> <stand-in PresentationFramework.dll> <output folder>
static class Program
{
    static void Main(string[] aArgs)
    {
        var oModule = ModuleDefinition.ReadModule(aArgs[0]);
        var oDispatcher = oModule.Types.First(t => t.FullName == "System.Windows.Threading.Dispatcher");
        var oTarget = oDispatcher.Methods.First(m => m.Name == "Invoke" && m.Parameters.Count == 2
            && m.Parameters[0].ParameterType.Name == "DispatcherPriority" && m.Parameters[1].ParameterType.Name == "Delegate");
        var oInvoke = new MethodDefinition("Invoke", MethodAttributes.Public | MethodAttributes.HideBySig, oModule.TypeSystem.Void);
        oInvoke.Parameters.Add(new ParameterDefinition("callback", ParameterAttributes.None, oModule.ImportReference(typeof(Action))));
        var oIL = oInvoke.Body.GetILProcessor();
        oIL.Emit(OpCodes.Ldarg_0);
        oIL.Emit(OpCodes.Ldc_I4, 10); // DispatcherPriority.Send
        oIL.Emit(OpCodes.Ldarg_1);
        oIL.Emit(OpCodes.Call, oTarget);
        oIL.Emit(OpCodes.Pop);
        oIL.Emit(OpCodes.Ret);
        oDispatcher.Methods.Add(oInvoke);
        oModule.Write(Path.Combine(aArgs[2], "WindowsBase.dll"));

        var oStandIn = AssemblyDefinition.ReadAssembly(aArgs[1]);
        oStandIn.Name.PublicKey = oModule.Assembly.Name.PublicKey;
        oStandIn.Write(Path.Combine(aArgs[2], "PresentationFramework.dll"));
    }
}
