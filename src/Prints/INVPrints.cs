/*
 * Prints bills by pairing a print-setup row with bill rows and passing both to
 * ValbemexExcelPrint.PrintExcel. Each print method takes the same path. A TOP 1 query on
 * M_PRINT_SETUP picks the template and stored procedure for a menu, book and tax type. A stored
 * procedure then returns the bill rows for the given IDs, and each bill's net total is written out
 * in words. Finally a four-character flag string built from the setup is sent to the print routine
 * with the column name "ID". The only shared state is the database and JS runtime given to the
 * constructor.
 */
using valbemexBlazor;
using valbemexCommon.Model;
using Microsoft.JSInterop;
using System.Data;
using valbemexBlazor.Controls;

namespace zenlaFen.Prints;

internal class INVPrints : IDisposable
{
    private readonly ISqlDB _db;
    private readonly IJSRuntime _js;
    public INVPrints(ISqlDB db, IJSRuntime js)
    {
        _db = db;
        _js = js;
    }

    /// <summary>
    /// Returns false only when no setup row matches or the row names no Excel file. An empty row
    /// list from the procedure still returns true without printing. Unlike the other two methods,
    /// printType and noOfPrint can override the setup flags.
    /// </summary>
    public async Task<bool> SaleBillPrint(string billIDs, string menu_name = "", short bookID = 0, short taxType = 1, byte printType = 1, byte noOfPrint = 1)
    {
        // A setup row matches when its BOOK_ID and TAX_TYPE are NULL or equal the arguments. The
        // ORDER BY sorts a NULL BOOK_ID as bookID + 1, so for bookID 3 an exact row sorts as 3 and
        // a NULL row as 4, and TOP 1 takes the book-specific row. bookID and taxType are numbers
        // written straight into the SQL text.
        M_PRINT_SETUP? ps = await _db.ExecScalerAsync<M_PRINT_SETUP>($"SELECT TOP 1 SP_NAME, XLS_FILE_NAME, DIRECT_PRINT, DEFAULT_PRINTER, NO_OF_COPY FROM @YEAR.M_PRINT_SETUP " +
            $" WHERE MENU_NAME = {menu_name.toSql()} " +
            $" AND ISNULL(BOOK_ID,{bookID}) = {bookID} " +
            $" AND ISNULL(TAX_TYPE,{taxType}) = {taxType} ORDER BY ISNULL(BOOK_ID,{bookID + 1})");
        if (ps == null || ps.XLS_FILE_NAME.isEmpty())
            return false;

        // The setup's SP_NAME chooses the procedure, and billIDs passes through unchanged as
        // BILL_IDs.
        List<M_BILL_PRINT> lst = await _db.GetDataAsync<M_BILL_PRINT>("@YEAR." + ps.SP_NAME, new { BILL_IDs = billIDs }, CommandType.StoredProcedure);
        if (lst.Count > 0)
        {
            // Words are computed once per run of equal IDs. For IDs 5, 5, 7, InWords runs for the
            // first row, is reused for the second and runs again for the third. Each text comes
            // from TOT_NET_AMT in the gu-IN culture with a full stop added.
            int prevID = lst[0].ID;
            string amountInWords = Nums.InWords(lst[0].TOT_NET_AMT, "gu-IN") + ".";
            foreach (var row in lst)
            {
                if (prevID != row.ID)
                {
                    prevID = row.ID;
                    amountInWords = Nums.InWords(row.TOT_NET_AMT, "gu-IN") + ".";
                }
                row.TOT_AMT_IN_WORDS = amountInWords;
            }

            // Flag 0 is '0' when DIRECT_PRINT is set and '1' otherwise. Flag 1 is the first
            // character of NO_OF_COPY's text, so a count of 12 gives '1'. Flags 2 and 3 start at
            // '0'.
            char[] bit = new char[4] { '0', '0', '0', '0' };
            bit[0] = ps.DIRECT_PRINT ? '0' : '1';
            bit[1] = ps.NO_OF_COPY.ToString().ToCharArray()[0];
            bit[2] = '0';
            bit[3] = '0';

            // printType 1, the default, forces flag 0 to '1' whatever DIRECT_PRINT says, while
            // printType 2 sets flag 3 instead. Example: DIRECT_PRINT true, NO_OF_COPY 2, printType
            // 2 and noOfPrint 3 give "0301".
            if (printType == 1) { bit[0] = '1'; }
            else if (printType == 2) { bit[3] = '1'; }

            // noOfPrint replaces the copy flag only when above 1, and again only its first digit
            // is used.
            if (noOfPrint > 1) { bit[1] = noOfPrint.toString().ToCharArray()[0]; }

            ValbemexExcelPrint.PrintExcel<M_BILL_PRINT>(_js, ps.XLS_FILE_NAME, lst, "ID", new string(bit));
        }
        return true;
    }
    /// <summary>
    /// Same flow as SaleBillPrint, but the flag string comes from the setup row with no caller
    /// overrides.
    /// </summary>
    public async Task<bool> PurBillPrint(string billIDs, string menu_name = "", short bookID = 0, short taxType = 1)
    {
        // A row matches when BOOK_ID is NULL, 0 or bookID. Unlike SaleBillPrint, there is no ORDER
        // BY to rank a book-specific row ahead of a generic one for TOP 1.
        M_PRINT_SETUP? ps = await _db.ExecScalerAsync<M_PRINT_SETUP>($"SELECT TOP 1 SP_NAME, XLS_FILE_NAME, DIRECT_PRINT, DEFAULT_PRINTER, NO_OF_COPY FROM @YEAR.M_PRINT_SETUP " +
            $" WHERE MENU_NAME = {menu_name.toSql()} " +
            $" AND (ISNULL(BOOK_ID,0) = 0 OR ISNULL(BOOK_ID,{bookID}) = {bookID}) " +
            $" AND ISNULL(TAX_TYPE,{taxType}) = {taxType}"
            );

        if (ps == null || ps.XLS_FILE_NAME.isEmpty())
            return false;

        List<M_BILL_PRINT> lst = await _db.GetDataAsync<M_BILL_PRINT>("@YEAR." + ps.SP_NAME, new { BILL_IDs = billIDs }, CommandType.StoredProcedure);
        if (lst.Count > 0)
        {
            int prevID = lst[0].ID;
            string amountInWords = Nums.InWords(lst[0].TOT_NET_AMT, "gu-IN") + ".";
            foreach (var row in lst)
            {
                if (prevID != row.ID)
                {
                    prevID = row.ID;
                    amountInWords = Nums.InWords(row.TOT_NET_AMT, "gu-IN") + ".";
                }
                row.TOT_AMT_IN_WORDS = amountInWords;
            }
            char[] bit = new char[4] { '0', '0', '0', '0' };
            bit[0] = ps.DIRECT_PRINT ? '0' : '1';
            bit[1] = ps.NO_OF_COPY.ToString().ToCharArray()[0];
            bit[2] = '0';
            bit[3] = '0';

            ValbemexExcelPrint.PrintExcel<M_BILL_PRINT>(_js, ps.XLS_FILE_NAME, lst, "ID", new string(bit));
        }
        return true;
    }
    /// <summary>
    /// Uses the setup row only for its template file and flags. The rows always come from the fixed
    /// PRINT_PURCHASE_CHLN procedure, whatever SP_NAME the setup holds.
    /// </summary>
    public async Task<bool> PurChlnPrint(string billIDs, string menu_name = "", short bookID = 0, short taxType = 1)
    {
        M_PRINT_SETUP? ps = await _db.ExecScalerAsync<M_PRINT_SETUP>($"SELECT TOP 1 SP_NAME, XLS_FILE_NAME, DIRECT_PRINT, DEFAULT_PRINTER, NO_OF_COPY FROM @YEAR.M_PRINT_SETUP " +
            $" WHERE MENU_NAME = {menu_name.toSql()} " +
            $" AND ISNULL(BOOK_ID,{bookID}) = {bookID} " +
            $" AND ISNULL(TAX_TYPE,{taxType}) = {taxType}");
        if (ps == null || ps.XLS_FILE_NAME.isEmpty())
            return false;

        List<M_BILL_PRINT> lst = await _db.GetDataAsync<M_BILL_PRINT>("@YEAR.PRINT_PURCHASE_CHLN", new { BILL_IDs = billIDs }, CommandType.StoredProcedure);
        if (lst.Count > 0)
        {
            int prevID = lst[0].ID;
            string amountInWords = Nums.InWords(lst[0].TOT_NET_AMT, "gu-IN") + ".";
            foreach (var row in lst)
            {
                if (prevID != row.ID)
                {
                    prevID = row.ID;
                    amountInWords = Nums.InWords(row.TOT_NET_AMT, "gu-IN") + ".";
                }
                row.TOT_AMT_IN_WORDS = amountInWords;
            }
            char[] bit = new char[4] { '0', '0', '0', '0' };
            bit[0] = ps.DIRECT_PRINT ? '0' : '1';
            bit[1] = ps.NO_OF_COPY.ToString().ToCharArray()[0];
            bit[2] = '0';
            bit[3] = '0';

            ValbemexExcelPrint.PrintExcel<M_BILL_PRINT>(_js, ps.XLS_FILE_NAME, lst, "ID", new string(bit));
        }
        return true;
    }

