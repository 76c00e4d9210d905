// Stands in for the ADOX COM library (Catalog, Table, Column, Keys), which is not served; DatabaseMgr uses it to create Access tables.
// A plain stand-in: it keeps the tables, columns and keys it is given in memory and writes no database file.
using System.Collections.Generic;

namespace ADOX
{
    public enum DataTypeEnum { adInteger = 3, adBoolean = 11, adDate = 7, adVarWChar = 202, adLongVarWChar = 203 }

    public enum KeyTypeEnum { adKeyPrimary = 1 }

    public class Catalog
    {
        public string ConnectString { get; private set; }
        public object ActiveConnection { get; set; }
        public Tables Tables { get; } = new Tables();

        public void Create(string ConnectString) => this.ConnectString = ConnectString;
    }

    public class Tables : List<Table>
    {
        public void Append(Table item) => Add(item);
    }

    public class Table
    {
        public string Name { get; set; }
        public Columns Columns { get; } = new Columns();
        public Keys Keys { get; } = new Keys();
    }

    public class Column
    {
        public string Name { get; set; }
        public DataTypeEnum Type { get; set; } = DataTypeEnum.adVarWChar;
        public int DefinedSize { get; set; }
    }

    public class Columns : List<Column>
    {
        public void Append(object Item, DataTypeEnum Type = DataTypeEnum.adVarWChar, int DefinedSize = 0)
        {
            Column column = Item as Column ?? new Column { Name = (string)Item };
            column.Type = Type;
            column.DefinedSize = DefinedSize;
            Add(column);
        }
    }

    public class Key
    {
        public string Name;
        public KeyTypeEnum Type;
        public object Column;
    }

    public class Keys : List<Key>
    {
        public void Append(object Item, KeyTypeEnum Type = KeyTypeEnum.adKeyPrimary, object Column = null, string RelatedTable = "", string RelatedColumn = "")
        {
            Add(new Key { Name = Item as string, Type = Type, Column = Column });
        }
    }
}
