/*
 * Root save object; its constructor creates empty character and world-info lists and settings, but
 * leaves CurrentCharacter and CurrentWorld null until something assigns them.
 */
using System.Collections.Generic;

namespace Fennolix.SavingSystem
{
    public class SaveHolderData
    {
        public List<Character> Characters;
        public List<WorldInfo> WorldsInfo;        
        public Character CurrentCharacter;
        public World CurrentWorld;
        public SettingsSaveData Settings;

        public SaveHolderData()
        {
            Characters = new List<Character>();
            WorldsInfo = new List<WorldInfo>();
            Settings = new SettingsSaveData();
        }
    }
}