    /// <summary>
    /// Releases nothing here; the database and JS runtime passed to the constructor are not
    /// disposed.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// One returned print row with party, delivery, line, bill-total and company fields side by
    /// side. ID groups rows by bill for the words loop and is the column name handed to PrintExcel.
    /// </summary>
    private class M_BILL_PRINT
    {
        public int ID { get; set; }
        public string? TRANS_DATE { get; set; }
        public string? TRANS_CHR { get; set; }
        public string? TRANS_NO { get; set; }
        public int DUE_DAYS { get; set; }
        public string? AGENT_NAME { get; set; }
        public string? PAY_TYPE { get; set; }
        public string? PARTY_NAME { get; set; }
        public string? PARTY_ADDR_1 { get; set; }
        public string? PARTY_ADDR_2 { get; set; }
        public string? PARTY_AREA_NAME { get; set; }
        public string? PARTY_CITY_NAME { get; set; }
        public string? PARTY_STATE_NAME { get; set; }
        public string? PARTY_PINCODE { get; set; }
        public string? PARTY_GST_NO { get; set; }
        public string? PARTY_PAN_NO { get; set; }
        public string? DELIVERY_NAME { get; set; }
        public string? DELIVERY_ADDR_1 { get; set; }
        public string? DELIVERY_ADDR_2 { get; set; }
        public string? DELIVERY_AREA_NAME { get; set; }
        public string? DELIVERY_CITY_NAME { get; set; }
        public string? DELIVERY_STATE_NAME { get; set; }
        public string? DELIVERY_PINCODE { get; set; }
        public int SR_NO { get; set; }
        public string? ITEM_NAME { get; set; }
        public string? HSN_CODE { get; set; }
        public short QTY1 { get; set; }
        public decimal QTY2 { get; set; }
        public decimal QTY3 { get; set; }
        public decimal RATE { get; set; }
        public string? RATE_ON { get; set; }
        public decimal AMOUNT { get; set; }
        public decimal ADD_AMT { get; set; }
        public decimal LESS_AMT { get; set; }
        public decimal TAX1_AMT { get; set; }
        public decimal TAX2_AMT { get; set; }
        public decimal TAX3_AMT { get; set; }
        public decimal TAX4_AMT { get; set; }
        public decimal TAX5_AMT { get; set; }
        public decimal NET_AMOUNT { get; set; }
        public string? ITEM_BATCH_NO { get; set; }
        public string? ITEM_SERIAL_NO { get; set; }
        public string? MFG_DATE { get; set; }
        public string? EXP_DATE { get; set; }
        public string? ITEM_COMPANY { get; set; }

