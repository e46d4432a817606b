/*
 * Declares the lookups the inventory screens read: master lists of units, tax codes, items,
 * batches and vehicles, and the open detail lines of purchase and sales orders and challans, each
 * returned as a list task.
 */
namespace zenlaFen.Model
{
    public interface IInventory_Services
    {
        Task<List<M_UOM>> GetUOMList();
        Task<List<M_GST_UQC>> GetUQCList();
        Task<List<M_ITEM_GROUP>> GetItemGroupList(bool WithCode = true, bool lOnlyActive = false);
        Task<List<M_ITEM_COMPANY>> GetItemCompanyList();
        /// <summary>
        /// With the defaults, items are not filtered by group or extra condition, inactive items
        /// are included and names carry their code prefix.
        /// </summary>
        Task<List<M_ITEM>> GetItemList(short itemGroupId = 0, bool WithCode = true, string cWhere = "", bool active = false);
        Task<List<M_TAX>> GetTaxList();
        Task<List<M_VEHICLE>> GetVehicleList();
        Task<List<VItemBatch>> GetItemBatchList(int itemId);

        /// <summary>
        /// In the implementation, a bookID or partyID of zero or below adds no filter for that
        /// field.
        /// </summary>
        Task<List<T_ORDR_DET_VIEW>> GetPurOrderDet(short bookID, short partyID);
        Task<List<T_CHLN_DET_VIEW>> GetPurChallanDet(short bookID, short partyID);
        Task<List<T_ORDR_DET_VIEW>> GetSalOrderDet(short bookID, short partyID);
        Task<List<T_CHLN_DET_VIEW>> GetSalChallanDet(short bookID, short partyID);
        /// <summary>The connection string of the database the lists come from.</summary>
        string GetDBConStr();
    }
}
