/*
 * Logs the current user out: it writes a logout entry to the audit trail, deletes that user's
 * temporary chart image, then ends the session and redirects to the default page. Errors in the
 * audit and file steps are swallowed, so they don't stop the session from being ended.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class Admin_LogOut : System.Web.UI.Page
{
    private GeneralFunction GenFunction = new GeneralFunction();

    protected void Page_PreInit(object sender, EventArgs e)
    {
        Page.Theme = ConfigurationManager.AppSettings["ColorTheme"];
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        Page.Header.DataBind();

        try
        {
            ConfigurationManager.AppSettings.Set("DBType", "0");  // Default DbType [0]

            iERP_DataLayer dl = new iERP_DataLayer();
            // Single quotes in the user id are doubled so the value stays inside the SQL string
            // literal. A missing UserId throws here, and the entry is skipped.
            dl.ExcuteNonSQL("Execute UserAuditTrail_Manage '" + Session["UserId"].ToString().Replace("'", "''") + "','User Logged Out'");
        }
        catch (Exception ex)
        { }

        // Runs before the session is cleared because the image file name is built from
        // Session["UserId"].
        DeleteTempImages();

        Session.Abandon();
        Session.Clear();
        Response.Redirect("default.aspx");
    }


    private void DeleteTempImages()
    {
        try
        {
            // For example, user id 42 maps to ~/TempImages/ChartPicture42.png.
            String Path = Server.MapPath("~/TempImages/ChartPicture" + Session["UserId"].ToString() + ".png");

            if (System.IO.File.Exists(Path))
            {
                System.IO.File.Delete(Path);
            }

        }
        catch (Exception ex)
        { }
    }
}
