/*
 * Static log helpers that add a tag to each message and print it through Unity, but only while
 * LoggingEnabled is true.
 */
using UnityEngine;

namespace Ixdalor
{
public class IxdalorLogger : MonoBehaviour 
{
	public static bool LoggingEnabled = true;
	public static void log(System.Object obj)
	{
		if(LoggingEnabled)
        {
            print("MBUnityLogger[Log]: " + obj);
        }
	}
	public static void exceptionLog(System.Object obj)
	{
		if(LoggingEnabled)
			print("MBUnityLogger[GameException]: " + obj);
	}
}
}
