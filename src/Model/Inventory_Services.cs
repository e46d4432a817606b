/*
 * Reads inventory master data and transaction detail lines from a SQL database through the one
 * injected ISqlDataAccess. Each method builds a complete SQL string, hands it to LoadDataAsync
 * with an empty parameter object, and returns that task without awaiting it. Optional filters are
 * added to the query text itself. The instance keeps no state but the data access object, so the
 * methods are independent and can be called in any order. Master lists join lookup tables to add
 * display names, and the detail methods join header, item and unit tables and build a readable
 * document number for each line.
 */
using DataAccessLib;
using valbemexBlazor.Controls;
namespace zenlaFen.Model
{
    public class Inventory_Services : IInventory_Services
    {
        private readonly ISqlDataAccess _db;
        /// <summary>
        /// The supplied data access object carries every query and provides the connection string
        /// that GetDBConStr reports.
        /// </summary>
        public Inventory_Services(ISqlDataAccess db)
        {
            _db = db;
        }

        public Task<List<M_UOM>> GetUOMList()
        {
            // The unit table is joined to itself to fetch the parent unit's name, and unit types
            // are read from the shared standard list under the UNIT_TYPE list name. Rows with
            // IS_ACTIVE 1 sort ahead of 0, then by code.
            string strSQL = "SELECT u.[ID], u.[U_CODE], u.[U_NAME], u.[P_UNIT_ID], u.[P_UNIT_QTY], u.[U_TYPE_ID], u.[UQC_ID], u.[NO_OF_DECIMAL], u.[IS_ACTIVE], " +
                " pu.U_NAME AS P_UNIT_NAME, ut.STD_VALUE AS U_TYPE_NAME, (uqc.UQC_CODE+'-'+uqc.QUANTITY_NAME) CODE_NAME " +
                " FROM @YEAR.[M_UOM] u " +
                " LEFT JOIN @YEAR.[M_UOM] AS pu ON u.P_UNIT_ID = pu.ID " +
                " LEFT JOIN @YEAR.[M_GST_UQC] AS uqc ON u.UQC_ID = uqc.ID " +
                " LEFT JOIN @YEAR.[M_STD_LIST] AS ut ON u.U_TYPE_ID = ut.STD_ID AND ut.LIST_NAME = 'UNIT_TYPE'" +
                " ORDER BY u.IS_ACTIVE DESC, u.[U_CODE]";

            return _db.LoadDataAsync<M_UOM>(strSQL, new { });

        }
        public Task<List<M_GST_UQC>> GetUQCList()
        {
            // CODE_NAME joins code and quantity name with a hyphen, the same text GetUOMList shows
            // for a unit's UQC.
            string strSQL = "SELECT ID, (UQC_CODE+'-'+QUANTITY_NAME) CODE_NAME, UQC_CODE, QUANTITY_NAME, QUANTITY_TYPE FROM @YEAR.M_GST_UQC u ORDER BY u.[UQC_CODE]";
            return _db.LoadDataAsync<M_GST_UQC>(strSQL, new { });
        }

