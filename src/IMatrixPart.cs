/*
 * Parts with a settable MatrixId that place themselves from an IInstanceSave.
 */
using GALMEZA.Game.SaveLoadModule;


public interface IMatrixPart
{
    int MatrixId { get; set; }
    void Place(IInstanceSave save, bool addToSave);
}
