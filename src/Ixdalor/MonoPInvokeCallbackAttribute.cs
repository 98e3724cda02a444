/*
 * An attribute that stores the type passed to its constructor.
 */
using System;

namespace Ixdalor
{
	public class MonoPInvokeCallbackAttribute : System.Attribute
	{
		private System.Type type;
		public MonoPInvokeCallbackAttribute( System.Type t )
		{
			type = t;
		}
	}
}
