/// <summary>
/// Declares no fields or behavior; its constructor takes no arguments and does nothing.
/// </summary>
public class UserMapLevel
{


    public UserMapLevel()
	{
    }




}