        public Task<List<M_ITEM_GROUP>> GetItemGroupList(bool WithCode = true, bool lOnlyActive = false)
        {
            string code_name = "ig.[ITEM_GROUP]";
            // In SQL Server a NULL code makes the concatenation NULL, so ISNULL drops the prefix.
            // For example, code 'RM  ' and group 'Steel' give 'RM-Steel', while a NULL code gives
            // 'Steel'.
            if (WithCode)
                code_name = "(ISNULL(RTRIM(ig.[GROUP_CODE]) + '-','') + ig.[ITEM_GROUP])";

            // The display text is aliased back as ITEM_GROUP, so the same property holds either
            // the plain name or the code-prefixed one.
            string strSQL = "SELECT ig.[ID], ig.[GROUP_CODE], " + code_name + " AS [ITEM_GROUP], ig.USE_AS, ig.[P_ITEM_GROUP_ID], ig.[HSN_CODE], ig.[IS_ACTIVE], ua.STD_VALUE AS USE_AS_NAME, " +
                " ipg.[ITEM_GROUP] AS [P_ITEM_GROUP] " +
                " FROM @YEAR.[M_ITEM_GROUP] ig " +
                " LEFT JOIN @YEAR.M_ITEM_GROUP AS ipg ON ig.[P_ITEM_GROUP_ID] = ipg.[ID] " +
                " LEFT JOIN @YEAR.[M_STD_LIST] AS ua ON ig.USE_AS = ua.STD_ID AND ua.LIST_NAME = 'ITEM_USE_AS' " +
                (lOnlyActive ? " WHERE ig.IS_ACTIVE = 1 " : "") +
                " ORDER BY ig.IS_ACTIVE DESC, ig.[ITEM_GROUP]";

            return _db.LoadDataAsync<M_ITEM_GROUP>(strSQL, new { });

        }
        public Task<List<M_ITEM_COMPANY>> GetItemCompanyList()
        {
            string strSQL = "SELECT * FROM @YEAR.[M_ITEM_COMPANY] ORDER BY [COMP_NAME]";
            return _db.LoadDataAsync<M_ITEM_COMPANY>(strSQL, new { });
        }
        public Task<List<M_ITEM>> GetItemList(short itemGroupId = 0, bool WithCode = true, string cWhere = "", bool active = false)
        {
            // The 1=1 seed lets every later condition start with AND; cWhere is appended as given,
            // so it must begin with its own connector, such as " AND ...".
            string strWhere = " WHERE 1=1 ";
            if (!AllExtension.isEmpty(cWhere))
                strWhere += cWhere;
            if (active)
                strWhere += " AND i.IS_ACTIVE = 1";
            // Only one group ID is placed in the IN list.
            if (!AllExtension.isEmpty(itemGroupId))
                strWhere += $" AND i.[GROUP_ID] IN ({itemGroupId})";
            // When no condition was appended, the clause is dropped. For example, an empty cWhere,
            // active false and an empty group ID leave the seed unchanged, so the query has no
            // WHERE.
            if (strWhere == " WHERE 1=1 ")
                strWhere = "";

            string code_name = "i.[ITEM_NAME]";
            if (WithCode)
                code_name = "(ISNULL(RTRIM(i.[ITEM_CODE]) + '-','') + i.[ITEM_NAME])";

            // The group is always shown code-prefixed, even when WithCode is false. U_TYPE_ID
            // comes from the item's unit row.
            string strSQL = "SELECT i.[ID], i.[ITEM_CODE], " + code_name + " AS [ITEM_NAME], i.[GROUP_ID],i.[UNIT_ID], um.U_TYPE_ID, i.[SUPPLY_TYPE],i.[HSN_CODE],i.[BUY_RATE],i.[MRP_RATE] " +
                " ,i.[SALE_RATE],i.[MIN_QTY], i.[MAX_QTY], i.[AUTO_QTY2], i.[ADD_PER],i.[LESS_PER],i.[TAX1_ID], " +
                " i.[TAX1_PER], i.[TAX2_ID],i.[TAX2_PER] ,i.[TAX3_ID],i.[TAX3_PER],i.[TAX4_ID],i.[TAX4_PER],i.[TAX5_ID],i.[TAX5_PER], " +
                " (ISNULL(ig.GROUP_CODE + '-','') + ig.ITEM_GROUP) AS ITEM_GROUP, icmp.COMP_NAME AS ITEM_COMPANY " +
                " FROM @YEAR.[M_ITEM] i " +
                " LEFT JOIN @YEAR.M_ITEM_GROUP AS ig ON i.[GROUP_ID] = ig.[ID] " +
                " LEFT JOIN @YEAR.M_UOM AS um ON i.[UNIT_ID] = um.[ID] " +
                " LEFT JOIN @YEAR.M_ITEM_COMPANY AS icmp ON i.[ITEM_COMP_ID] = icmp.[ID]" +
                strWhere +
                " ORDER BY i.IS_ACTIVE DESC, i.[ITEM_NAME]";
            return _db.LoadDataAsync<M_ITEM>(strSQL, new { });

        }
        public Task<List<M_TAX>> GetTaxList()
        {
            // Taxes are ordered by their first rate component.
            string strSQL = "SELECT * FROM @YEAR.[M_TAX] t ORDER BY t.[TAX1_PER]";
            return _db.LoadDataAsync<M_TAX>(strSQL, new { });
        }
        public Task<List<M_VEHICLE>> GetVehicleList()
        {
            // The standard list supplies the vehicle type name, and the account table is joined
            // twice, once for the transport and once for the driver.
            string strSQL = "SELECT V.*, VT.STD_VALUE V_TYPE, TR.ACC_NAME AS TRANSPORT_NAME, DR.ACC_NAME AS DRIVER_NAME " +
                " FROM @YEAR.[M_VEHICLE] V " +
                " LEFT JOIN @YEAR.M_STD_LIST VT ON V.VEHICLE_TYPE = VT.STD_ID AND VT.LIST_NAME = 'VEHICLE_TYPE'" +
                " LEFT JOIN @YEAR.M_ACCOUNT TR ON V.TRANSPORT_ID = TR.ID " +
                " LEFT JOIN @YEAR.M_ACCOUNT DR ON V.DRIVER_ID = DR.ID ";

            return _db.LoadDataAsync<M_VEHICLE>(strSQL, new { });
        }
        public Task<List<VItemBatch>> GetItemBatchList(int itemId)
        {
            // Batches come back with the earliest expiry date first.
            string strSQL = $"SELECT ITEM_ID, ITEM_BATCH_NO, ITEM_SERIAL_NO, MFG_DATE, EXP_DATE, ITEM_COMP_ID FROM @YEAR.[M_ITEM_STK_DET] isd WHERE ITEM_ID = {itemId} ORDER BY EXP_DATE";
            return _db.LoadDataAsync<VItemBatch>(strSQL, new { });
        }

