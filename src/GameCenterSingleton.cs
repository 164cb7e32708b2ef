/// <summary>
/// The Game Center session of the iOS build; the android build only asks that it exists.
/// </summary>
public class GameCenterSingleton
{
	private static GameCenterSingleton instance;

	public static GameCenterSingleton Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameCenterSingleton();
			}
			return instance;
		}
	}
}
