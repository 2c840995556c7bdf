// Stand-in for Netcode for GameObjects' IL post-processor (the code Unity weaves into RPC methods at build time): every
// method marked [Rpc], [ServerRpc] or [ClientRpc] in a NetworkBehaviour gets a prologue that hands its arguments to
// NetworkBehaviour.__sendRpc, which sends the call to the peers it targets; the body then runs only where the call is
// meant to run (the stand-in calls the method again, through reflection, on the receiving side).
// Usage: NetcodeCodeGen <assembly.dll> <file listing the referenced assemblies, one a line>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public static class RpcRewriter
{
    const string NetworkBehaviour = "Unity.Netcode.NetworkBehaviour";
    const string SendRpc = "__sendRpc";
    static readonly string[] RpcAttributes = { "Unity.Netcode.RpcAttribute", "Unity.Netcode.ServerRpcAttribute", "Unity.Netcode.ClientRpcAttribute" };

    public static int Main(string[] args)
    {
        var assemblyPath = args[0];
        var resolver = new DefaultAssemblyResolver();
        foreach (var directory in File.ReadAllLines(args[1]).Where(l => l.Length > 0).Select(Path.GetDirectoryName).Distinct())
            resolver.AddSearchDirectory(directory);
        resolver.AddSearchDirectory(Path.GetDirectoryName(Path.GetFullPath(assemblyPath)));
        var hasSymbols = File.Exists(Path.ChangeExtension(assemblyPath, ".pdb"));
        int rewritten;
        using (var assembly = AssemblyDefinition.ReadAssembly(assemblyPath,
                   new ReaderParameters { AssemblyResolver = resolver, ReadWrite = true, ReadSymbols = hasSymbols }))
        {
            var module = assembly.MainModule;
            var stubs = module.AssemblyReferences.FirstOrDefault(r => r.Name == "Stubs");
            if (stubs == null)
                return 0;
            var sendRpc = new MethodReference(SendRpc, module.TypeSystem.Boolean, new TypeReference("Unity.Netcode", "NetworkBehaviour", module, stubs)) { HasThis = true };
            sendRpc.Parameters.Add(new ParameterDefinition(module.TypeSystem.String));
            sendRpc.Parameters.Add(new ParameterDefinition(new ArrayType(module.TypeSystem.Object)));
            rewritten = 0;
            foreach (var type in module.GetTypes().Where(IsNetworkBehaviour))
                foreach (var method in type.Methods.Where(m => m.HasBody && m.CustomAttributes.Any(a => RpcAttributes.Contains(a.AttributeType.FullName))))
                    if (Rewrite(module, method, sendRpc))
                        rewritten++;
            if (rewritten > 0)
                assembly.Write(new WriterParameters { WriteSymbols = hasSymbols });
        }
        Console.WriteLine($"NetcodeCodeGen: {rewritten} RPC methods rewritten in {Path.GetFileName(assemblyPath)}");
        return 0;
    }

    static bool IsNetworkBehaviour(TypeDefinition type)
    {
        for (var baseType = type.BaseType; baseType != null;)
        {
            if (baseType.FullName == NetworkBehaviour)
                return true;
            TypeDefinition definition;
            try
            {
                definition = (baseType is GenericInstanceType generic ? generic.ElementType : baseType).Resolve();
            }
            catch (AssemblyResolutionException)
            {
                return false;
            }
            baseType = definition?.BaseType;
        }
        return false;
    }

    /// <summary>
    /// Puts `if (this.__sendRpc("Name/N", new object[] { args })) return;` before the body (once: a method whose first
    /// call already is that one is left as it is).
    /// </summary>
    static bool Rewrite(ModuleDefinition module, MethodDefinition method, MethodReference sendRpc)
    {
        var body = method.Body;
        if (body.Instructions.Take(8 + 6 * method.Parameters.Count).Any(i => i.OpCode == OpCodes.Call && i.Operand is MethodReference m && m.Name == SendRpc))
            return false;
        body.SimplifyMacros();
        var il = body.GetILProcessor();
        var first = body.Instructions[0];
        var prologue = new List<Instruction>
        {
            il.Create(OpCodes.Ldarg_0),
            il.Create(OpCodes.Ldstr, $"{method.Name}/{method.Parameters.Count}"),
            il.Create(OpCodes.Ldc_I4, method.Parameters.Count),
            il.Create(OpCodes.Newarr, module.TypeSystem.Object)
        };
        foreach (var parameter in method.Parameters)
        {
            prologue.Add(il.Create(OpCodes.Dup));
            prologue.Add(il.Create(OpCodes.Ldc_I4, parameter.Index));
            prologue.Add(il.Create(OpCodes.Ldarg, parameter));
            var parameterType = parameter.ParameterType;
            if (parameterType is ByReferenceType byReference)
            {
                parameterType = byReference.ElementType;
                prologue.Add(il.Create(OpCodes.Ldobj, parameterType));
            }
            if (parameterType.IsValueType || parameterType.IsGenericParameter)
                prologue.Add(il.Create(OpCodes.Box, parameterType));
            prologue.Add(il.Create(OpCodes.Stelem_Ref));
        }
        prologue.Add(il.Create(OpCodes.Call, sendRpc));
        prologue.Add(il.Create(OpCodes.Brfalse, first));
        prologue.Add(il.Create(OpCodes.Ret));
        foreach (var instruction in prologue)
            il.InsertBefore(first, instruction);
        body.OptimizeMacros();
        return true;
    }
}
