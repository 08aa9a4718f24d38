/*
 * Reads and writes a department's in-house workshops and their committees, committee staff and
 * committee students in the PostgreSQL database named by the CAP connection string. Reads go
 * through Fill, which runs parameterised SQL into a DataSet and gives null on a database error.
 * Saving runs in one transaction: the workshop row is inserted or updated, then InsertRows adds
 * the committee rows under the serialno the database returns. Write methods answer an empty string
 * on success and the exception's message on failure.
 */
using System;
using System.Configuration;
using System.Data;
using Npgsql;

namespace NsCAPDAL
{
    public class CAPAdminDAL
    {
        internal static NpgsqlConnection Connection()
        {
            return new NpgsqlConnection(ConfigurationManager.ConnectionStrings["CAP"].ConnectionString);
        }

        // One table for each SELECT in sql; null on a database error.
        internal static DataSet Fill(string sql, params NpgsqlParameter[] parameters)
        {
            try
            {
                using (NpgsqlConnection con = Connection())
                {
                    NpgsqlCommand cmd = new NpgsqlCommand(sql, con);
                    cmd.Parameters.AddRange(parameters);
                    DataSet ds = new DataSet();
                    // The adapter opens the closed connection itself and adds one table per result
                    // set, in statement order, so Tables[0] holds the first SELECT.
                    new NpgsqlDataAdapter(cmd).Fill(ds);
                    return ds;
                }
            }
            catch (NpgsqlException)
            {
                // Only Npgsql errors become null; any other exception reaches the caller.
                return null;
            }
        }

        public DataTable GetInHouseWorkshops(int departmentid)
        {
            // Dates leave the database as DD/MM/YYYY text, the page's format; the newest start
            // date comes first, and serialno breaks ties.
            DataSet ds = Fill("SELECT serialno, theme, to_char(fromdate, 'DD/MM/YYYY') AS fdate, to_char(todate, 'DD/MM/YYYY') AS tdate"
                + " FROM inhouseworkshop WHERE departmentid = @departmentid ORDER BY fromdate DESC, serialno",
                new NpgsqlParameter("departmentid", departmentid));
            return ds == null ? null : ds.Tables[0];
        }

        public DataSet GetInHouseWorkshopDetails(int serialno, int departmentid)
        {
            // Four result sets: the workshop, its committees, committee staff, and committee
            // students with roll number and name; only the first checks the department.
            DataSet ds = Fill("SELECT theme, objective, to_char(fromdate, 'DD/MM/YYYY') AS fdate, to_char(todate, 'DD/MM/YYYY') AS tdate, remarks, noa"
                + " FROM inhouseworkshop WHERE serialno = @serialno AND departmentid = @departmentid;"
                + " SELECT comitteno, comittename FROM ihworkshopcomitte WHERE serialno = @serialno ORDER BY comitteno;"
                + " SELECT comitteno, staffid, designation FROM ihworkshopcomittestaff WHERE serialno = @serialno;"
                + " SELECT c.comitteno, c.studentid, s.rollno, s.studentname FROM ihworkshopcomittestudent c"
                + " JOIN student s ON s.studentid = c.studentid WHERE c.serialno = @serialno ORDER BY s.rollno",
                new NpgsqlParameter("serialno", serialno), new NpgsqlParameter("departmentid", departmentid));
            // When the workshop is missing or belongs to another department, Clear empties the
            // rows of all four tables, so another department's committees are not returned; the
            // caller gets four empty tables, not null.
            if (ds != null && ds.Tables[0].Rows.Count == 0) { ds.Clear(); }
            return ds;
        }

        public DataTable SearchStudents(int departmentid, string studentname)
        {
            // ILIKE makes this a case-insensitive substring match, so "AR" also finds names
            // holding "ar". A null name becomes empty, giving '%%', which lists every student of
            // the department.
            DataSet ds = Fill("SELECT studentid, rollno, studentname FROM student WHERE departmentid = @departmentid"
                + " AND studentname ILIKE '%' || @studentname || '%' ORDER BY studentname",
                new NpgsqlParameter("departmentid", departmentid), new NpgsqlParameter("studentname", studentname ?? string.Empty));
            return ds == null ? null : ds.Tables[0];
        }

