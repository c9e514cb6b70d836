/// <summary>
/// Base of the game's manager: GetInstance reaches the one instance that Singleton keeps.
/// </summary>
public class BaseGameManager<T> : Singleton<T> where T : BaseGameManager<T>
{
	public static T GetInstance()
	{
		return Instance;
	}
}
