/*
 * Builds SqlParameters from a compact text description and fills a drop-down from the procedure's
 * first result set, with a placeholder item first. Both FillDropDown overloads end in Fill, which
 * replaces whatever the list held.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

/// <summary>
/// Fills lists from procedures: first column value, second column text, after a first item "0" showing dtext.
/// </summary>
public class PopulateObject
{
    // para: Name@Type@Size=Value~... (SqlDbType by name; size 0: none)
    public void FillDropDown(string procName, string para, DropDownList list, string dtext)
    {
        string[] items = para.Split('~');
        SqlParameter[] EP = new SqlParameter[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            // Splits at the first = only, so a value may contain =.
            // "UnitId@BigInt@0=5~Name@NVarChar@50=a=b" gives @UnitId (bigint, no size, value "5")
            // and @Name (nvarchar(50), value "a=b").
            string[] nameValue = items[i].Split(new char[] { '=' }, 2);
            string[] definition = nameValue[0].Split('@');
            // Type names match SqlDbType case-insensitively; an unknown name or a missing part
            // throws.
            SqlDbType type = (SqlDbType)Enum.Parse(typeof(SqlDbType), definition[1], true);
            int size = Convert.ToInt32(definition[2]);
            EP[i] = size == 0 ? new SqlParameter("@" + definition[0], type) : new SqlParameter("@" + definition[0], type, size);
            // Values stay strings and are converted to the declared type when the procedure runs.
            EP[i].Value = nameValue[1];
        }
        Fill(procName, EP, list, dtext);
    }

    public void FillDropDown(string procName, DropDownList list, string dtext)
    {
        Fill(procName, new SqlParameter[0], list, dtext);
    }

    private void Fill(string procName, SqlParameter[] EP, DropDownList list, string dtext)
    {
        DataSet myDS = new iERP_DataLayer().GetDataSet(procName, EP);
        // Cleared first so refilling on a postback does not duplicate items.
        list.Items.Clear();
        list.Items.Add(new ListItem(dtext, "0"));
        foreach (DataRow row in myDS.Tables[0].Rows)
        {
            // Column 0 becomes the value and column 1 the text; a row with fewer than two columns
            // throws.
            list.Items.Add(new ListItem(row[1].ToString(), row[0].ToString()));
        }
    }
}
