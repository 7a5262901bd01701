/*
 * Replaces the bodies of six members of InheritableValue<T> with short hand-built IL, for each
 * closed type listed in Specializations. TargetMethods yields, per type, the constructor, the
 * CanValueBeOverridden and HasValueChangedSubscriptions getters, and Register, Unregister and
 * CallValueChanged. Harmony runs Transpiler once for each of them, and Transpiler picks the new
 * body by method name. The new bodies share one piece of state, the m_ValueChangedListeners
 * delegate field. Register and Unregister write it, the getter and CallValueChanged read it, and
 * null means no listeners.
 */
using EditorFramework.Sidebar;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using EoCPlugin;
using LSFrameworkPlugin;
using MoonGlasses.Utils;
using System.Windows.Media;

namespace MoonGlasses.Patches.Performance
{
    [HarmonyPatch]
    [HarmonyPatchCategory("FrameworkClassInit_0")]
    public static class InheritableValuePatch
    {
        [HarmonyTargetMethods]
        private static IEnumerable<MethodBase> TargetMethods()
        {
            // Each closed type contributes six targets, so the 37 entries in Specializations yield
            // 222 methods.
            Type[] types = Specializations;

            for (int i = 0; i < types.Length; i++)
            {
                Type S = types[i];

                yield return AccessTools.Constructor(S);
                // nameof on InheritableValue<bool> only supplies the member name, which is then
                // looked up on the current type S.
                yield return AccessTools.PropertyGetter(S, nameof(InheritableValue<bool>.CanValueBeOverridden));
                yield return AccessTools.PropertyGetter(S, nameof(InheritableValue<bool>.HasValueChangedSubscriptions));
                yield return AccessTools.Method(S, nameof(InheritableValue<bool>.Register));
                yield return AccessTools.Method(S, nameof(InheritableValue<bool>.Unregister));
                yield return AccessTools.Method(S, nameof(InheritableValue<bool>.CallValueChanged));
            }
        }

