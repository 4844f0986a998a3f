/*
 * Wraps SqlClient calls to stored procedures and plain SQL for the pages. Each call opens a
 * connection to the database chosen by the DBType setting and closes it afterwards. While a
 * transaction begun by DataBeginTran is open, OpenConnection and CloseConnection hand out and keep
 * the shared connection instead, so every call joins that transaction until DataCommitTran or
 * DataRollback ends it. ExecuteUpdateData maps a procedure's declared parameters to page controls
 * by name and reads a key and a message back.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Data access for the pages. Calls on one object between DataBeginTran and DataCommitTran/DataRollback
/// share its connection and transaction; otherwise each call opens and closes its own connection.
/// </summary>
public class iERP_DataLayer
{
    /// <summary>
    /// Set only between DataBeginTran and the end of the transaction; a non-null SqlObjTran is what
    /// marks a transaction as open.
    /// </summary>
    private SqlConnection SqlObjConn;
    private SqlTransaction SqlObjTran;

    // DBType "0" uses the main database, anything else the archive; both strings are encrypted in web.config
    private SqlConnection OpenConnection()
    {
        // Inside a transaction every call reuses the one connection, since a transaction belongs
        // to its connection.
        if (SqlObjTran != null) return SqlObjConn;
        // DBType "0" reads ConnectionString; "1", any other value or a missing setting reads
        // ConnectionString1.
        string key = ConfigurationManager.AppSettings["DBType"] == "0" ? "ConnectionString" : "ConnectionString1";
        SqlConnection conn = new SqlConnection(Cryptography.Decrypt(ConfigurationManager.ConnectionStrings[key].ConnectionString));
        conn.Open();
        return conn;
    }

    private void CloseConnection(SqlConnection conn)
    {
        // Inside a transaction the shared connection stays open until EndTran.
        if (SqlObjTran == null) conn.Close();
    }

    private SqlCommand NewCommand(string commandText, CommandType commandType, SqlConnection conn, SqlParameter[] parameters)
    {
        // A null transaction is allowed and leaves the command outside any transaction.
        SqlCommand cmd = new SqlCommand(commandText, conn, SqlObjTran);
        cmd.CommandType = commandType;
        if (parameters != null) cmd.Parameters.AddRange(parameters);
        return cmd;
    }

    private DataSet Fill(SqlCommand cmd)
    {
        DataSet ds = new DataSet();
        new SqlDataAdapter(cmd).Fill(ds);
        // Cleared so the caller's SqlParameter objects can be added to another command; a
        // parameter already in one collection cannot join another.
        cmd.Parameters.Clear();
        return ds;
    }

    public DataSet GetDataSet(string procName, SqlParameter[] parameters)
    {
        SqlConnection conn = OpenConnection();
        try { return Fill(NewCommand(procName, CommandType.StoredProcedure, conn, parameters)); }
        finally { CloseConnection(conn); }
    }

    public SqlDataReader GetDataReader(string sql)
    {
        SqlConnection conn = OpenConnection();
        // Outside a transaction the reader owns its connection, and closing the reader closes it.
        // Inside one, the shared connection must stay open, so the default behavior is used. Only
        // a failure closes the connection here.
        try { return NewCommand(sql, CommandType.Text, conn, null).ExecuteReader(SqlObjTran == null ? CommandBehavior.CloseConnection : CommandBehavior.Default); }
        catch { CloseConnection(conn); throw; }
    }

    public int ExecuteNonQuery(string procName, SqlParameter[] parameters)
    {
        SqlConnection conn = OpenConnection();
        try
        {
            SqlCommand cmd = NewCommand(procName, CommandType.StoredProcedure, conn, parameters);
            int count = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return count;
        }
        finally { CloseConnection(conn); }
    }

    public int ExcuteNonSQL(string sql)
    {
        SqlConnection conn = OpenConnection();
        try { return NewCommand(sql, CommandType.Text, conn, null).ExecuteNonQuery(); }
        finally { CloseConnection(conn); }
    }

    public void DataBeginTran()
    {
        // The connection is opened before SqlObjTran is set, so OpenConnection makes a new one
        // rather than returning the field.
        SqlObjConn = OpenConnection();
        SqlObjTran = SqlObjConn.BeginTransaction();
    }

    public void DataCommitTran()
    {
        // Throws NullReferenceException when no transaction is open.
        SqlObjTran.Commit();
        EndTran();
    }

    public void DataRollback()
    {
        SqlObjTran.Rollback();
        EndTran();
    }

    private void EndTran()
    {
        // Cleared before closing so later calls open their own connections again.
        SqlObjTran = null;
        SqlObjConn.Close();
    }

    /// <summary>
    /// Runs the procedure with every parameter it declares filled from the page control of the same ID
    /// (without "@"), and @PageMode from pageMode. The procedure returns the record key (0: refused) and a message.
    /// </summary>
    public long ExecuteUpdateData(iERP_DataLayer EDEL, Page page, bool promptMessage, string procName, string pageMode, ref string message)
    {
        // Opens through EDEL, so the command joins EDEL's transaction when one is open.
        SqlConnection conn = EDEL.OpenConnection();
        try
        {
            SqlCommand cmd = EDEL.NewCommand(procName, CommandType.StoredProcedure, conn, null);
            // DeriveParameters asks the server for the parameters the procedure declares,
            // including its return value entry, which matches no control and gets DBNull.
            SqlCommandBuilder.DeriveParameters(cmd);
            foreach (SqlParameter param in cmd.Parameters)
            {
                string controlId = param.ParameterName.TrimStart('@');
                // @txtEquipmentName takes that text box's text. @PageMode takes pageMode, or
                // DBNull when it is null, as it is on Delete. A parameter with no matching control
                // gets DBNull.
                param.Value = controlId == "PageMode" ? (object)pageMode ?? DBNull.Value : ControlValue(page.FindControl(controlId));
            }
            // Column 0 holds the record key and column 1 the message; a procedure that returns no
            // row throws here.
            DataRow row = Fill(cmd).Tables[0].Rows[0];
            message = row[1].ToString();
            if (promptMessage) new GeneralFunction().AlertUser(message, page);
            // 0 means the procedure refused the change; any other value is the record's key.
            return Convert.ToInt64(row[0]);
        }
        finally { EDEL.CloseConnection(conn); }
    }

    public long ExecuteDeleteData(iERP_DataLayer EDEL, Page page, bool promptMessage, string procName)
    {
        string message = "";
        // Delete passes no page mode, so @PageMode, if the procedure declares it, receives DBNull.
        return ExecuteUpdateData(EDEL, page, promptMessage, procName, null, ref message);
    }

    private static object ControlValue(Control control)
    {
        // RadioButton is a CheckBox and so sends its Checked value. A null control, when
        // FindControl found nothing, falls through to DBNull.
        if (control is HiddenField) return ((HiddenField)control).Value;
        if (control is TextBox) return ((TextBox)control).Text;
        if (control is ListControl) return ((ListControl)control).SelectedValue;
        if (control is CheckBox) return ((CheckBox)control).Checked;
        return DBNull.Value;
    }
}
