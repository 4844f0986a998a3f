/*
 * Applies the ColorTheme app setting as the page theme, and on every load opens a SQL Server
 * connection chosen by the DBType setting and rewrites projectmenu rows to match the result of
 * ICDAS_VER(). When the login button is clicked, the entered name and password go to the
 * UserMaster_Login procedure. A returned row's UserId, BusinessUnitId and BranchId are stored in
 * session before redirecting to CompanyInformation.aspx, while an empty result shows an alert
 * instead.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class Default : System.Web.UI.Page
{
    /// <summary>
    /// Supplies ICDAS_VER(), which picks the menu updates, and AlertUser, which reports a failed
    /// sign-in.
    /// </summary>
    GeneralFunction ObjFunctions = new GeneralFunction();
    PopulateObject FillObject = new PopulateObject();
    protected TextBox txtUserName;
    protected TextBox txtPassword;

    /// <summary>
    /// The theme is assigned in PreInit because ASP.NET allows Page.Theme to be set only up to this
    /// stage and throws if it is set later.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        Page.Theme =  System.Configuration.ConfigurationManager.AppSettings["ColorTheme"];
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        System.Reflection.Assembly[] arrAssemblies = System.Threading.Thread.GetDomain().GetAssemblies();
        System.Reflection.Assembly obj = null;
        for (int i = 0; i < arrAssemblies.Length; i++)
        {
            if (string.Compare(arrAssemblies[i].GetName().Name, "System.Web.DataVisualization") == 0)
            {
                obj = arrAssemblies[i];
                break;
            }
        }
        if (obj != null)
        {
            Version myVersion = obj.GetName().Version;
            var s = from t in obj.GetTypes() select t.Namespace;
            var namespaces = s.Distinct();
        }
        Page.Header.DataBind();
        // The same setting that chose the theme is copied into session on each load.
        Session["ColorTheme"] = System.Configuration.ConfigurationManager.AppSettings["ColorTheme"];
        SqlConnection SqlObjConn;
        // Only the exact string "0" selects ConnectionString; any other value, including a missing
        // setting, selects ConnectionString1. Either value is passed through Cryptography.Decrypt
        // before it is used as a connection string.
        if (System.Configuration.ConfigurationManager.AppSettings["DBType"] == "0")
        {
        string AppPreference = string.Empty;
        AppPreference = System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
        AppPreference = Cryptography.Decrypt(AppPreference);
        AppPreference = AppPreference.Replace("\\", "\\");
        SqlObjConn = new SqlConnection(AppPreference);
        }
        else
        {
            string AppPreference1 = string.Empty;
            AppPreference1 = System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString1"].ConnectionString;
            AppPreference1 = Cryptography.Decrypt(AppPreference1);
            AppPreference1 = AppPreference1.Replace("\\", "\\");
            SqlObjConn = new SqlConnection(AppPreference1);
        }//End if else DBType
        string sqlQuery = ""; string sqlQuery1 = "";
        string sqlQuery2 = ""; string sqlQuery3 = "";
        string sqlQuery4 = "";

        // The connection is opened outside the try, so a failure to open propagates out of
        // Page_Load instead of reaching the catch below.
        SqlObjConn.Open();
        sqlQuery4 = "UPDATE projectmenu SET MenuType='E' WHERE MenuCode IN(000001,000006,000018)";
        // When ICDAS_VER() returns 1, menuLock becomes 1 for codes 5 and 48 and the help names in
        // MenuInformation are switched to their Lite forms. Any other value sets menuLock to 0 and
        // switches them back.
        if (ObjFunctions.ICDAS_VER() == 1)
        {
            sqlQuery = "Update ProjectMenu SET menuLock=1 WHERE MenuCode IN (000005,000048)";
            // MenuInformation is cast to nvarchar(max) because SQL Server's replace does not
            // accept ntext, and the result is cast back to ntext to fit the column.
            sqlQuery1 = "UPDATE projectmenu SET MenuInformation =  cast(replace(cast(MenuInformation as nvarchar(max)),'UserGroup_help','UserGroupLite_help') as ntext) WHERE MenuCode=000004";
            sqlQuery2 = "UPDATE projectmenu SET MenuInformation =  cast(replace(cast(MenuInformation as nvarchar(max)),'Comm. Group_help','CommLite.Group_help') as ntext), MenuType='A' WHERE MenuCode=000002";
            sqlQuery3 = "UPDATE projectmenu SET MenuInformation =  cast(replace(cast(MenuInformation as nvarchar(max)),'Department_Help','DepartmentLite_Help') as ntext), MenuType='A' WHERE MenuCode=000003";
        }
        else
        {
            sqlQuery = "Update ProjectMenu SET menuLock=0 WHERE MenuCode IN (000005,000048)";
            sqlQuery1 = "UPDATE projectmenu SET MenuInformation =  cast(replace(cast(MenuInformation as nvarchar(max)),'UserGroupLite_help','UserGroup_help') as ntext)   WHERE MenuCode=000004";
            sqlQuery2 = "UPDATE projectmenu SET MenuInformation =  cast(replace(cast(MenuInformation as nvarchar(max)),'CommLite.Group_help','Comm. Group_help') as ntext) , MenuType='E'  WHERE MenuCode=000002";
            sqlQuery3 = "UPDATE projectmenu SET MenuInformation =  cast(replace(cast(MenuInformation as nvarchar(max)),'DepartmentLite_Help','Department_Help') as ntext), MenuType='E' WHERE MenuCode=000003";
        }//End ICDAS_VER if else    
      
        SqlCommand cmd = new SqlCommand(sqlQuery, SqlObjConn);
        SqlCommand cmd1 = new SqlCommand(sqlQuery1, SqlObjConn);
        SqlCommand cmd2 = new SqlCommand(sqlQuery2, SqlObjConn);
        SqlCommand cmd3 = new SqlCommand(sqlQuery3, SqlObjConn);
        SqlCommand cmd4 = new SqlCommand(sqlQuery4, SqlObjConn);
        try
        {
            // The five updates run in this order inside one try. An exception in any of them skips
            // the ones after it, and finally closes the connection whether or not all of them ran.
            cmd1.ExecuteNonQuery(); cmd4.ExecuteNonQuery(); cmd.ExecuteNonQuery();
            cmd2.ExecuteNonQuery(); cmd3.ExecuteNonQuery();
        }
        catch (Exception)
        {

        }
        finally
        {
            SqlObjConn.Close();
        }
    }//END PageLoad

    // SIGN IN: the user's ids go to the session that the other pages read
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        // The name and password travel as NVarChar(50) parameter values rather than being spliced
        // into SQL text.
        SqlParameter[] EP = new SqlParameter[2];
        EP[0] = new SqlParameter("@UserName", System.Data.SqlDbType.NVarChar, 50);
        EP[0].Value = txtUserName.Text;
        EP[1] = new SqlParameter("@Password", System.Data.SqlDbType.NVarChar, 50);
        EP[1].Value = txtPassword.Text;
        System.Data.DataTable dtUser = new iERP_DataLayer().GetDataSet("UserMaster_Login", EP).Tables[0];
        // With no matching row, the alert is shown and the method returns before any session key
        // is written.
        if (dtUser.Rows.Count == 0)
        {
            ObjFunctions.AlertUser("Invalid User Name or Password", this.Page);
            return;
        }
        // Only the first returned row is read, and its three ids are stored as strings.
        Session["UserId"] = dtUser.Rows[0]["UserId"].ToString();
        Session["BusinessUnitId"] = dtUser.Rows[0]["BusinessUnitId"].ToString();
        Session["BranchId"] = dtUser.Rows[0]["BranchId"].ToString();
        // Response.Redirect(string) ends the current response, so the page does not render after a
        // successful sign-in.
        Response.Redirect("CompanyInformation.aspx");
    }
   
}