        public Task<List<T_ORDR_DET_VIEW>> GetPurOrderDet(short bookID, short partyID)
        {
            // Only active detail lines are listed; bookID and partyID narrow the result only when
            // above zero, and for purchases the party is matched against the header's supplier.
            string strWhere = "WHERE D.IS_ACTIVE = 1";
            if (bookID > 0)
                strWhere += $" AND M.BOOK_ID = {bookID}";
            if (partyID > 0)
                strWhere += $" AND M.SUPPLIER_ID = {partyID}";

            // ORDER_NO reads as prefix, number and line serial, for example 'P-12 (3)', or '12
            // (3)' when TRANS_CHR is NULL. The header's ID is returned as ORDER_ID.
            string strSQL = "SELECT D.ID, (ISNULL(M.TRANS_CHR + '-','') + RTRIM(M.TRANS_NO) + ' (' + RTRIM(D.SR_NO) + ')') ORDER_NO, M.TRANS_DATE AS ORDER_DATE, " +
                " IT.ITEM_NAME, D.QTY1, D.QTY2, D.QTY3, D.RATE, UM.U_NAME RATE_ON_NAME, D.RATE_ON, D.AMOUNT, D.ITEM_BATCH_NO, D.ITEM_SERIAL_NO, " +
                " D.MFG_DATE, D.EXP_DATE, D.ITEM_COMP_ID, D.ADD_PER, D.ADD_AMT, D.LESS_PER, D.LESS_AMT, D.TAX1_PER, D.TAX1_AMT, " +
                " D.TAX2_PER, D.TAX2_AMT, D.TAX3_PER, D.TAX3_AMT, D.TAX4_PER, D.TAX4_AMT, D.TAX5_PER, D.TAX5_AMT, D.NET_AMOUNT, D.ITEM_GRP_ID, " +
                " D.ITEM_ID, D.PUR_ORDR_ID ORDER_ID " +
                " FROM @YEAR.[T_PUR_ORDR_DET] D " +
                " LEFT JOIN @YEAR.[T_PUR_ORDR] M ON D.PUR_ORDR_ID = M.ID " +
                " LEFT JOIN @YEAR.M_ITEM IT ON D.ITEM_ID = IT.ID " +
                " LEFT JOIN @YEAR.M_UOM UM ON D.RATE_ON = UM.ID " +
                strWhere +
                " ORDER BY M.TRANS_DATE, D.ID";

            return _db.LoadDataAsync<T_ORDR_DET_VIEW>(strSQL, new { });
        }

