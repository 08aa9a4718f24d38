/*
 * Lists one department's employees with the given one-character status, ordered by name, through
 * CAPAdminDAL.Fill; null means a database error.
 */
using System.Data;
using Npgsql;

namespace NsCAPDAL
{
    public class CAPEmpDAL
    {
        public DataTable GetEmployeeList(int departmentid, char status)
        {
            DataSet ds = CAPAdminDAL.Fill("SELECT employeeid, employeename FROM employee WHERE departmentid = @departmentid AND status = @status ORDER BY employeename",
                new NpgsqlParameter("departmentid", departmentid), new NpgsqlParameter("status", status.ToString()));
            return ds == null ? null : ds.Tables[0];
        }
    }
}
