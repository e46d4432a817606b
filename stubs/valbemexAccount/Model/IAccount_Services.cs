// Stand-in for the maker's valbemexAccount library: the account lists (parties, books, transports,
// drivers ...) and departments that the inventory pages pick from, read from the M_ACCOUNT,
// M_AREA and M_DEPARTMENT tables of stubs/Database.
using DataAccessLib;

namespace valbemexAccount.Model;

/// <summary>
/// The account list a page asks for; names of the same list share the value. Below 100 the value
/// is an account type id, which the accounts of the list carry in M_ACCOUNT.ACC_TYPE_IDs
/// (1 customer, 2 supplier, 3 cash, 4 bank, 5 agent, 6 transport, 7 sales book, 8 purchase book,
/// 9 driver, 10 godown, 11 member, 12 other ledger); any other value (such as 502) lists none; from 100 up it stands for several types (see
/// Account_Services.Types).
/// </summary>
public enum AccTypes : short
{
    Agent = 5, AGENT = Agent, Agents = Agent, SALESMAN_AGENT = Agent, SalesAgent = Agent, saAgent = Agent,
    SupplierAgent = Agent,
    TRANSPORT = 6, Transport = TRANSPORT, TRANSPORTER = TRANSPORT, Transports = TRANSPORT, Transportar = TRANSPORT,
    Courier = TRANSPORT, stTransport = TRANSPORT,
    SalesBook = 7, Sale = SalesBook, InvceType = SalesBook, stBook = SalesBook, Branch = SalesBook, LedgerBook = SalesBook,
    ChequeInHand = SalesBook, Borrower = SalesBook, Invoice = SalesBook, SALE = SalesBook,
    Library = 8, BookLabel = Library, PURCHASE_BOOK = Library, Cash_Bank = Library, PURCHASE = Library,
    DRIVER = 9, stDriver = DRIVER,
    GoDown = 10, GODOWN = GoDown, DELIVERY_AT = GoDown, Delivery = GoDown, TRANSPORT_SUPPLIER = GoDown,
    Warehouse = GoDown, BranchStock = GoDown, StoreArea = GoDown,
    MembersNonBilling = 11, MembersTransport = MembersNonBilling, MemberAc = MembersNonBilling,
    OrdinaryCreditors = 12, GENERAL = OrdinaryCreditors, PartyCustomer = OrdinaryCreditors,
    CustRatansar = OrdinaryCreditors, stClient = OrdinaryCreditors, Sundry = OrdinaryCreditors,
    Expense = OrdinaryCreditors, Ledgers = OrdinaryCreditors,
    Customer = 101, SundryDebtors = Customer, Customers = Customer, DirectCustomer = Customer, stparty = Customer,
    Debtors = Customer, Receivables = Customer, CashParty = Customer, Both = Customer, CUSTOMER = Customer,
    Supplier = 102, SUPPLIER = Supplier, SUNDRY_CREDITOR = Supplier, MerchandiseCreditors = Supplier,
    SundryCreditors = Supplier, Creditors = Supplier, Suppliers = Supplier,
    DebtorsCreditors = 103,
    Debitors = 105,
    CashBank = 106,
    Party = 107,
    Book = 104, BOOK = Book, Principal = Book, Books = Book, CashOrBank = Book,
}

public class AccList
{
    public short ID { get; set; }
    public string? ACC_CODE { get; set; }
    public string? ACC_NAME { get; set; }
    public string ACC_TYPE_IDs { get; set; } = "";
    public string? AREA_NAME { get; set; }
    public short STATE_ID { get; set; }
    public short TAX_TYPE { get; set; }
}

public class M_DEPARTMENT
{
    public short ID { get; set; }
    public string? DEPARTMENT { get; set; }
}

public interface IAccount_Services
{
    Task<List<AccList>> GetAccList(AccTypes accType, string cWhere = "", bool WithCode = true);
    Task<List<M_DEPARTMENT>> GetDepartmentList(short id = 0, string cWhere = "");
    Task<List<AccList>> QryBookList(DateTime date);
}

public class Account_Services(ISqlDataAccess db) : IAccount_Services
{
    /// <summary>
    /// The account types of a list: customers and suppliers come with the cash and bank accounts
    /// (the pay types pick among them), the parties of a debit note are both, a book list takes
    /// sales and purchase books, and CashBank (a book list in one register, a party list in
    /// another) the cash and bank accounts and the books; Party (the parties of the sales challans,
    /// the book list of the customer summary) the customers and the sales books.
    /// </summary>
    internal static int[] Types(AccTypes accType) => accType switch
    {
        AccTypes.Customer => [1, 3, 4],
        AccTypes.Supplier => [2, 3, 4],
        AccTypes.DebtorsCreditors => [1, 2],
        AccTypes.Book => [7, 8],
        AccTypes.Debitors => [1, 2, 3, 4],
        AccTypes.CashBank => [3, 4, 7, 8],
        AccTypes.Party => [1, 3, 4, 7],
        _ => [(int)accType],
    };

    /// <summary>
    /// The accounts of a type, by name; cWhere adds a condition on M_ACCOUNT A, and WithCode puts
    /// the account code before the name.
    /// </summary>
    public Task<List<AccList>> GetAccList(AccTypes accType, string cWhere = "", bool WithCode = true)
        => Accounts(Types(accType), cWhere, WithCode);

    /// <summary>
    /// The books of the GST register: sales (type 7, or 16) and purchase (8, or 17). The books here
    /// hold no dates, so the date given keeps them all.
    /// </summary>
    public Task<List<AccList>> QryBookList(DateTime date) => Accounts([7, 8, 16, 17], "", false);

    private Task<List<AccList>> Accounts(int[] types, string cWhere, bool WithCode)
        => db.LoadDataAsync<AccList>(
            "SELECT A.ID, A.ACC_CODE, "
            + (WithCode ? "COALESCE(RTRIM(A.ACC_CODE) || '-', '') || A.ACC_NAME" : "A.ACC_NAME") + " AS ACC_NAME, "
            + "COALESCE(A.ACC_TYPE_IDs, '') AS ACC_TYPE_IDs, AR.AREA_NAME, A.STATE_ID, A.TAX_TYPE "
            + "FROM @YEAR.M_ACCOUNT A LEFT JOIN @YEAR.M_AREA AR ON A.AREA_ID = AR.ID "
            + "WHERE string_to_array(A.ACC_TYPE_IDs COLLATE \"C\", ',')::int[] && @types"
            + (string.IsNullOrWhiteSpace(cWhere) ? "" : $" AND ({cWhere})")
            + " ORDER BY A.ACC_NAME",
            new { types });

    /// <summary>The departments, or the one of the id given; cWhere adds a condition.</summary>
    public Task<List<M_DEPARTMENT>> GetDepartmentList(short id = 0, string cWhere = "")
        => db.LoadDataAsync<M_DEPARTMENT>(
            "SELECT ID, DEPARTMENT FROM @YEAR.M_DEPARTMENT WHERE (@id = 0 OR ID = @id)"
            + (string.IsNullOrWhiteSpace(cWhere) ? "" : $" AND ({cWhere})") + " ORDER BY ID", new { id });
}
