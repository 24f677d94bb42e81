// Kind of workbench; compared as a byte with CraftPivot.WorkbenchType (0 = none needed), in the order of the bench item ids (96-99).
namespace GameItems {
    public enum Workbench : byte
    {
        None = 0,
        WorkTable = 1,
        CookingFire = 2,
        StoneCutter = 3,
        Smithy = 4
    }
}
