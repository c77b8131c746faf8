/*
 * Current main menu screen; defaults to MainScreen, the first enum value.
 */
namespace Fennolix.MainMenu
{
	public class MainMenuModel
	{
		public MainMenuState CurrentState;
		
		public enum MainMenuState
		{
			MainScreen,
			Characters,
			Worlds,
			Settings
		}
	}
}
