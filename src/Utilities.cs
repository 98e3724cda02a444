/*
 * Static helpers with no shared state: text validation against a character list, a name-format
 * regex and a profanity filter; placement of the SocialService balance button; debug line drawing;
 * number formatting; truncation; an Android installed-package check; and, in VersionUtility,
 * dotted version comparison.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using Ixdalor;

public class Utilities
{
	public enum NumFormat
	{
		Coma,
		Dot,
		Period
	}
	
	public enum RoundMethod
	{
		Normal,
		Floor,
		Ceiling
	}
	
	/// <summary>
	/// Returns false as soon as text contains any character from Constants.invalidCharacters; empty
	/// text gives true.
	/// </summary>
	public static bool AllCharactersValid(string text)
	{
		bool result = true;
		foreach (char c in Constants.invalidCharacters) 
		{
			if (text.Contains(c.ToString()))
			{
				result = false;
				break;
			}
		}
		return result;
	}
	
	public static Regex GetRegularExpression(int min, int max)
	{
		// A leading letter followed by letters or digits, total length min to max: (3, 8) yields
		// ^[a-zA-Z][a-zA-Z0-9]{2,7}$.
		return new Regex("^[a-zA-Z][a-zA-Z0-9]{" + (min - 1) + "," + (max - 1) + "}$");
	}
	
	public static bool checkProfaneWords(string text)
	{
		bool result = false;
		
		// Each pattern lets a letter repeat and lets non-letter, non-space characters sit between
		// letters; none is anchored, and matching is case-sensitive, so only lowercase letters
		// match.
		string[] regexs = new string[]
		{
			"f+[^a-zA-Z\\s]*u+[^a-zA-Z\\s]*[ck]*[^a-zA-Z\\s]*[ck]+",
			"w+[^a-zA-Z\\s]*a+[^a-zA-Z\\s]*n+[^a-zA-Z\\s]*[ck]+",
			"d+[^a-zA-Z\\s]*i+[^a-zA-Z\\s]*c+[^a-zA-Z\\s]*[ck]+",
			"[ck]+[^a-zA-Z\\s]*o+[^a-zA-Z\\s]*[ck]+[^a-zA-Z\\s]*[ck]+",
			"p+[^a-zA-Z\\s]*e+[^a-zA-Z\\s]*n+[^a-zA-Z\\s]*i+[^a-zA-Z\\s]*s+",
			"[ck]+[^a-zA-Z\\s]*r+[^a-zA-Z\\s]*a+[^a-zA-Z\\s]*p+",
			"s+[^a-zA-Z\\s]*h+[^a-zA-Z\\s]*i+[^a-zA-Z\\s]*[tz]+",
			"p+[^a-zA-Z\\s]*i+[^a-zA-Z\\s]*s+[^a-zA-Z\\s]*s+",
			"s+[^a-zA-Z\\s]*[ck]+[^a-zA-Z\\s]*e+[^a-zA-Z\\s]*e+[^a-zA-Z\\s]*t+",
			"b+[^a-zA-Z\\s]*i+[^a-zA-Z\\s]*t+[^a-zA-Z\\s]*c+[^a-zA-Z\\s]*h+",
			"t+[^a-zA-Z\\s]*i+[^a-zA-Z\\s]*t+[^a-zA-Z\\s]*s+",
			"t+[^a-zA-Z\\s]*i+[^a-zA-Z\\s]*t+[^a-zA-Z\\s]*t+[^a-zA-Z\\s]*i+[^a-zA-Z\\s]*e+[^a-zA-Z\\s]*s+",
			"(?<=[\\s])v+[^a-zA-Z\\s]*a+[^a-zA-Z\\s]*g+(i+[^a-zA-Z\\s]*n+[^a-zA-Z\\s]*a+|\\s)",
			"p+[^a-zA-Z\\s]*u+[^a-zA-Z\\s]*s+[^a-zA-Z\\s]*s+[^a-zA-Z\\s]*[yie]+",
			"[kc]+[^a-zA-Z\\s]*u+[^a-zA-Z\\s]*n+[^a-zA-Z\\s]*t+",
			"t+[^a-zA-Z\\s]*w+[^a-zA-Z\\s]*a+[^a-zA-Z\\s]*t+",
			"[ck]+[^a-zA-Z\\s]*l+[^a-zA-Z\\s]*i+[^a-zA-Z\\s]*t+",
			"a+[^a-zA-Z\\s]*s+[^a-zA-Z\\s]*s+",
			"[ck]+[^a-zA-Z\\s]*u+[^a-zA-Z\\s]*m+"
		};

		foreach (string regex in regexs)
		{
			// Once result is true, the || skips IsMatch for the remaining patterns.
			result = result || Regex.IsMatch (text, regex);
		}
		
		return result;
    }

	#region balance button
	public static void ShowMobageBalanceButton()
	{
		int x = 0;
		int y = 0;

		// Top-left button a fifth of the screen wide and a third of that high: on a 1080-wide
		// screen h is 72 and w 216.
		int h = Mathf.RoundToInt(Screen.width * 0.2f / 3);
		int w = h * 3;

		Log.Debug(" Screen.width: " + Screen.width);
		Log.Debug(" Screen.height: " + Screen.height);
		Log.Debug(" width: " + w);
		Log.Debug(" height: " + h);

		Ixdalor.SocialService.showBalanceButton (
			x, y, w, h, 
			delegate(Ixdalor.SimpleAPIStatus status, Ixdalor.Error error ) {
				if( status != Ixdalor.SimpleAPIStatus.Success )
				{
					Log.Error ("Mobage.SocialService.showBalanceButton failed: " + error.description);
				}
			});
	}
	
	/// <summary>
	/// Shows the mobage balance button.
	/// </summary>
	/// <param name='camera'>
	/// Camera to use as context for determine where to put the balance button
	/// </param>
	/// <param name='balanceUpperLeft'>
	/// Position of the worldobject that contains a tk2dSlicedSprite that will serve as the label of the balance button, sliced at its
	/// upper-left corner
	/// </param>
	/// <param name='balanceLowerRight'>
	/// Position of the worldobject that contains a tk2dSlicedSprite that will serve as the label of the balance button, sliced at its
	/// lower-right corner
	/// </param>
	public static void ShowMobageBalanceButton(Camera camera, Transform balanceUpperLeft, Transform balanceLowerRight)
	{
		Vector3 upperLeftScreen = camera.WorldToScreenPoint(balanceUpperLeft.position);
		Vector3 lowerRightScreen = camera.WorldToScreenPoint(balanceLowerRight.position);
		
		// WorldToScreenPoint measures y up from the bottom, so subtracting from Screen.height
		// gives a top-left origin. With height 800 and corners at (100,700) and (300,650),
		// position is (100,100) and size (200,50).
		Vector2 coord = new Vector2(upperLeftScreen.x, Screen.height - upperLeftScreen.y);
		Vector2 size = new Vector2(lowerRightScreen.x - upperLeftScreen.x, upperLeftScreen.y - lowerRightScreen.y);
		
		// The log prints height before width.
		Log.Debug("balance coords x:{0} y:{1} h:{2} w:{3}", coord.x, coord.y, size.y, size.x);
		Ixdalor.SocialService.showBalanceButton(
			Mathf.RoundToInt(coord.x), 
			Mathf.RoundToInt(coord.y), 
			Mathf.RoundToInt(size.x), 
			Mathf.RoundToInt(size.y), 
			delegate(Ixdalor.SimpleAPIStatus status, Ixdalor.Error error ) {
				if( status != Ixdalor.SimpleAPIStatus.Success )
				{
					Log.Error ("Mobage.SocialService.showBalanceButton failed: " + error.description);
				}
			});
	}
	
	public static void HideBalanceButton()
	{
		Log.Debug("Utilities.HideBalanceButton");
		Ixdalor.SocialService.hideBalanceButton ();
	}
	#endregion

	#region drawing
	// Draw a 3D Rect with given points
	public static void DrawRect(Vector3 X, Vector3 Y, Vector3 W, Vector3 Z)
	{
		// Lines last three seconds and skip depth testing, so geometry does not hide them.
		Debug.DrawLine(X, Y, Color.red, 3f, false);
		Debug.DrawLine(Y, W, Color.yellow, 3f, false);
		Debug.DrawLine(W, Z, Color.blue, 3f, false);
		Debug.DrawLine(Z, X, Color.green, 3f, false);
	}

	// Helper function to check if any of their vectors is negative
	private static bool VectorIsNegative(Vector3 vec)
	{
		// Only y is examined; x and z never make this return true.
		if (vec.y < 0.0f)
		{
			return true;
		}			
		return false;
	}
	#endregion

	public static string ParseToNumericFormat(float value, NumFormat format)
	{
		// In the Coma and Dot cases, values of 999 or less keep this plain ToString form.
		string finalValue = value.ToString();
		
		switch (format)
		{
		case NumFormat.Coma:
			if(value > 999)
			{
				// The comma in "0,00" is a group separator and no decimals are shown: 1234 gives
				// "1,234" under a culture that groups with commas.
				finalValue = decimal.Parse(value.ToString()).ToString("0,00");
			}
			break;
		
		case NumFormat.Dot:
			if(value > 999)
			{
				// Two fixed decimals and no grouping: 1234 gives "1234.00" where the decimal
				// separator is a dot.
				finalValue = decimal.Parse(value.ToString()).ToString("0.00");
			}
			break;
			
		case NumFormat.Period:
			// Treats value as hundredths at every size: 1999 becomes "$19.99".
			finalValue = decimal.Parse((value / 100.0f).ToString()).ToString("$0.00");
			break;
		}
		
		return finalValue;
	}

	public static string TruncateString(string s, int length, bool addEllipsis = false)
	{
		if (s.Length <= length)
		{
			return s;
		}
		// ("abcdef", 3, true) returns "abc...", so the result can be three characters longer than
		// length.
		return s.Substring(0, length) + ((addEllipsis) ? "..." : string.Empty);
	}

	public static bool CheckPackageAppIsPresent(string package)
	{
		// Reaches the current activity's PackageManager over JNI, so this needs an Android player.
		AndroidJavaClass up             = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject> ("currentActivity"); 
		AndroidJavaObject PackageManager  = currentActivity.Call<AndroidJavaObject> ("getPackageManager");
		AndroidJavaObject appList         = PackageManager.Call<AndroidJavaObject> ("getInstalledPackages", 0);
		
		int num = appList.Call<int> ("size");
		for (int i = 0; i < num; i++) 
		{
			AndroidJavaObject appInfo = appList.Call<AndroidJavaObject> ("get", i);
			string packageNew = appInfo.Get<string>("packageName");
			// Returns on the first installed package whose name compares equal.
			if (packageNew.CompareTo(package) == 0)
			{
				return true;
			}
		}
		
		return false;
	}
}


public static class VersionUtility
{
	/// <summary>
	/// Compares dot-separated integers left to right and returns 1, -1 or 0. A missing part counts
	/// as zero, so "1.2" equals "1.2.0", "1.10" beats "1.9", and "1.2" is below "1.2.1". A part
	/// that is not an integer makes int.Parse throw.
	/// </summary>
	public static int CompareVersions(string versionA, string versionB)
	{
		string[] numsA = versionA.Split('.');
		string[] numsB = versionB.Split('.');

		for (int i = 0; i < Mathf.Max(numsA.Length, numsB.Length); i++)
		{
			if (i < numsA.Length)
			{
				if (i < numsB.Length)
				{
					int a = int.Parse(numsA[i]);
					int b = int.Parse(numsB[i]);

					if (a > b)
					{
						return 1;
					}
					else if (a < b)
					{
						return -1;
					}
					else if (a == b)
					{
						continue;
					}
				}
				else if (int.Parse(numsA[i]) != 0)
				{
					return 1;
				}
			}
			else if (int.Parse(numsB[i]) != 0)
			{
				return -1;
			}
		}

		return 0;
	}
}
