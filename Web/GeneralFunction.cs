/*
 * Gives pages shared services: the edition flag from appSettings, alerts and focus sent to the
 * browser as startup scripts, recursive clearing of input controls, a first-row lookup, date text,
 * and audit and log rows written through stored procedures via iERP_DataLayer. AlertUser and
 * SetFocus both escape their text with ReplaceASC and register through ScriptManager when the page
 * has one, so they work after both full and partial postbacks.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Helpers shared by the pages: edition, client messages and focus, clearing controls, audit and log entries.
/// </summary>
public class GeneralFunction
{
    // 1: Lite edition
    public int ICDAS_VER()
    {
        // Only the exact string "1" gives 1; a missing setting or any other value gives 0.
        return ConfigurationManager.AppSettings["Edition"] == "1" ? 1 : 0;
    }

    public void AlertUser(string text, Page page)
    {
        // The key is fixed per page type, so a second alert registered with it in the same request
        // is not added.
        RegisterStartupScript(page, "AlertUser", "alert('" + ReplaceASC(text) + "');");
    }

    public void SetFocus(Page page, string clientId)
    {
        RegisterStartupScript(page, "SetFocus", "var c = document.getElementById('" + ReplaceASC(clientId) + "'); if (c) c.focus();");
    }

    // Through the page's ScriptManager so the script also runs after an asynchronous postback
    private void RegisterStartupScript(Page page, string key, string script)
    {
        // Without a ScriptManager the page's ClientScript registers the script; the true argument
        // adds the script tags.
        if (ScriptManager.GetCurrent(page) == null) page.ClientScript.RegisterStartupScript(page.GetType(), key, script, true);
        else ScriptManager.RegisterStartupScript(page, page.GetType(), key, script, true);
    }

    public void ClearAllControl(Control root, Page page)
    {
        foreach (Control control in root.Controls)
        {
            // The CheckBox branch also covers RadioButton, and ListControl covers drop-downs, list
            // boxes and check box lists. Each control's children are cleared afterwards, so nested
            // panels are reached.
            if (control is TextBox) ((TextBox)control).Text = "";
            else if (control is HiddenField) ((HiddenField)control).Value = "";
            else if (control is ListControl) ((ListControl)control).ClearSelection();
            else if (control is CheckBox) ((CheckBox)control).Checked = false;
            ClearAllControl(control, page);
        }
    }

    // Makes text safe inside a single or double quoted script string
    public string ReplaceASC(string text)
    {
        // Backslashes are doubled first so the ones added by later replacements are kept. O'Brien
        // <b> becomes O\'Brien \x3Cb>, and null becomes empty; escaping < keeps a </script> in the
        // text from closing the script block.
        return (text ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"")
            .Replace("\r", "").Replace("\n", "\\n").Replace("<", "\\x3C");
    }

    // The column of the first row, or "" when there is none
    public string RecordFind(string sql, string column)
    {
        using (SqlDataReader reader = new iERP_DataLayer().GetDataReader(sql))
        {
            // Disposing the reader also closes the connection that GetDataReader opened outside a
            // transaction. A column name missing from the result throws IndexOutOfRangeException.
            return reader.Read() ? reader[column].ToString() : "";
        }
    }

    public string FormatDate(DateTime date)
    {
        return date.ToString("yyyy-MM-dd");
    }

    public void UpdateUserAuditTrial(string userId, string description)
    {
        SqlParameter[] EP = new SqlParameter[2];
        EP[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
        // The id arrives as text and is converted to bigint when the command runs, so a
        // non-numeric id fails there.
        EP[0].Value = userId;
        EP[1] = new SqlParameter("@Description", SqlDbType.NVarChar, 500);
        EP[1].Value = description;
        new iERP_DataLayer().ExecuteNonQuery("UserAuditTrail_Manage", EP);
    }

    public void UpdateUserLogMaster(int userId, string hostName, string logAction)
    {
        SqlParameter[] EP = new SqlParameter[3];
        EP[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
        EP[0].Value = userId;
        EP[1] = new SqlParameter("@HostName", SqlDbType.NVarChar, 100);
        EP[1].Value = hostName;
        EP[2] = new SqlParameter("@LogAction", SqlDbType.NVarChar, 10);
        EP[2].Value = logAction;
        // The log action is limited to 10 characters and the host name to 100.
        new iERP_DataLayer().ExecuteNonQuery("UserLogMaster_Manage", EP);
    }
}
