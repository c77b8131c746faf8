/*
 * Saved state of one character: identity, gold, health, hunger points and oxygen, plus inventory
 * and equipment, both created empty so repositories can add cells without null checks.
 */
namespace Fennolix.SavingSystem
{
    public class Character
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Gold { get; set; }
        public int Hp { get; set; }
        public int HnP { get; set; }
        public int Oxygen { get; set; }
        public InventorySaveData Inventory { get; set; }
        public EquipmentSaveData Equipment { get; set; }

        public Character()
        {
            Inventory = new InventorySaveData();
            Equipment = new EquipmentSaveData();
        }
    }
}
