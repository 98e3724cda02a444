using System;

/* Class must be in the non-Namespace'd root included by Mono magic */
public class MonoPInvokeCallbackAttribute : System.Attribute
{
	private System.Type type;
	/// <summary>
	/// t is the delegate type of the callback this attribute marks.
	/// </summary>
	public MonoPInvokeCallbackAttribute( System.Type t )
	{
		type = t;
	}
}
