/*
 * Page code-behind that applies a theme from app settings before initialization, then on load
 * binds header expressions, sets the DBType app setting to "0", logs the session user and remote
 * host, and shows a version label chosen by GenFunction.ICDAS_VER().
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class CompanyInformation : System.Web.UI.Page
{
    GeneralFunction GenFunction = new GeneralFunction();
    private void Page_Init(object sender, EventArgs e)
    {
        
    }


    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Theme can only be set during PreInit.
        Page.Theme = System.Configuration.ConfigurationManager.AppSettings["ColorTheme"];
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        Page.Header.DataBind();
        ConfigurationManager.AppSettings.Set("DBType", "0");
        try
        {
            // A missing UserId converts to 0, and exceptions become a user alert instead of
            // stopping the load.
            GenFunction.UpdateUserLogMaster(Convert.ToInt32(Session["UserId"]), Request.ServerVariables["REMOTE_HOST"].ToString(), "a");
           
        }
        catch (Exception ex)
        {
            GenFunction.AlertUser(ex.Message, this.Page);
        }
        // Only 1 adds "Lite".
        if (GenFunction.ICDAS_VER() == 1)
        {
            lblApplicationVersion.Text = "VERSION : 2.1.1 Lite";
        }
        else
        {
            lblApplicationVersion.Text = "VERSION : 2.1.1";
        }
    }
}
