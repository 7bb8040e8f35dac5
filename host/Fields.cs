// Sets serialized fields by name, as the engine's scene loader would from a scene file.
using System;
using System.Collections;
using System.Reflection;

namespace Host
{
	public static class Fields
	{
		// Sets the named field (private ones of base classes too, and the backing field of an
		// auto-property); a list or array value is copied into the field's collection type.
		public static T Set<T>(this T target, string field, object value)
		{
			FieldInfo f = Find(target.GetType(), field);
			if (f == null)
			{
				throw new ArgumentException(target.GetType().Name + " has no field " + field);
			}
			f.SetValue(target, Convert(value, f.FieldType));
			return target;
		}

		public static T Get<T>(object target, string field)
		{
			return (T)Find(target.GetType(), field).GetValue(target);
		}

		private static FieldInfo Find(Type type, string field)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				FieldInfo f = t.GetField(field, flags) ?? t.GetField("<" + field + ">k__BackingField", flags);
				if (f != null)
				{
					return f;
				}
			}
			return null;
		}

		private static object Convert(object value, Type type)
		{
			if (value is IEnumerable items && !(value is string) && !type.IsInstanceOfType(value))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(element));
				foreach (object item in items)
				{
					list.Add(item);
				}
				if (!type.IsArray)
				{
					return list;
				}
				Array array = Array.CreateInstance(element, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			return value;
		}
	}
}
