using System;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

// Test helper. Mono's WindowsBase lacks Dispatcher.Invoke(Action) (added in .NET 4.5), so under
// Mono every method that calls it fails to compile, whatever dispatcher it is given. This writes a
// copy of Mono's WindowsBase, with that overload added, beside the tests: it runs the callback on
// the dispatcher's thread through Invoke(DispatcherPriority.Send, Delegate), as the overload does
// on .NET.
// Usage: MonoWindowsBase <Mono's WindowsBase.dll> <output WindowsBase.dll>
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
        oModule.Write(aArgs[1]);
    }
}
