using System;

namespace GalmeVel.AsingBuffs
{
    /// <summary>
    /// The unlimited-energy state that EnergyController keeps and writes to its parameter when
    /// needSave is set: the end of the bought period, or energy unlimited for good.
    /// </summary>
    public class UnlimEnergyDataEntry
    {
        public DateTime finishDate;
        public bool isMaxUnlimNow;
        public bool needSave;
    }
}
