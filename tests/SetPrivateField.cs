using System;
using System.Reflection;

namespace CALDEZO.Tests
{
    public static class ObjectExtensions
    {
        /// <summary>Sets a private instance field, searching the base classes too, as the inspector fills serialized fields.</summary>
        public static void SetPrivateField<T>(this object target, T value, string fieldName)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field == null) continue;
                field.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, fieldName);
        }
    }
}
