/*
 * Holds the nested DeviceType enum, the kinds of device a DeviceView can be marked with.
 */
namespace Fennolix.BuildSystem
{
    public class DeviceModel
    {
        public enum DeviceType
        {
            Smelter,
            Well,
            Anvil,
            Vehicle,
            Workshop,
            Cauldron,
            Campfire,
            SmallGoldSack
        }
    }
}
