// Stand-in for the Unity engine: the copy that Object.Instantiate makes of a GameObject tree. Like Unity's
// serializer it copies the serialized fields (public or [SerializeField], not [NonSerialized]; every field
// of the stand-in's own components) and points references inside the copied tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

		internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, true);
			copy.m_Active = source.m_Active;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.isStatic = source.isStatic;
			map[source] = copy;
			Transform sourceTransform = source.transform;
			if (sourceTransform is RectTransform)
			{
				copy.transform.ToRectTransform();
			}
			map[sourceTransform] = copy.transform;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
				{
					continue;
				}
				Component componentCopy = GameObject.CreateComponent(c.GetType(), copy);
				copy.m_Components.Add(componentCopy);
				map[c] = componentCopy;
			}
			foreach (Transform child in sourceTransform.m_Children)
			{
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.m_Parent = copy.transform;
				copy.transform.m_Children.Add(childCopy.transform);
			}
			return copy;
		}

		internal static void RemapFields(Dictionary<Object, Object> map)
		{
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
		}

		private static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> fields;
			if (s_Fields.TryGetValue(type, out fields))
			{
				return fields;
			}
			fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == s_EngineAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						continue;
					}
					if (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
					{
						fields.Add(f);
					}
				}
			}
			s_Fields[type] = fields;
			return fields;
		}

		private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
			{
				object value;
				if (TryCopyValue(f.GetValue(source), f.FieldType, map, out value))
				{
					f.SetValue(target, value);
				}
			}
		}

		private static bool TryCopyValue(object value, Type declared, Dictionary<Object, Object> map, out object copy)
		{
			copy = value;
			// A null field stays null in the copy, while Unity's serializer gives a null field of
			// a [Serializable] class a new default instance.
			if (value == null)
			{
				return !declared.IsValueType;
			}
			Type type = value.GetType();
			// Any struct is copied whole, even one without [Serializable], which Unity's
			// serializer skips, and Object references inside a struct keep pointing at the source
			// tree.
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
			{
				return true;
			}
			Object unityObject = value as Object;
			if (unityObject != null || value is Object)
			{
				Object mapped;
				if (map.TryGetValue((Object)value, out mapped))
				{
					copy = mapped;
				}
				return true;
			}
			if (type.IsArray)
			{
				Array source = (Array)value;
				Type elementType = type.GetElementType();
				Array array = Array.CreateInstance(elementType, source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object element;
					if (TryCopyValue(source.GetValue(i), elementType, map, out element))
					{
						array.SetValue(element, i);
					}
				}
				copy = array;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type elementType = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object element;
					if (TryCopyValue(item, elementType, map, out element))
					{
						list.Add(element);
					}
				}
				copy = list;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType)
			{
				ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor == null)
				{
					return false;
				}
				copy = ctor.Invoke(null);
				CopyFields(value, copy, map);
				return true;
			}
			return false;
		}
	}
}
