/*
 * Gives read-only access to a document held in a DataSet: two nullable DataRows (PIEDS, SEQUENC),
 * the LIGNES and PAIEM tables, piece numbers and settings. Every member can only be read.
 */
using System.Data;

namespace MercatorController;

public interface IBillingEngine
{
    #region DataSet
        DataSet DataSet { get; }
        string Journal { get; }
        string Id { get; }
        DataTable PAIEM { get; }
        long Piece { get; }
        long PieceEstimated { get; }
        DataRow? PIEDS { get; }
        DataTable LIGNES { get; }
        DataRow? SEQUENC { get; }
        int Type { get; }
        string UserName { get; }
        string VarQ { get; }
        int NDecPu { get; }
        string UniqueIdForExtApp { get; }
    #endregion DataSet
}
