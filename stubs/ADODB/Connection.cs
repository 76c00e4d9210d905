// Stands in for the ADODB COM library (Connection), which is not served; DatabaseMgr opens a Connection only to hand it to an ADOX.Catalog.
// A plain stand-in: it keeps the connection string and whether it is open, and opens nothing.
namespace ADODB
{
    public enum ConnectOptionEnum { adConnectUnspecified = -1 }

    public class Connection
    {
        public string ConnectionString { get; set; }
        public bool IsOpen { get; private set; }

        public void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1)
        {
            this.ConnectionString = ConnectionString;
            IsOpen = true;
        }

        public void Close() => IsOpen = false;
    }
}
