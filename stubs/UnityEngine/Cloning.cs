// Stand-in for the engine's Instantiate: copies a GameObject tree with its components field by field,
// pointing references to objects inside the tree at the copies, as the engine does for prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloning
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Dictionary<Object, Object> CloneTree(GameObject source, Transform parent, bool worldPositionStays, Action<Transform> place)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            Engine.Build(() =>
            {
                root = CopyObjects(source, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
                if (parent != null) root.transform.SetParent(parent, worldPositionStays);
                place?.Invoke(root.transform);
            });
            return map;
        }

        static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.active = source.active;
            map[source] = copy;
            if (source.transform is RectTransform) copy.AddComponent(typeof(RectTransform));
            CopyFields(source.transform, copy.transform, map);
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Where(c => !(c is Transform)))
                map[component] = copy.AddComponent(component.GetType());
            foreach (var child in source.transform.children)
                CopyObjects(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal static ScriptableObject CloneAsset(ScriptableObject source)
        {
            var copy = ScriptableObject.CreateInstance(source.GetType());
            CopyFields(source, copy, new Dictionary<Object, Object>());
            copy.name = source.name + "(Clone)";
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != null && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(Fields).Where(f => Serialized(f, from is Object)))
                    field.SetValue(to, Copy(field.GetValue(from), map));
        }

        /// <summary>What the engine keeps when it copies: public or marked fields of scripts, every field of its own types.</summary>
        static bool Serialized(FieldInfo field, bool ownerIsObject)
        {
            if (typeof(Delegate).IsAssignableFrom(field.FieldType)) return false;
            var attributes = field.GetCustomAttributes().Select(a => a.GetType().Name).ToList();
            if (attributes.Contains("OdinSerializeAttribute")) return true;
            if (field.Attributes.HasFlag(FieldAttributes.NotSerialized)) return false;
            if (field.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            if (!ownerIsObject && field.GetCustomAttribute<CompilerGeneratedAttribute>() != null) return true;
            return field.IsPublic || attributes.Contains(nameof(SerializeField));
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: case Delegate _: case Type _: return value;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type == typeof(decimal)) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary) copy[Copy(entry.Key, map)] = Copy(entry.Value, map);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if (type.IsValueType || type.Attributes.HasFlag(TypeAttributes.Serializable))
            {
                if (type.Namespace == "UnityEngine" && type.IsValueType) return value;
                var copy = type.IsValueType ? value
                    : type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
