// Stand-in for HOTween's ABSTweenPlugin (Holoville.HOTween.Plugins.Core): reads and writes the named field or property of a tween's target.
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
	public abstract class ABSTweenPlugin
	{
		object target;
		PropertyInfo property;
		FieldInfo field;
		protected object endValue;

		internal static ABSTweenPlugin For(object target, string propName, object endValue)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			PropertyInfo property = target.GetType().GetProperty(propName, flags);
			FieldInfo field = property == null ? target.GetType().GetField(propName, flags) : null;
			Type type = property != null ? property.PropertyType : field != null ? field.FieldType : null;
			ABSTweenPlugin plugin = null;
			if (type == typeof(float))
			{
				plugin = new PlugFloat();
			}
			else if (type == typeof(Vector3))
			{
				plugin = new PlugVector3();
			}
			if (plugin == null)
			{
				Debug.LogWarning("HOTween: " + target.GetType().Name + "." + propName + " can't be tweened");
				return null;
			}
			plugin.target = target;
			plugin.property = property;
			plugin.field = field;
			plugin.endValue = endValue;
			return plugin;
		}

		protected object GetMember()
		{
			return property != null ? property.GetValue(target, null) : field.GetValue(target);
		}

		protected void SetMember(object value)
		{
			if (property != null)
			{
				property.SetValue(target, value, null);
			}
			else
			{
				field.SetValue(target, value);
			}
		}

		// Takes the start value, when the tween first moves.
		internal abstract void Startup();

		// Sets the value at the eased fraction t of the way (0 = start, 1 = end).
		internal abstract void SetValue(float t);
	}
}
