// MonoMod.Cil replacement on Mono.Cecil: a cursor that edits a Cecil method body, and instruction matchers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;

namespace MonoMod.Cil;

public class ILContext {
    public delegate void Manipulator(ILContext il);
    public readonly MethodDefinition Method;
    public readonly List<Delegate> Delegates = new();
    public ILContext(MethodDefinition method) => Method = method;
    public Collection<Instruction> Instrs => Method.Body.Instructions;
}

public class ILCursor {
    public readonly ILContext Context;
    public int Index;
    public ILCursor(ILContext context) => Context = context;

    public void GotoNext(params Func<Instruction, bool>[] predicates) =>
        Index = Enumerable.Range(Index, Context.Instrs.Count - Index - predicates.Length + 1).First(i => predicates.Select((match, j) => match(Context.Instrs[i + j])).All(matched => matched));

    public void Remove() => Context.Instrs.RemoveAt(Index);
    public void Emit(OpCode opCode) => Context.Instrs.Insert(Index++, Instruction.Create(opCode));

    /// <summary>
    /// Emits a call to T's Invoke without loading the delegate, which MonoMod pushes first.
    /// </summary>
    public void EmitDelegate<T>(T del) where T : Delegate {
        Context.Delegates.Add(del);
        var invoke = Context.Method.Module.ImportReference(typeof(T).GetMethod("Invoke"));
        Context.Instrs.Insert(Index++, Instruction.Create(OpCodes.Call, invoke));
    }
}

public static class InstructionMatchers {
    public static bool MatchLdcR4(this Instruction instr, float value) => instr.OpCode == OpCodes.Ldc_R4 && (float)instr.Operand == value;

    public static bool MatchLdcI4(this Instruction instr, int value) => instr.OpCode.Code switch {
        Code.Ldc_I4 => (int)instr.Operand == value,
        Code.Ldc_I4_S => (sbyte)instr.Operand == value,
        >= Code.Ldc_I4_M1 and <= Code.Ldc_I4_8 => instr.OpCode.Code - Code.Ldc_I4_0 == value,
        _ => false
    };

    /// <summary>
    /// Only ldarg.0 to ldarg.3 match; MonoMod also matches ldarg and ldarg.s.
    /// </summary>
    public static bool MatchLdarg(this Instruction instr, int index) => instr.OpCode.Code - Code.Ldarg_0 == index && instr.OpCode.Code <= Code.Ldarg_3;

    public static bool MatchCall(this Instruction instr, MethodBase method) => instr.OpCode == OpCodes.Call && Calls(instr, method);
    public static bool MatchCallvirt(this Instruction instr, MethodBase method) => instr.OpCode == OpCodes.Callvirt && Calls(instr, method);

    /// <summary>
    /// Compares the name and declaring type only; MonoMod also compares the signature.
    /// </summary>
    static bool Calls(Instruction instr, MethodBase method) =>
        instr.Operand is MethodReference called && called.Name == method.Name && called.DeclaringType.FullName == method.DeclaringType.FullName;
}