        // serialno 0 inserts; the committees, their staff and students are replaced by the rows given, under the workshop's key.
        public string InsertUpdateInHouseWorkshop(int serialno, int departmentid, string theme, string objective, string fromdate, string todate, string description,
            DataTable dtcommittes, DataTable dtcommittestaff, DataTable dtcommittestudents, int noofattended, string filename)
        {
            try
            {
                using (NpgsqlConnection con = Connection())
                {
                    con.Open();
                    using (NpgsqlTransaction tran = con.BeginTransaction())
                    {
                        // The update matches on serialno and department, and its second statement
                        // deletes the workshop's committees before they are re-added. Dates arrive
                        // as text and are cast by the server, and an empty filename keeps the
                        // stored one.
                        NpgsqlCommand cmd = new NpgsqlCommand(serialno == 0
                            ? "INSERT INTO inhouseworkshop (departmentid, theme, objective, fromdate, todate, remarks, noa, filename)"
                                + " VALUES (@departmentid, @theme, @objective, CAST(@fromdate AS date), CAST(@todate AS date), @remarks, @noa, @filename) RETURNING serialno"
                            : "UPDATE inhouseworkshop SET theme = @theme, objective = @objective, fromdate = CAST(@fromdate AS date), todate = CAST(@todate AS date),"
                                + " remarks = @remarks, noa = @noa, filename = COALESCE(NULLIF(@filename, ''), filename) WHERE serialno = @serialno AND departmentid = @departmentid RETURNING serialno;"
                                + " DELETE FROM ihworkshopcomitte WHERE serialno = @serialno", con, tran);
                        foreach (var parameter in new (string, object)[] { ("serialno", serialno), ("departmentid", departmentid), ("theme", theme), ("objective", objective),
                            ("fromdate", fromdate), ("todate", todate), ("remarks", description), ("noa", noofattended), ("filename", filename) })
                        {
                            cmd.Parameters.AddWithValue(parameter.Item1, parameter.Item2);
                        }
                        // ExecuteScalar reads the first RETURNING value; an update that matches no
                        // row, such as another department's serialno, returns none, so the thrown
                        // message becomes the answer.
                        serialno = (int)(cmd.ExecuteScalar() ?? throw new Exception("No such workshop"));
                        InsertRows(con, tran, "ihworkshopcomitte", dtcommittes, serialno);
                        InsertRows(con, tran, "ihworkshopcomittestaff", dtcommittestaff, serialno);
                        InsertRows(con, tran, "ihworkshopcomittestudent", dtcommittestudents, serialno);
                        // Until this commit nothing is kept: an exception leaves the transaction
                        // to roll back when disposed, so a failed save stores no partial workshop.
                        tran.Commit();
                    }
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        static void InsertRows(NpgsqlConnection con, NpgsqlTransaction tran, string table, DataTable dt, int serialno)
        {
            string columns = string.Empty, values = string.Empty;
            foreach (DataColumn col in dt.Columns)
            {
                columns += (columns.Length > 0 ? ", " : string.Empty) + col.ColumnName;
                values += (values.Length > 0 ? ", @" : "@") + col.ColumnName;
            }
            foreach (DataRow dr in dt.Rows)
            {
                NpgsqlCommand cmd = new NpgsqlCommand("INSERT INTO " + table + " (" + columns + ") VALUES (" + values + ")", con, tran);
                foreach (DataColumn col in dt.Columns)
                {
                    // A column named serialno gets the workshop's key instead of the row's value;
                    // a table without that column inserts no key.
                    cmd.Parameters.AddWithValue(col.ColumnName, col.ColumnName == "serialno" ? serialno : dr[col]);
                }
                cmd.ExecuteNonQuery();
            }
        }

        public string DeleteInHouseWorkshop(int serialno, int departmentid)
        {
            try
            {
                using (NpgsqlConnection con = Connection())
                {
                    con.Open();
                    // The affected row count is ignored, so deleting another department's serialno
                    // deletes nothing and still answers an empty string.
                    new NpgsqlCommand("DELETE FROM inhouseworkshop WHERE serialno = @serialno AND departmentid = @departmentid", con) { Parameters = { new NpgsqlParameter("serialno", serialno), new NpgsqlParameter("departmentid", departmentid) } }.ExecuteNonQuery();
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
