/*
 * Contract for sources that load their whole content into a DataTable.
 */
using System.Data;

namespace Obtanix.Data.Readers
{
    public interface IDataReader
    {
        DataTable ToDataTable();
    }
}