        public Task<List<T_CHLN_DET_VIEW>> GetPurChallanDet(short bookID, short partyID)
        {
            // PBD.ID IS NULL, paired with the left join to bill detail lines, keeps only challan
            // lines that no purchase bill line points to.
            string strWhere = "WHERE D.IS_ACTIVE = 1 AND PBD.ID IS NULL ";
            if (bookID > 0)
                strWhere += $" AND M.BOOK_ID = {bookID}";
            if (partyID > 0)
                strWhere += $" AND M.SUPPLIER_ID = {partyID}";

            // Apart from the bill join, the query has the same shape as GetPurOrderDet, with
            // challan tables and names in place of order ones.
            string strSQL = "SELECT D.ID, (ISNULL(M.TRANS_CHR + '-','') + RTRIM(M.TRANS_NO) + ' (' + RTRIM(D.SR_NO) + ')') CHALLAN_NO, M.TRANS_DATE AS CHALLAN_DATE, " +
                " IT.ITEM_NAME, D.QTY1, D.QTY2, D.QTY3, D.RATE, UM.U_NAME RATE_ON_NAME, D.RATE_ON, D.AMOUNT, D.ITEM_BATCH_NO, D.ITEM_SERIAL_NO, " +
                " D.MFG_DATE, D.EXP_DATE, D.ITEM_COMP_ID, D.ADD_PER, D.ADD_AMT, D.LESS_PER, D.LESS_AMT, D.TAX1_PER, D.TAX1_AMT, " +
                " D.TAX2_PER, D.TAX2_AMT, D.TAX3_PER, D.TAX3_AMT, D.TAX4_PER, D.TAX4_AMT, D.TAX5_PER, D.TAX5_AMT, D.NET_AMOUNT, D.ITEM_GRP_ID, " +
                " D.ITEM_ID, D.PUR_CHLN_ID CHALLAN_ID " +
                " FROM @YEAR.[T_PUR_CHLN_DET] D " +
                " LEFT JOIN @YEAR.[T_PUR_CHLN] M ON D.PUR_CHLN_ID = M.ID " +
                " LEFT JOIN @YEAR.M_ITEM IT ON D.ITEM_ID = IT.ID " +
                " LEFT JOIN @YEAR.M_UOM UM ON D.RATE_ON = UM.ID " +
                " LEFT JOIN @YEAR.T_PUR_BILL_DET PBD ON D.ID = PBD.PUR_CHLN_DET_ID " +
                strWhere +
                " ORDER BY M.TRANS_DATE, D.ID";

            return _db.LoadDataAsync<T_CHLN_DET_VIEW>(strSQL, new { });
        }
        public Task<List<T_ORDR_DET_VIEW>> GetSalOrderDet(short bookID, short partyID)
        {
            // Sales orders are filtered by the header's customer rather than a supplier.
            string strWhere = "WHERE D.IS_ACTIVE = 1";
            if (bookID > 0)
                strWhere += $" AND M.BOOK_ID = {bookID}";
            if (partyID > 0)
                strWhere += $" AND M.CUSTOMER_ID = {partyID}";

            // Same columns and number format as GetPurOrderDet, read from the sales order tables.
            string strSQL = "SELECT D.ID, (ISNULL(M.TRANS_CHR + '-','') + RTRIM(M.TRANS_NO) + ' (' + RTRIM(D.SR_NO) + ')') ORDER_NO, M.TRANS_DATE AS ORDER_DATE, " +
                " IT.ITEM_NAME, D.QTY1, D.QTY2, D.QTY3, D.RATE, UM.U_NAME RATE_ON_NAME, D.RATE_ON, D.AMOUNT, D.ITEM_BATCH_NO, D.ITEM_SERIAL_NO, " +
                " D.MFG_DATE, D.EXP_DATE, D.ITEM_COMP_ID, D.ADD_PER, D.ADD_AMT, D.LESS_PER, D.LESS_AMT, D.TAX1_PER, D.TAX1_AMT, " +
                " D.TAX2_PER, D.TAX2_AMT, D.TAX3_PER, D.TAX3_AMT, D.TAX4_PER, D.TAX4_AMT, D.TAX5_PER, D.TAX5_AMT, D.NET_AMOUNT, D.ITEM_GRP_ID, " +
                " D.ITEM_ID, D.SAL_ORDR_ID ORDER_ID " +
                " FROM @YEAR.[T_SAL_ORDR_DET] D " +
                " LEFT JOIN @YEAR.[T_SAL_ORDR] M ON D.SAL_ORDR_ID = M.ID " +
                " LEFT JOIN @YEAR.M_ITEM IT ON D.ITEM_ID = IT.ID " +
                " LEFT JOIN @YEAR.M_UOM UM ON D.RATE_ON = UM.ID " +
                strWhere +
                " ORDER BY M.TRANS_DATE, D.ID";

            return _db.LoadDataAsync<T_ORDR_DET_VIEW>(strSQL, new { });
        }
        public Task<List<T_CHLN_DET_VIEW>> GetSalChallanDet(short bookID, short partyID)
        {
            // Unlike the purchase challan query, this one does not exclude lines that are already
            // billed.
            string strWhere = "WHERE D.IS_ACTIVE = 1";
            if (bookID > 0)
                strWhere += $" AND M.BOOK_ID = {bookID}";
            if (partyID > 0)
                strWhere += $" AND M.CUSTOMER_ID = {partyID}";

            // This query also returns D.ITEM2_ID besides the columns the other detail queries
            // select.
            string strSQL = "SELECT D.ID, (ISNULL(M.TRANS_CHR + '-','') + RTRIM(M.TRANS_NO) + ' (' + RTRIM(D.SR_NO) + ')') CHALLAN_NO, M.TRANS_DATE AS CHALLAN_DATE, " +
                " IT.ITEM_NAME, D.QTY1, D.QTY2, D.QTY3, D.RATE, UM.U_NAME RATE_ON_NAME, D.RATE_ON, D.AMOUNT, D.ITEM_BATCH_NO, D.ITEM_SERIAL_NO, " +
                " D.MFG_DATE, D.EXP_DATE, D.ITEM_COMP_ID, D.ADD_PER, D.ADD_AMT, D.LESS_PER, D.LESS_AMT, D.TAX1_PER, D.TAX1_AMT, " +
                " D.TAX2_PER, D.TAX2_AMT, D.TAX3_PER, D.TAX3_AMT, D.TAX4_PER, D.TAX4_AMT, D.TAX5_PER, D.TAX5_AMT, D.NET_AMOUNT, D.ITEM_GRP_ID, " +
                " D.ITEM2_ID, D.ITEM_ID, D.SAL_CHLN_ID CHALLAN_ID " +
                " FROM @YEAR.[T_SAL_CHLN_DET] D " +
                " LEFT JOIN @YEAR.[T_SAL_CHLN] M ON D.SAL_CHLN_ID = M.ID " +
                " LEFT JOIN @YEAR.M_ITEM IT ON D.ITEM_ID = IT.ID " +
                " LEFT JOIN @YEAR.M_UOM UM ON D.RATE_ON = UM.ID " +
                strWhere +
                " ORDER BY M.TRANS_DATE, D.ID";

            return _db.LoadDataAsync<T_CHLN_DET_VIEW>(strSQL, new { });
        }

        /// <summary>
        /// Returns the connection string of the injected data access object unchanged.
        /// </summary>
        public string GetDBConStr() => _db.ConnectionString;


    }
}
