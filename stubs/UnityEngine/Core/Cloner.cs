// Part of the Unity engine stand-in: the copy behind Object.Instantiate and Unity's rules for serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<Type, FieldInfo[]> _serializedFields = new Dictionary<Type, FieldInfo[]>();

		public static Object Clone(Object original, Transform parent, bool worldPositionStays, bool hasPose, Vector3 position, Quaternion rotation)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var sourceGo = original as GameObject ?? (original is Component ? ((Component)original)._gameObject : null);
			if (sourceGo == null)
			{
				var copy = original.CloneShallow();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var clone = CreateTree(sourceGo, map);
			clone.name = sourceGo.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyComponent((Component)pair.Key, (Component)pair.Value, map);

			var t = clone.transform;
			if (hasPose)
			{
				if (parent != null) t.SetParentRaw(parent, false);
				t.position = position;
				t.rotation = rotation;
			}
			else if (parent != null)
			{
				if (worldPositionStays)
				{
					t.localPosition = sourceGo.transform.position;
					t.localRotation = sourceGo.transform.rotation;
				}
				t.SetParentRaw(parent, worldPositionStays);
			}
			else
			{
				t.localPosition = sourceGo.transform.position;
				t.localRotation = sourceGo.transform.rotation;
			}
			Engine.RefreshActive(clone);
			return map[original];
		}

		private static GameObject CreateTree(GameObject source, Dictionary<Object, Object> map)
		{
			var st = source.transform;
			var go = new GameObject(source.name, st.GetType(), false);
			go._activeSelf = source._activeSelf;
			go._activeCached = false;
			go.tag = source.tag;
			go.layer = source.layer;
			go.isStatic = source.isStatic;
			map[source] = go;

			var t = go.transform;
			t._localPosition = st._localPosition;
			t._localRotation = st._localRotation;
			t._localScale = st._localScale;
			var srt = st as RectTransform;
			if (srt != null)
			{
				var rt = (RectTransform)t;
				rt._anchorMin = srt._anchorMin;
				rt._anchorMax = srt._anchorMax;
				rt._pivot = srt._pivot;
				rt._sizeDelta = srt._sizeDelta;
			}
			map[st] = t;

			for (int i = 1; i < source._components.Count; i++)
			{
				var sc = source._components[i];
				var c = (Component)Activator.CreateInstance(sc.GetType(), true);
				c._gameObject = go;
				go._components.Add(c);
				map[sc] = c;
			}

			foreach (var child in st._children)
			{
				var childGo = CreateTree(child._gameObject, map);
				childGo.transform._parent = t;
				t._children.Add(childGo.transform);
			}
			return go;
		}

		private static void CopyComponent(Component source, Component target, Dictionary<Object, Object> map)
		{
			var behaviour = source as Behaviour;
			if (behaviour != null) ((Behaviour)target)._enabled = behaviour._enabled;
			var engineAssembly = typeof(Object).Assembly;
			for (var type = source.GetType(); type != null && !IsEngineBase(type); type = type.BaseType)
			{
				if (type.Assembly == engineAssembly)
				{
					foreach (var f in type.GetFields(FieldFlags))
					{
						if (f.IsLiteral) continue;
						if (!f.IsInitOnly) { f.SetValue(target, CopyEngineValue(f.GetValue(source), map)); continue; }
						var from = f.GetValue(source) as IList;
						var to = f.GetValue(target) as IList;
						if (from == null || to == null || from is Array || ReferenceEquals(from, to)) continue;
						to.Clear();
						foreach (var item in from)
							to.Add(CopyEngineValue(item, map));
					}
				}
				else
				{
					foreach (var f in DeclaredSerializedFields(type))
						f.SetValue(target, CopySerialized(f.GetValue(source), map, 0));
				}
			}
		}

		private static object CopyEngineValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			var o = value as Object;
			if (o != null) return Remap(o, map);
			// An event held by an engine-side component comes back as a fresh, empty instance,
			// unlike Unity's Instantiate, which keeps its persistent listeners.
			if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType(), true);
			var array = value as Array;
			if (array != null && array.Rank == 1)
			{
				var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyEngineValue(array.GetValue(i), map), i);
				return copy;
			}
			if (IsList(value.GetType()))
			{
				var list = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in (IList)value)
					list.Add(CopyEngineValue(item, map));
				return list;
			}
			return value;
		}

		private static object CopySerialized(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			var o = value as Object;
			if (o != null) return Remap(o, map);
			var type = value.GetType();
			if (type.IsValueType || value is string) return value;
			var array = value as Array;
			if (array != null)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopySerialized(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (IsList(type))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value)
					list.Add(CopySerialized(item, map, depth + 1));
				return list;
			}
			if (depth > 10) return null;
			var instance = CreateInstance(type);
			foreach (var f in SerializedFields(type))
				f.SetValue(instance, CopySerialized(f.GetValue(value), map, depth + 1));
			return instance;
		}

		private static Object Remap(Object o, Dictionary<Object, Object> map)
		{
			Object mapped;
			return map.TryGetValue(o, out mapped) ? mapped : o;
		}

		internal static object CreateInstance(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}

		internal static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		private static bool IsEngineBase(Type type)
		{
			return type == typeof(MonoBehaviour) || type == typeof(Behaviour) || type == typeof(Component) || type == typeof(Object)
				|| type == typeof(Transform) || type == typeof(object) || type == typeof(ValueType);
		}

		// Unity's rules: public or [SerializeField] instance fields, not readonly or [NonSerialized], of a serializable type.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			lock (_serializedFields)
			{
				FieldInfo[] fields;
				if (_serializedFields.TryGetValue(type, out fields)) return fields;
				var list = new List<FieldInfo>();
				var chain = new List<Type>();
				for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
					chain.Insert(0, t);
				foreach (var t in chain)
					list.AddRange(DeclaredSerializedFields(t));
				fields = list.ToArray();
				_serializedFields[type] = fields;
				return fields;
			}
		}

		private static IEnumerable<FieldInfo> DeclaredSerializedFields(Type type)
		{
			foreach (var f in type.GetFields(FieldFlags))
			{
				if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
				if (!IsSerializableType(f.FieldType, true)) continue;
				yield return f;
			}
		}

		internal static bool IsSerializableType(Type type, bool allowCollection)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			if (type.IsArray) return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
			if (IsList(type)) return allowCollection && IsSerializableType(type.GetGenericArguments()[0], false);
			if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type)) return false;
			if (type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
			if (type.IsValueType && type.Assembly == typeof(Object).Assembly) return true;
			return type.IsDefined(typeof(SerializableAttribute), false);
		}
	}
}
