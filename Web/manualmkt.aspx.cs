/*
 * Lets a user pick an equipment item and a date range, then runs one stored procedure for that
 * item and range. On first load, Page_Load copies the user, business unit and branch ids from
 * session into hidden fields, defaults the range to yesterday through today, and fills the
 * equipment list filtered by branch. btnGenerate_Click then packs the range into one parameter,
 * executes the procedure, and records the outcome in the audit trail and a user alert.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;

public partial class ManualMKT : System.Web.UI.Page
{
    string PgAccess = "";
    PopulateObject FillObject = new PopulateObject();
    GeneralFunction GenFunction = new GeneralFunction();
  
    #region "Page Events"

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The theme has to be set in PreInit, because ASP.NET rejects theme changes later in the
        // page lifecycle.
        this.Page.Theme = ConfigurationManager.AppSettings["ColorTheme"];
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        this.Page.Header.DataBind();

        if (Request.QueryString["MDN"] != null)
        {
            Session["MENUNAME"] = Request.QueryString["MDN"];
        }

        PgAccess = Request.QueryString["PgAccess"];

        PgAccess.Substring(0, 1);
        PgAccess.Substring(1, 1);
        PgAccess.Substring(2, 1);
        PgAccess.Substring(3, 1);


        ConfigurationManager.AppSettings.Set("DBType", "0");

         
        // The client-side Validate() runs first, and a false return cancels the postback so
        // btnGenerate_Click never runs.
        btnGenerate.Attributes.Add("onClick", "return Validate();");
        

        if (!IsPostBack)
        {
            // These calls throw if any of the session values is missing, so the page needs an
            // existing logged-in session.
            hdnUserId.Value = Session["UserId"].ToString();
            hdnBusinessUnitId.Value = Session["BusinessUnitId"].ToString();
            hdnBranchId.Value = Session["BranchId"].ToString();
            txtFromDate.Text = GenFunction.FormatDate(DateTime.Now.AddDays(-1));
            txtToDate.Text = GenFunction.FormatDate(DateTime.Now);
            FillObject.FillDropDown("EquipmentMaster_Populate", "EquipmentStatus@TINYINT@0=2~BranchId@Bigint@0=" + hdnBranchId.Value, cmbInstrument, "Equipment");

        }

        else
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "jsCall", "resizeObject();", true);
        }

    }

    #endregion



    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        iERP_DataLayer clsiERP = new iERP_DataLayer();
        SqlParameter[] arrParams = new SqlParameter[2];


        try
        {
            arrParams[0] = new SqlParameter("@hdnRecordKeyId", SqlDbType.BigInt);
            arrParams[0].Value = cmbInstrument.SelectedValue;

            arrParams[1] = new SqlParameter("@txtFromToDate", SqlDbType.NVarChar, 50);
            // Both dates go into one string joined by "@", each as yyyy-MM-dd HH:mm:ss: the
            // from-date at midnight and the to-date at 23:59:00, so the end day is covered to its
            // last minute.
            arrParams[1].Value = Convert.ToDateTime(txtFromDate.Text).ToString("yyyy-MM-dd HH:mm:ss") + "@" + Convert.ToDateTime(txtToDate.Text + " 23:59:00").ToString("yyyy-MM-dd HH:mm:ss");      

            clsiERP.ExecuteNonQuery("Equipment_ManualMKT_Update", arrParams);   

            GenFunction.UpdateUserAuditTrial(Convert.ToString(Session["UserId"]), "Manaul MKT Generated Sucessfully");
            GenFunction.AlertUser("Manaul MKT Generated Sucessfully", this.Page);


        }
        catch
        {
            // Any exception, including an unparsable date, ends here; its details are dropped and
            // only a fixed failure message is logged and shown.
            GenFunction.UpdateUserAuditTrial(Convert.ToString(Session["UserId"]), "Manaul MKT Generation failed");
            GenFunction.AlertUser("Manaul MKT Generation failed", this.Page);
        }
        finally
        {
            clsiERP = null;
        }


    }
    
}
