using UnityEngine;

/// <summary>
/// These are shared tunables. The fields are static but not readonly, so any code can change them
/// at runtime.
/// </summary>
public static class Constants {
    //for the moment I will use all chars which I do not want in the user name
    public static char[] invalidCharacters =
        new char[]{' ','/','\\', '.', ',', '`',';','[',']','-','_','*','&','^','%','$','#','@','!', '~','+','(',')','|','{','}','<','>','?',':','"','='};

    public static int defaultBattleBackgroundId = 20001;
	
	public static float transitionDurationFactor = 2.2f;
	public static float transitionDelayFactor = 1.2f;
	public static Vector3 transitionOffset = new Vector3(70,15,0);
}
