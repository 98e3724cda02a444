// Stand-in for the engine's reload of the scripts' domain at each new play: the scripts' static fields start again
// from the values they had when first read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Domain
	{
		static List<KeyValuePair<FieldInfo, object>> initial;

		// The first call notes every static field of the scripts (the assemblies built against the engine); each later
		// call puts those values back, with a new collection of the noted one's first contents where one was noted.
		internal static void Reload()
		{
			if (initial == null)
			{
				initial = new List<KeyValuePair<FieldInfo, object>>();
				string engine = typeof(Domain).Assembly.GetName().Name;
				foreach (Assembly scripts in AppDomain.CurrentDomain.GetAssemblies())
					if (scripts.GetReferencedAssemblies().Any(r => r.Name == engine))
						foreach (Type t in scripts.GetTypes())
							if (!t.ContainsGenericParameters)
								foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
									if (!f.IsLiteral && !f.IsInitOnly)
										initial.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
				return;
			}
			foreach (KeyValuePair<FieldInfo, object> field in initial)
			{
				field.Key.SetValue(null, Copy(field.Value));
			}
		}

		// A collection (not an array) is copied by its constructor from a collection, so the scripts fill a copy.
		static object Copy(object value)
		{
			return value is ICollection && !(value is Array) ? Activator.CreateInstance(value.GetType(), value) : value;
		}
	}
}
