/*
 * Builds delegates that return a by-reference slot for a pointer-typed field, so the caller can
 * read or replace the pointer stored in an object. Each public overload resolves the field with
 * HarmonyLib and then calls GetDM. GetDM validates the field type and emits a dynamic method that
 * loads the instance, casts it when needed and returns the field's address. The generated method
 * is then bound to the matching PointerFieldRef delegate.
 */
using System;
using System.Reflection;
using MonoMod.Utils;

namespace MoonGlasses.Utils;

public static class SnagTools
{
    public static PointerFieldRef<TField> PointerFieldRefAccess<TField>(Type type, string fieldName)
        where TField : unmanaged =>
        PointerFieldRefAccess<TField>(type, HarmonyLib.AccessToolsExtensions.Field(type, fieldName));

    public static PointerFieldRef<TType, TField> PointerFieldRefAccess<TType, TField>(string fieldName)
        where TField : unmanaged =>
        PointerFieldRefAccess<TType, TField>(HarmonyLib.AccessToolsExtensions.Field(typeof(TType), fieldName));

    private static DynamicMethodDefinition GetDM<TField>(Type type, FieldInfo fieldInfo, Type parameterType) where TField : unmanaged
    {
        ValidatePointerFieldType<TField>(fieldInfo);

        var dynamicMethodDefinition = new DynamicMethodDefinition(
            $"__refget_{type.Name}_ptr_fi_{fieldInfo.Name}",
            typeof(TField).MakePointerType().MakeByRefType(),
            [parameterType]);
        var ilGenerator = dynamicMethodDefinition.GetILGenerator();
        ilGenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
        // The untyped overload passes object as the parameter type, so the instance must be cast
        // to the declaring type before ldflda. With a typed parameter, the cast is skipped.
        if (parameterType != type)
            ilGenerator.Emit(System.Reflection.Emit.OpCodes.Castclass, type);
        ilGenerator.Emit(System.Reflection.Emit.OpCodes.Ldflda, fieldInfo);
        ilGenerator.Emit(System.Reflection.Emit.OpCodes.Ret);
        return dynamicMethodDefinition;
    }

    public static PointerFieldRef<TType, TField> PointerFieldRefAccess<TType, TField>(FieldInfo fieldInfo)
        where TField : unmanaged =>
        (PointerFieldRef<TType, TField>)GetDM<TField>(typeof(TType), fieldInfo, typeof(TType)).Generate()
            .CreateDelegate(typeof(PointerFieldRef<TType, TField>));

    public static PointerFieldRef<TField> PointerFieldRefAccess<TField>(Type type, FieldInfo fieldInfo)
        where TField : unmanaged =>
        (PointerFieldRef<TField>)GetDM<TField>(type, fieldInfo, typeof(object)).Generate()
            .CreateDelegate(typeof(PointerFieldRef<TField>));

    private static void ValidatePointerFieldType<TField>(FieldInfo fieldInfo)
    {
        var sourceType = typeof(TField).MakePointerType();
        var targetType = fieldInfo.FieldType;
        // The field must be exactly TField* or assignable to it; for example, TField int accepts
        // an int* field. Any other field type throws before any IL is emitted.
        if (sourceType == targetType || sourceType.IsAssignableFrom(targetType))
            return;
        throw new ArgumentException(
            "PointerFieldRefAccess return type must be assignable from FieldType for reference types");
    }
}
