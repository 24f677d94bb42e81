// A drop item with its chance (0..1).
using System;

namespace GameItems {
    [Serializable]
    public struct PairInvenyoryRecordRate
    {
        public Game.DataBase.InventoryRecord record;
        public float rate;
    }
}