        /// <summary>
        /// Discards the incoming instructions and returns a whole new body chosen by method.Name;
        /// the ILGenerator is used only to define the labels the two branching bodies jump to.
        /// </summary>
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> _, ILGenerator generator, MethodBase method)
        {
            // InheritableValue subscribed events may not necessarily match the base definition but still
            // inherit System.Action<object, object>. Using method group conversion, the compiler 
            // generates a new type for this action implementation that still matches the Action type
            // generic type arguments. We must find this type here.
            var listenersField = AccessTools.Field(method.DeclaringType, nameof(InheritableValue<bool>.m_ValueChangedListeners));
            // Called only in the CallValueChanged case, to choose the delegate type whose Invoke
            // is called on the listeners field.
            Func<Type> GetValueChangedType = () =>
            {
                var S = method.DeclaringType?.GenericTypeArguments[0];
                var mgType = typeof(Action<,>).MakeGenericType(S, S);
                var baseType = typeof(Action<object, object>);
                // Action<object, object> is chosen only when an Action<S, S> can be assigned to
                // it, as when S is object. For S = int, variance does not apply to value types, so
                // Action<int, int> is used.
                return baseType.IsAssignableFrom(mgType) ? baseType : mgType;
            };

            switch (method.Name)
            {
                // The constructor body shrinks to a call of object's constructor on this. The
                // original constructor's statements, including any field initialisers compiled
                // into it, no longer run, so fields such as the listeners field start at their
                // defaults.
                case ".ctor":
                    return new[]
                    {
                        new CodeInstruction(OpCodes.Ldarg_0),
                        new CodeInstruction(OpCodes.Call, AccessTools.Constructor(typeof(object)))
                    };
                // Returns true when m_CanOverrideDelegate is null; otherwise it jumps to the label
                // and returns what the stored Func<bool> returns.
                case $"get_{nameof(InheritableValue<bool>.CanValueBeOverridden)}":
                    return new[]
                    {
                        new CodeInstruction(OpCodes.Ldarg_0),
                        new CodeInstruction(OpCodes.Ldfld, AccessTools.Field(method.DeclaringType, "m_CanOverrideDelegate")),
                        TranspilerUtils.BranchTruthy(generator, out var label),
                        new CodeInstruction(OpCodes.Ldc_I4_1),
                        new CodeInstruction(OpCodes.Ret),
                        new CodeInstruction(OpCodes.Ldarg_0).WithLabels(label),
                        new CodeInstruction(OpCodes.Ldfld, AccessTools.Field(method.DeclaringType, "m_CanOverrideDelegate")),
                        new CodeInstruction(OpCodes.Callvirt, AccessTools.Method(typeof(Func<bool>), "Invoke")),
                        new CodeInstruction(OpCodes.Ret),
                    };
                // Stores Delegate.Combine(field, listener) back into the field. Combine returns
                // the listener itself when the field is null, so the first registration needs no
                // special case, and a listener registered twice is called twice.
                case nameof(InheritableValue<bool>.Register):
                    return new[]
                    {
                        new CodeInstruction(OpCodes.Ldarg_0),
                        new CodeInstruction(OpCodes.Ldarg_0),
                        new CodeInstruction(OpCodes.Ldfld, listenersField),
                        new CodeInstruction(OpCodes.Ldarg_1),
                        new CodeInstruction(
                            OpCodes.Call,
                            AccessTools.Method(
                                typeof(Delegate),
                                nameof(Delegate.Combine),
                                new[] { typeof(Delegate), typeof(Delegate) })
                        ),
                        new CodeInstruction(OpCodes.Stfld, listenersField),
                    };
                // Delegate.Remove drops the last matching occurrence of the listener and leaves
                // the list unchanged if the listener is absent. Once the final listener is removed
                // it yields null.
                case nameof(InheritableValue<bool>.Unregister):
                    return new[]
                    {
                        new CodeInstruction(OpCodes.Ldarg_0),
                        new CodeInstruction(OpCodes.Ldarg_0),
                        new CodeInstruction(OpCodes.Ldfld, listenersField),
                        new CodeInstruction(OpCodes.Ldarg_1),
                        new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(Delegate), nameof(Delegate.Remove))),
                        new CodeInstruction(OpCodes.Stfld, listenersField)
                    };
                // A null listeners field branches straight to the final ret. Otherwise the
                // combined delegate is invoked with both arguments, which calls the listeners in
                // registration order.
                case nameof(InheritableValue<bool>.CallValueChanged):
                    return new[]
                    {
                        new CodeInstruction(OpCodes.Ldarg_0),
                        new CodeInstruction(OpCodes.Ldfld, listenersField),
                        TranspilerUtils.BranchFalsy(generator, out var endLabel),
                        new CodeInstruction(OpCodes.Ldarg_0),
                        new CodeInstruction(OpCodes.Ldfld, listenersField),
                        new CodeInstruction(OpCodes.Ldarg_1),
                        new CodeInstruction(OpCodes.Ldarg_2),
                        new CodeInstruction(
                            OpCodes.Callvirt,
                            AccessTools.Method(
                                GetValueChangedType(),
                                "Invoke")
                        ),
                        new CodeInstruction(OpCodes.Ret).WithLabels(endLabel),
                    };
                // cgt.un comparing the field reference against null pushes 1 for a non-null field
                // and 0 for null, so any registered listener makes the getter true.
                case $"get_{nameof(InheritableValue<bool>.HasValueChangedSubscriptions)}":
                    return new[]
                    {
                        new CodeInstruction(OpCodes.Ldarg_0),
                        new CodeInstruction(OpCodes.Ldfld, listenersField),
                        new CodeInstruction(OpCodes.Ldnull),
                        new CodeInstruction(OpCodes.Cgt_Un),
                    };
            }
            // Reached only for a name that matches none of the cases above; TargetMethods yields
            // just the six handled members.
            throw new Exception("Unknown method name " + method.Name);
        }

        /// <summary>
        /// Each closed InheritableValue&lt;T&gt; listed here gets all six members replaced; a T
        /// left out keeps its original code.
        /// </summary>
        private static Type[] Specializations =
        [
            typeof(InheritableValue<bool>),
            typeof(InheritableValue<int>),
            typeof(InheritableValue<float>),
            typeof(InheritableValue<short>),
            typeof(InheritableValue<System.Guid>),
            typeof(InheritableValue<uint>),
            typeof(InheritableValue<char>),
            typeof(InheritableValue<Color>),
            typeof(InheritableValue<EBookType>),
            typeof(InheritableValue<ECharacterState>),
            typeof(InheritableValue<ECinematicArenaFlags>),
            typeof(InheritableValue<EInventoryType>),
            typeof(InheritableValue<EItemGravityType>),
            typeof(InheritableValue<EMLevelTemplateType>),
            typeof(InheritableValue<EObscuredState>),
            typeof(InheritableValue<ERotateMode>),
            typeof(InheritableValue<ESurfaceCategory>),
            typeof(InheritableValue<ESurfaceType>),
            typeof(InheritableValue<ETooltip>),
            typeof(InheritableValue<ETradableType>),
            typeof(InheritableValue<ETrajectoryType>),
            typeof(InheritableValue<EVelocityMode>),
            typeof(InheritableValue<EFogVolumeLayer>),
            typeof(InheritableValue<EFogVolumeShape>),
            typeof(InheritableValue<ELightChannelFlags>),
            typeof(InheritableValue<ELightChannelValue>),
            typeof(InheritableValue<ELightDirectionAttenuationFunction>),
            typeof(InheritableValue<ELightProbeCaptureType>),
            typeof(InheritableValue<ELightProbeShape>),
            typeof(InheritableValue<ELightProbeType>),
            typeof(InheritableValue<ELightType>),
            typeof(InheritableValue<ERenderChannel>),
            typeof(InheritableValue<EShootThroughType>),
            typeof(InheritableValue<ETriggerPhysicsType>),
            typeof(InheritableValue<ETriggerType>),
            typeof(InheritableValue<MMaterialType>),
            typeof(InheritableValue<MSoundObjectIndex>),
        ];
    }
}