        public decimal TOT_AMT { get; set; }
        public decimal TOT_ADD { get; set; }
        public decimal TOT_LESS { get; set; }
        public decimal TOT_TAX1 { get; set; }
        public decimal TOT_TAX2 { get; set; }
        public decimal TOT_TAX3 { get; set; }
        public decimal TOT_TAX4 { get; set; }
        public decimal TOT_TAX5 { get; set; }
        public decimal X_TOT_NET_AMT { get; set; }
        public string? AL_CAPTION { get; set; }
        public decimal AL_AMT { get; set; }
        public string? AL2_CAPTION { get; set; }
        public decimal AL2_AMT { get; set; }
        public string? AL3_CAPTION { get; set; }
        public decimal AL3_AMT { get; set; }
        public decimal TOT_NET_AMT { get; set; }
        public string? DRIVER_NAME { get; set; }
        public string? VEHICLE_NO { get; set; }
        public string? REMARKS { get; set; }
        /// <summary>
        /// Set by the print methods from TOT_NET_AMT, overwriting whatever the procedure returned
        /// for it.
        /// </summary>
        public string? TOT_AMT_IN_WORDS { get; set; }
        public string? COMPANY_FYEAR { get; set; }
        public string? COMPANY_NAME { get; set; }
        public string? COMPANY_ADDR { get; set; }
        public string? COMPANY_GST_NO { get; set; }
        public string? COMPANY_GST_CODE { get; set; }
        public string? COMPANY_PAN_NO { get; set; }
        public string? COMPANY_PHONE_NO { get; set; }
        public string? COMPANY_EMAIL_ADDR { get; set; }
        public string? COMPANY_LOGO { get; set; }
    }
}
