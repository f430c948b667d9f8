/*
 * Holds counts of six crafting resources and the names of a primary and a secondary weapon, and
 * answers whether one inventory covers another. ContainsRequiredResources and SubtractInventory
 * treat an Inventory as a cost: they compare its six counts field by field against a held
 * inventory and test its weapon names through ContainsWeapon. SubtractInventory clears weapon
 * slots on the player, not the names stored here. Update copies names only from player slots that
 * are non-null.
 */
namespace Blockhead
{
    public class Inventory
    {
        //Properties
        private int wood;
        private int iron;
        private int glass;
        private int plastic;
        private int rubber;
        private int gunpowder;
        private WEAPONNAME primaryWeapon;
        private WEAPONNAME secondaryWeapon;

        /// <summary>
        /// Sums only the six resource counts; weapon names add nothing. With wood 3, iron 2 and the
        /// rest 0, Size is 5.
        /// </summary>
        public int Size { get { return wood + iron + glass + plastic + rubber + gunpowder; } }
        public int Wood { get { return wood; } set { wood = value; } }
        public int Iron { get { return iron; } set { iron = value; } }
        public int Glass { get { return glass; } set { glass = value; } }
        public int Plastic { get { return plastic; } set { plastic = value; } }
        public int Rubber { get { return rubber; } set { rubber = value; } }
        public int Gunpowder { get { return gunpowder; } set { gunpowder = value; } }
        public WEAPONNAME Primary { get { return primaryWeapon; } set { primaryWeapon = value; } }
        public WEAPONNAME Secondary { get { return secondaryWeapon; } set { secondaryWeapon = value; } }

        public Inventory() { }
        public Inventory(int woodReq, int ironReq, int glassReq, int plasticReq, int rubberReq, int gunpowderReq)
        {
            wood = woodReq;
            iron = ironReq;
            glass = glassReq;
            plastic = plasticReq;
            rubber = rubberReq;
            gunpowder = gunpowderReq;
        }

        public Inventory(int woodReq, int ironReq, int glassReq, int plasticReq, int rubberReq, int gunpowderReq, WEAPONNAME primaryWep)
        {
            wood = woodReq;
            iron = ironReq;
            glass = glassReq;
            plastic = plasticReq;
            rubber = rubberReq;
            gunpowder = gunpowderReq;
            Primary = primaryWep;
        }

        public Inventory(int woodReq, int ironReq, int glassReq, int plasticReq, int rubberReq, int gunpowderReq, WEAPONNAME primaryWep, WEAPONNAME secondaryWep)
        {
            wood = woodReq;
            iron = ironReq;
            glass = glassReq;
            plastic = plasticReq;
            rubber = rubberReq;
            gunpowder = gunpowderReq;
            Primary = primaryWep;
            Secondary = secondaryWep;
        }

        /// <summary>
        /// A null slot on the player leaves the previously stored name in place.
        /// </summary>
        public void Update(Player player)
        {
            if(player.activeWeapon != null)
                Primary = player.activeWeapon.weaponName;
            if(player.secondaryWeapon != null)
                Secondary = player.secondaryWeapon.weaponName;
        }

        /// <summary>
        /// Returns true only when every resource count in requiredInv is at most the matching count
        /// in comparingInv and the required weapons are present. If both weapon names are set, both
        /// must be found in comparingInv, in either slot. If only Primary is set, that weapon alone
        /// must be found. If Primary is None, the weapon test passes even when Secondary is set.
        /// Example: required wood 2 and Primary BoltShot with Secondary None, checked against wood
        /// 5 holding BoltShot as Secondary, returns true.
        /// </summary>
        public static bool ContainsRequiredResources(Inventory requiredInv, Inventory comparingInv)
        {

            if(requiredInv.Wood <= comparingInv.Wood && requiredInv.Iron <= comparingInv.Iron && requiredInv.Glass <= comparingInv.Glass && requiredInv.Plastic <= comparingInv.Plastic && requiredInv.Rubber <= comparingInv.Rubber && requiredInv.Gunpowder <= comparingInv.Gunpowder)
            {
                if(requiredInv.primaryWeapon != WEAPONNAME.None && requiredInv.secondaryWeapon != WEAPONNAME.None)
                {
                    if(comparingInv.ContainsWeapon(requiredInv.primaryWeapon) && comparingInv.ContainsWeapon(requiredInv.secondaryWeapon))
                    {
                        return true;
                    }
                    return false;
                }
                if(requiredInv.primaryWeapon != WEAPONNAME.None)
                {
                    if(comparingInv.ContainsWeapon(requiredInv.primaryWeapon))
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Resources are taken all or nothing: if any count in subractingInv exceeds what is held
        /// here, none of the six is reduced. Example: holding wood 4 and iron 1, subtracting wood 2
        /// and iron 2 leaves both unchanged. The weapon step that follows runs either way.
        /// </summary>
        public void SubtractInventory(Inventory subractingInv, Player player)
        {
            if(subractingInv.Wood <= Wood && subractingInv.Iron <= Iron && subractingInv.Glass <= Glass && subractingInv.Plastic <= Plastic && subractingInv.Rubber <= Rubber && subractingInv.Gunpowder <= Gunpowder)
            {
                Wood -= subractingInv.Wood;
                Iron -= subractingInv.Iron;
                Glass -= subractingInv.Glass;
                Plastic -= subractingInv.Plastic;
                Rubber -= subractingInv.Rubber;
                Gunpowder -= subractingInv.Gunpowder;
            }

            // When the cost names two weapons, each player slot is emptied if its weapon matches
            // either name. When it names only Primary, any slot holding that weapon is emptied. A
            // cost with Primary None empties nothing.
            if(subractingInv.Primary != WEAPONNAME.None && subractingInv.Secondary != WEAPONNAME.None)
            {
                if(player.activeWeapon != null && subractingInv.ContainsWeapon(player.activeWeapon.weaponName))
                {
                    player.activeWeapon = null;
                }
                if(player.secondaryWeapon != null && subractingInv.ContainsWeapon(player.secondaryWeapon.weaponName))
                {
                    player.secondaryWeapon = null;
                }
            }
            else if(subractingInv.Primary != WEAPONNAME.None)
            {
                if(player.activeWeapon != null && player.activeWeapon.weaponName == subractingInv.Primary)
                {
                    player.activeWeapon = null;
                }

                if(player.secondaryWeapon != null && player.secondaryWeapon.weaponName == subractingInv.Primary)
                {
                    player.secondaryWeapon = null;
                }
            }
        }

        /// <summary>
        /// Both slots are searched, so it does not matter whether the weapon is stored as Primary
        /// or as Secondary.
        /// </summary>
        public bool ContainsWeapon(WEAPONNAME requiredWeapon)
        {
            if(Primary == requiredWeapon || Secondary == requiredWeapon)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds one unit of the given type. A RESOURCETYPE value outside the six cases leaves the
        /// inventory unchanged.
        /// </summary>
        public void Add(RESOURCETYPE typeOfItem)
        {
            switch(typeOfItem)
            {
                case RESOURCETYPE.Wood:
                    Wood += 1;
                    break;
                case RESOURCETYPE.Iron:
                    Iron += 1;
                    break;
                case RESOURCETYPE.Glass:
                    Glass += 1;
                    break;
                case RESOURCETYPE.Plastic:
                    Plastic += 1;
                    break;
                case RESOURCETYPE.Rubber:
                    Rubber += 1;
                    break;
                case RESOURCETYPE.Gunpowder:
                    Gunpowder += 1;
                    break;
            }
        }
    }
}
