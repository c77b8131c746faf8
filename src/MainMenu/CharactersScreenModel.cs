/*
 * Holds the id of the character awaiting removal confirmation, or null.
 */
namespace Fennolix.MainMenu
{
	public class CharactersScreenModel
	{
		public string CurrentPopupCharacterId;
	}
}
