/*
 * Lets a user create, load, save and delete equipment records, and probe a device for its PLC
 * code, total sensor count and version. Toolbar events drive the record actions against stored
 * procedures whose names are built from the toolbar's MainTable, "EquipmentMaster". The equipment
 * id and the biometric IP address are typed as four parts and joined with dots. The six access
 * user names and codes are joined with commas. The device check writes three request rows with
 * status 'SP', then a timer polls the write table until a reply appears. hdnBreakCheck is shared
 * by the timer tick, the break button and Page_Load to stop that polling.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


public partial class InstrumentConfig : System.Web.UI.Page
{
    PopulateObject FillObject = new PopulateObject();
    GeneralFunction GenFunction = new GeneralFunction();
    /// <summary>
    /// Holds the PgAccess query-string value, whose first four characters are read as separate
    /// flags; Page_Load needs at least four characters or Substring throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    string PgAccess = "";
    /// <summary>
    /// Passed by ref to ExecuteUpdateData in SaveData and reset to empty before and after each
    /// save, so no message carries over to a later save.
    /// </summary>
    string ReturnMessage = "";

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The theme must be assigned in PreInit, because ASP.NET rejects theme changes after that
        // stage; the name comes from the ColorTheme app setting.
        Page.Theme = System.Configuration.ConfigurationManager.AppSettings["ColorTheme"];
    }
    //==========================================
    // METHOD - PAGE LOAD
    //==========================================
    protected void Page_Load(object sender, EventArgs e)
    {            
        // To initialize Style sheet 
        Page.Header.DataBind();

        // Set tool bar events
        //==========================================
        // METHOD - EVENTS INITIALIZATION | START
        //==========================================
        PgAccess = Request.QueryString["PgAccess"];         
        // Each flag is one character, so "1101" gives view 1, add 1, delete 0 and modify 1; of
        // these, only IsAccDel is tested below, to enable Find.
        string IsAccView = PgAccess.Substring(0, 1);
        string IsAccAdd = PgAccess.Substring(1, 1);
        string IsAccDel = PgAccess.Substring(2, 1);
        string IsAccMod = PgAccess.Substring(3, 1);
        
        // Handlers are attached on every request, postbacks included, because event wiring is not
        // kept between requests and the toolbar raises these events during postback processing.
        iERPToolBar1.Caption = Request.QueryString["MNN"];
        iERPToolBar1.MainTable = "EquipmentMaster";
        iERPToolBar1.PageAccess = PgAccess;
        iERPToolBar1.ToolBarAdd += new EventHandler<ToolBarAddArgs>(this.ToolBar_Add);
        iERPToolBar1.ToolBarEdit += new EventHandler<ToolBarEditArgs>(this.ToolBar_Edit);
        iERPToolBar1.ToolBarSave += new EventHandler<ToolBarSaveArgs>(this.ToolBar_Save);
        iERPToolBar1.ToolBarDelete += new EventHandler<ToolBarDeleteArgs>(this.ToolBar_Delete);
        iERPToolBar1.ToolBarDeleteBulk += new EventHandler<ToolBarDeleteBulkArgs>(this.ToolBar_DeleteBulk);
        iERPToolBar1.ToolBarFind += new EventHandler<ToolBarFindArgs>(this.ToolBar_Find);
        iERPToolBar1.ToolBarHelp += new EventHandler<ToolBarHelpArgs>(this.ToolBar_Help);
        iERPToolBar1.ToolBarPrint += new EventHandler<ToolBarPrintArgs>(this.ToolBar_Print);
        iERPToolBar1.ToolBarRefresh += new EventHandler<ToolBarRefreshArgs>(this.ToolBar_Refresh);
        iERPToolBar1.ToolBarExit += new EventHandler<ToolBarExitArgs>(this.ToolBar_Exit);
        
        System.Configuration.ConfigurationManager.AppSettings.Set("DBType", "0");
        // The single-record delete is both disabled and hidden, so deletion happens only through
        // the bulk-delete path.
        iERPToolBar1.DisableDelete = true;
        iERPToolBar1.FindControl("tclDelete").Visible = false;
        // The same client keyup handler, extractNumber, is attached to the four id boxes, the four
        // IP boxes and the six access code boxes.
        txtEquipmentId1.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");
        txtEquipmentId2.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");
        txtEquipmentId3.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");
        txtEquipmentId4.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");

        txtBiometricIPAddress1.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");
        txtBiometricIPAddress2.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");
        txtBiometricIPAddress3.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");
        txtBiometricIPAddress4.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");

        txtaccessUseCode1.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");
        txtaccessUseCode2.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");
        txtaccessUseCode3.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");
        txtaccessUseCode4.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");
        txtaccessUseCode5.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");
        txtaccessUseCode6.Attributes.Add("onkeyup", "return extractNumber(this,0,'False');");

        txtEquipmentName.Attributes.Add("onkeypress", "javascript:return RestrictChar()");

        // Builds the check button's client onclick. It runs validateAvailabality when that
        // function exists and cancels on false, then shows a wait caption and disables the button.
        // Because a disabled button would not post itself, the script fires the postback
        // explicitly with the reference from GetPostBackEventReference.
        System.Text.StringBuilder StrBuild_AvailableClick = new System.Text.StringBuilder();
        StrBuild_AvailableClick.Append("if (typeof(validateAvailabality) == 'function') { ");
        StrBuild_AvailableClick.Append("if (validateAvailabality() == false) { return false; }} ");        
        StrBuild_AvailableClick.Append("this.value = 'Please wait...';");
        StrBuild_AvailableClick.Append("this.disabled = true;");
        StrBuild_AvailableClick.Append("document.all." + imgbtnCheckAvailable.ClientID + ".disabled = true;");
        StrBuild_AvailableClick.Append(this.Page.GetPostBackEventReference(imgbtnCheckAvailable));
        StrBuild_AvailableClick.Append(";");
        imgbtnCheckAvailable.Attributes.Add("onclick", StrBuild_AvailableClick.ToString());

        // Page_Load runs before control event handlers, so a "1" left by an earlier request is
        // acted on here. The timer is stopped and the progress panel hidden, and the flag is reset
        // so the next check can start.
        if (hdnBreakCheck.Value == "1")
        {
            tmrCheckInstrument.Enabled = false;
            hdnBreakCheck.Value = "0";
            divCheckInstrument.Visible = false;    
        }

        // METHOD - EVENTS INITIALIZATION | END
        //==========================================         
        #region On Page Load      
        if (!IsPostBack)
        {
            //==========================================
            // METHOD - PAGE INITIALIZATION | START
            //==========================================            
        
            hdnUserId.Value = Session["UserId"].ToString();
            // Session must hold UserId, BusinessUnitId and BranchId; ToString on a missing entry
            // throws NullReferenceException. The hidden fields carry these values across later
            // postbacks.
            hdnBusinessUnitId.Value = Session["BusinessUnitId"].ToString();
            hdnBranchId.Value = Session["BranchId"].ToString();
            hdnEquipmentType.Value = "";
            hdnEquipmentPLCCode.Value = "";
            hdnEquipmentPLCTotalSensor.Value = "";
            hdnEquipmentPLCVersion.Value = "";
              
            // On first load only, the toolbar is told to refresh its record list.
            iERPToolBar1.ToolBarAction(iERPToolBar.ToolBarActionArgs.RefreshRecord);
                      
            // Find is switched on only when the third access flag is "1".
            if (IsAccDel == "1")
            {
                iERPToolBar1.SetButtonMode(iERPToolBar.ToolBarButton.Find, true);
            }

            //==========================================
            // METHOD - PAGE INITIALIZATION | END
            //==========================================
        }
        else
        {
            // Solve to refresh table height initialization
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "jsCall", "resizeObject();", true);
        }
        #endregion On Page Load
    }
    //==========================================
    // METHOD - FUNCTIONS EVENTS
    //==========================================
    private void ToolBar_Add(object sender, ToolBarAddArgs e)
    {

        // When ICDAS_VER returns 1, the count of active equipment for the business unit is fetched
        // with BranchId 0, and a count of 6 or more blocks the add. The return leaves e.handled
        // unset. Any exception from the lookup is swallowed, so the add goes ahead when the count
        // cannot be read.
        if (GenFunction.ICDAS_VER() == 1)
        {
            iERP_DataLayer EDEL = new iERP_DataLayer();
            DataSet myDS = new DataSet();
            SqlParameter[] EP = new SqlParameter[2];
            EP[0] = new SqlParameter("@BusinessUnitId", System.Data.SqlDbType.BigInt);
            EP[0].Value = hdnBusinessUnitId.Value;
            EP[1] = new SqlParameter("@BranchId", System.Data.SqlDbType.BigInt);
            EP[1].Value = 0;
            try
            {
                myDS = EDEL.GetDataSet("EquipmentMaster_CheckActiveEquipment", EP);
                if (myDS.Tables[0].Rows.Count > 0)
                {
                    if (Convert.ToInt64(myDS.Tables[0].Rows[0]["ActiveEquipment"].ToString()) >= 6)
                    {
                        iERPToolBar1.GenFunction.AlertUser("Can not add more then 6 Equipment !!", this.Page);
                        return;
                    }
                }

            }
            catch (Exception)
            {
            }

        }


        // CLEAR DATA CONTROLS
        hdnRecordKeyId.Value = "0";               
        // Clears every control under divChildBody first; the lines that follow then set the fields
        // that need a non-blank default.
        ClearData(divChildBody);

        // Index 15 is the same default that BindDeviceWriteStatus restores when no device reply is
        // found.
        cmbActiveChannel.SelectedIndex = 15;
        txtEquipmentId1.Text = "";
        txtEquipmentId2.Text = "";
        txtEquipmentId3.Text = "";
        txtEquipmentId4.Text = "";
        txtBiometricIPAddress1.Text = "";
        txtBiometricIPAddress2.Text = "";
        txtBiometricIPAddress3.Text = "";
        txtBiometricIPAddress4.Text = "";
        txtBiometricBannerText.Text ="";
                
        hdnOldEquipmentType.Value = "";
        hdnEquipmentType.Value = "";    
        hdnEquipmentPLCCode.Value = "";
        hdnEquipmentPLCTotalSensor.Value = "";
        hdnEquipmentPLCVersion.Value = "";
        txtStatus.Text = "Active";
        chkDoorAccessUserNameDisplay.Text = "Disabled";
        chkDoorAccessUserNameDisplay.Checked = false;
        // Calling the handler with null arguments reapplies the panel visibility for the current
        // door access type and blanks the biometric fields.
        cmbDoorAccessType_SelectedIndexChanged(null,null);


        // SET FOCUS ON EQUIPMENT NAME
        iERPToolBar1.GenFunction.SetFocus(this.Page, txtEquipmentName.ClientID);  

        e.handled = true;
    }

    private void ToolBar_Edit(object sender, ToolBarEditArgs e)
    {       
        // Override editing record using popup search result
        e.handled = true;
        // RecordKey is comma-separated and only its first element, the record id, is used; "42,x"
        // gives hdnRecordKeyId "42".
        string[] pRecordKey = iERPToolBar1.RecordKey.Split(',');
        hdnRecordKeyId.Value = pRecordKey[0];

        iERP_DataLayer iERP_Data = new iERP_DataLayer();
        SqlDataReader reader = null;
        // With key "42" this builds "Execute [EquipmentMaster_ListData] 42"; SqlNumber turns a
        // non-numeric key into 0, and SqlName brackets the procedure name.
        string m_ProcedureName = "Execute " + SqlName(iERPToolBar1.MainTable + "_ListData") + " " + SqlNumber(hdnRecordKeyId.Value);

        try
        {                       
            reader = iERP_Data.GetDataReader(m_ProcedureName);
           
            if (reader.HasRows == true)
            {
                // Every row is copied into the same controls, so if several rows come back the
                // last one wins.
                while (reader.Read())
                {
                    //LOAD DATA INTO CONTROL                    
                    txtEquipmentName.Text = reader["EquipmentName"].ToString();   
                    hdnEquipmentId.Value = reader["EquipmentId"].ToString(); 
                    hdnEquipmentType.Value = reader["EquipmentType"].ToString(); 
                    hdnEquipmentPLCVersion.Value = reader["Version"].ToString(); 
                    // Keeps copies of the loaded id and type in separate hidden fields alongside
                    // the current values.
                    hdnOldEquipmentId.Value = hdnEquipmentId.Value;
                    hdnOldEquipmentType.Value = hdnEquipmentType.Value;                   
                    cmbEquipmnetLogRate.SelectedValue = reader["EquipmnetLogRate"].ToString();
                    cmbActiveChannel.SelectedValue = reader["ActiveChannel"].ToString();  
                    txtEquipmentType.Text = reader["EquipmentType"].ToString();

                    // Maps status 0, 1 and 2 to display text; any other value leaves txtStatus
                    // unchanged.
                    if (reader["EquipmentStatus"].ToString() == "0")
                    {
                        txtStatus.Text = "Active";
                    }
                    else if (reader["EquipmentStatus"].ToString() == "1")
                    {
                        txtStatus.Text = "Offline";
                    }
                    else if (reader["EquipmentStatus"].ToString() == "2")
                    {
                        txtStatus.Text = "Not Active";
                    }

                    string[] arrEquipmentId = reader["EquipmentId"].ToString().Split('.');
                    hdnEquipmentId.Value = reader["EquipmentId"].ToString(); 
                    txtEquipmentId1.Text = arrEquipmentId[0];                   
                    txtEquipmentId2.Text = arrEquipmentId[1];                   
                    txtEquipmentId3.Text = arrEquipmentId[2];                  
                    txtEquipmentId4.Text = arrEquipmentId[3];


                    // The door access type is set and its handler run before the biometric IP and
                    // banner are loaded. The handler blanks those boxes, so loading them earlier
                    // would lose them.
                    cmbDoorAccessType.SelectedValue = reader["DoorAccessType"].ToString();
                    cmbDoorAccessType_SelectedIndexChanged(null, null);

                    // Each optional group has its own empty catch, so a missing column or a short
                    // split skips only the rest of that group; boxes filled before the failure
                    // keep their values.
                    try
                    {
                        string[] arrEquipmentIpadd = reader["BiometricIPAddress"].ToString().Split('.');
                        hdnBiometricIPAddress.Value = reader["BiometricIPAddress"].ToString(); 
                        txtBiometricIPAddress1.Text = arrEquipmentIpadd[0];
                        txtBiometricIPAddress2.Text = arrEquipmentIpadd[1];
                        txtBiometricIPAddress3.Text = arrEquipmentIpadd[2];
                        txtBiometricIPAddress4.Text = arrEquipmentIpadd[3];
                    }
                    catch { }

                    try
                    {
                        txtBiometricBannerText.Text = reader["BiometricBannerText"].ToString();
                    }
                    catch { }

                    try
                    {
                        chkDoorAccessUserNameDisplay.Checked = Convert.ToBoolean(reader["DoorAccessUserNameDisplay"]);
                        if (chkDoorAccessUserNameDisplay.Checked)
                        {
                            chkDoorAccessUserNameDisplay.Text = "Enabled";
                        }
                        else
                        {
                            chkDoorAccessUserNameDisplay.Text = "Disabled";
                        }
                    }
                    catch { }

                    try
                    {                       
                        // Up to six comma-separated names fill the boxes and their hidden copies.
                        // SaveData compares the two to send a write request only for changed
                        // entries.
                        string[] arrUser = reader["EquipmentAccessUserName"].ToString().Split(',');
                        txtaccessUseName1.Text = arrUser[0];
                        txtaccessUseName2.Text = arrUser[1];
                        txtaccessUseName3.Text = arrUser[2];
                        txtaccessUseName4.Text = arrUser[3];
                        txtaccessUseName5.Text = arrUser[4];
                        txtaccessUseName6.Text = arrUser[5];
                        hdnaccessUseName1.Value = arrUser[0];
                        hdnaccessUseName2.Value = arrUser[1];
                        hdnaccessUseName3.Value = arrUser[2];
                        hdnaccessUseName4.Value = arrUser[3];
                        hdnaccessUseName5.Value = arrUser[4];                        
                        hdnaccessUseName6.Value = arrUser[5];                       
                    }
                    catch { }

                    try
                    {                        
                        string[] arrUserCode = reader["EquipmentAccessUserCode"].ToString().Split(',');
                        txtaccessUseCode1.Text = arrUserCode[0];
                        txtaccessUseCode2.Text = arrUserCode[1];
                        txtaccessUseCode3.Text = arrUserCode[2];
                        txtaccessUseCode4.Text = arrUserCode[3];
                        txtaccessUseCode5.Text = arrUserCode[4];
                        txtaccessUseCode6.Text = arrUserCode[5];
                        hdnaccessUseCode1.Value = arrUserCode[0];
                        hdnaccessUseCode2.Value = arrUserCode[1];
                        hdnaccessUseCode3.Value = arrUserCode[2];
                        hdnaccessUseCode4.Value = arrUserCode[3];
                        hdnaccessUseCode5.Value = arrUserCode[4];
                        hdnaccessUseCode6.Value = arrUserCode[5];
                    }
                    catch { }
                }

                // SET FOCUS ON EQUIPMENT NAME
                iERPToolBar1.GenFunction.SetFocus(this.Page, txtEquipmentName.ClientID);  
            }
        }
        catch (Exception ex)
        {
            // ReplaceASC is applied to the exception text before it is shown, and e.handled is set
            // back to false.
            iERPToolBar1.GenFunction.AlertUser(iERPToolBar1.GenFunction.ReplaceASC(ex.Message), this.Page);
            e.handled = false;
        }
        finally
        {
            // The reader is disposed in finally, so it is released on both the success and the
            // error path.
            if (reader != null) reader.Dispose();
            iERP_Data = null;
        }

    }

    private void ToolBar_Save(object sender, ToolBarSaveArgs e)
    {        
        // Failed validators stop the save before any transaction is opened.
        if (!this.Page.IsValid)
        {
            e.handled = false;
            return;
        }

        ReturnMessage = "";
        iERP_DataLayer iERP_Data = new iERP_DataLayer();
        
        // SaveData runs inside a transaction on the same data layer object; true commits and false
        // rolls back.
        iERP_Data.DataBeginTran();
        e.handled = SaveData(iERP_Data);
        if (e.handled)
        {
            iERP_Data.DataCommitTran();
        }
        else
        {
            iERP_Data.DataRollback();
        }

        // In add mode ("A") the key is reset to 0 after the save, replacing the id that SaveData
        // stored from the server.
        if (iERPToolBar1.PageMode == "A") hdnRecordKeyId.Value = "0";
        ReturnMessage = "";
        iERP_Data = null;
    }

    /// <summary>
    /// DeleteData returns 0 on success and 1 on failure, so negating it makes e.handled true only
    /// when the delete succeeded.
    /// </summary>
    private void ToolBar_Delete(object sender, ToolBarDeleteArgs e)
    {      
        e.handled = true;
        iERP_DataLayer iERP_Data = new iERP_DataLayer();
        
        int m_ReturnValue = 0; 
        string[] pRecordKey = iERPToolBar1.RecordKey.Split(',');
        hdnRecordKeyId.Value = pRecordKey[0];

        m_ReturnValue = DeleteData(iERP_Data, hdnRecordKeyId.Value, true);

        e.handled = !Convert.ToBoolean(m_ReturnValue);
        
        iERP_Data = null;
    }

    /// <summary>
    /// Each key gets its own call, with its own transaction and no per-record prompt. The return
    /// values add up to the number of failures, and any failure at all produces the single "Delete
    /// Failed" alert.
    /// </summary>
    private void ToolBar_DeleteBulk(object sender, ToolBarDeleteBulkArgs e)
    {
        e.handled = true;
        iERP_DataLayer iERP_Data = new iERP_DataLayer();
        int m_ReturnValue = 0;
        int i;

        string[] pRecordKey = iERPToolBar1.RecordKey.Split(',');
        for (i = 0; i < pRecordKey.Length; i++)
        {           
            hdnRecordKeyId.Value = pRecordKey[i];
            // DELETE DATA
            m_ReturnValue += DeleteData(iERP_Data, hdnRecordKeyId.Value, false);
        }

        if (m_ReturnValue == 0)
        {
            iERPToolBar1.GenFunction.AlertUser(iERPToolBar1.Caption + " Delete Successfully...", this.Page);
        }
        else
        {
            iERPToolBar1.GenFunction.AlertUser(iERPToolBar1.Caption + " Delete Failed...", this.Page);
        }
        iERP_Data = null;
    }

    /// <summary>
    /// Find, Help, Print, Refresh and Exit only mark the event handled and do nothing else here.
    /// </summary>
    private void ToolBar_Find(object sender, ToolBarFindArgs e)
    {
        e.handled = true;
    }

    private void ToolBar_Help(object sender, ToolBarHelpArgs e)
    {
        e.handled = true;
    }

    private void ToolBar_Print(object sender, ToolBarPrintArgs e)
    {
        e.handled = true;
    }

    private void ToolBar_Refresh(object sender, ToolBarRefreshArgs e)
    {
        e.handled = true;
    }

    private void ToolBar_Exit(object sender, ToolBarExitArgs e)
    {
        e.handled = true;
    }
    //==========================================
    // END - BUTTON COMMANDS | END
    //==========================================

    // CLEAR DATA IN CONTROLS
    private void ClearData(System.Web.UI.Control cRoot)
    {
        // Delegates to ClearAllControl, which receives the root control and the page.
        iERPToolBar1.GenFunction.ClearAllControl(cRoot, this.Page);
    }

    // DELETE DATA USING EXECUTE SUITABLE PROCEDURE
    private int DeleteData(iERP_DataLayer EDEL, string cRecordKey, bool promptMessage)
    {
        // ExecuteDeleteData receives the page rather than cRecordKey, and both callers set
        // hdnRecordKeyId to the key first. A nonzero server result commits, and zero rolls back
        // and returns 1.
        EDEL.DataBeginTran();
        int m_ReturnValue = 0;
        long m_ReturnServer;

        m_ReturnServer = EDEL.ExecuteDeleteData(EDEL, this.Page, promptMessage, iERPToolBar1.MainTable + "_Delete");

        if (m_ReturnServer != 0)
        {
            // COMMIT TRANSACTION   
            EDEL.DataCommitTran();            
        }
        else
        {
            EDEL.DataRollback();
            m_ReturnValue = 1;
        }
        return m_ReturnValue;
    }

    // SAVE DATA USING EXECUTE SUITABLE PROCEDURE
    private bool SaveData(iERP_DataLayer EDEL)
    {
        bool m_ReturnValue = false;
        long m_ReturnServer;

        hdnEquipmentId.Value = String.Empty;
        for (int i = 0; i <= 3; i++)
        {

            if (i == 0)
            {
                hdnEquipmentId.Value = hdnEquipmentId.Value + txtEquipmentId1.Text + ".";
            }

            if (i == 1)
            {
                hdnEquipmentId.Value = hdnEquipmentId.Value + txtEquipmentId2.Text + ".";
            }

            if (i == 2)
            {
                hdnEquipmentId.Value = hdnEquipmentId.Value + txtEquipmentId3.Text + ".";
            }

            if (i == 3)
            {
                hdnEquipmentId.Value = hdnEquipmentId.Value + txtEquipmentId4.Text;
            }

        }


        // Joins the four biometric IP boxes the same way as the equipment id.
        hdnBiometricIPAddress.Value = String.Empty;
        for (int i = 0; i <= 3; i++)
        {

            if (i == 0)
            {
                hdnBiometricIPAddress.Value = hdnBiometricIPAddress.Value + txtBiometricIPAddress1.Text + ".";
            }

            if (i == 1)
            {
                hdnBiometricIPAddress.Value = hdnBiometricIPAddress.Value + txtBiometricIPAddress2.Text + ".";
            }

            if (i == 2)
            {
                hdnBiometricIPAddress.Value = hdnBiometricIPAddress.Value + txtBiometricIPAddress3.Text + ".";
            }

            if (i == 3)
            {
                hdnBiometricIPAddress.Value = hdnBiometricIPAddress.Value + txtBiometricIPAddress4.Text;
            }

        }

        // The comment text comes from the toolbar's txtComments TextBox; FindControl must find it,
        // or the cast yields null and reading Text throws.
        hdnLoginComments.Value = ((TextBox)iERPToolBar1.FindControl("txtComments")).Text; 
        hdnEquipmentType.Value = txtEquipmentType.Text;
        hdnstatus.Value = "0";

        // Empty boxes keep their positions, for example "A,B,,,,". The split by index in Edit then
        // lines each name up with the same box.
        hdnAccessUserName.Value = txtaccessUseName1.Text
            + "," + txtaccessUseName2.Text
            + "," + txtaccessUseName3.Text
            + "," + txtaccessUseName4.Text
            + "," + txtaccessUseName5.Text
            + "," + txtaccessUseName6.Text ;

        hdnAccessUserCode.Value = txtaccessUseCode1.Text
            + "," + txtaccessUseCode2.Text
            + "," + txtaccessUseCode3.Text
            + "," + txtaccessUseCode4.Text
            + "," + txtaccessUseCode5.Text
            + "," + txtaccessUseCode6.Text;


        // Calls the MainTable_Manage procedure in the toolbar's current PageMode. A nonzero result
        // counts as success and is used as the record id.
        m_ReturnServer = EDEL.ExecuteUpdateData(EDEL, this.Page, true, iERPToolBar1.MainTable + "_Manage", iERPToolBar1.PageMode, ref ReturnMessage);
        if (m_ReturnServer != 0)
        {
            // PROCEDURE - UPDATE
            m_ReturnValue = true;
            
            hdnRecordKeyId.Value = m_ReturnServer.ToString();
            // For door access type "B", each of the six slots is checked in turn. A slot with both
            // a name and a code that differ from the loaded hidden copies queues an
            // EquipmentMasterWrite_Manage row with type 'BIOUSR', value name~code (for example
            // "Ann~12"), the joined biometric IP and status 'P'.
            if (cmbDoorAccessType.SelectedValue == "B")
            {
                if ((txtaccessUseName1.Text != "") && (txtaccessUseCode1.Text != ""))
                {
                    // Either the name or the code must have changed; when both still match the
                    // values loaded by Edit, no write row is added.
                    if (txtaccessUseName1.Text != hdnaccessUseName1.Value || txtaccessUseCode1.Text != hdnaccessUseCode1.Value)
                    {
                        EDEL.ExcuteNonSQL("Exec EquipmentMasterWrite_Manage 0,0," + hdnRecordKeyId.Value +
                            ",1," + SqlNumber(hdnUserId.Value) + ",'BIOUSR','" + SqlText(txtaccessUseName1.Text) +
                            "~" + SqlText(txtaccessUseCode1.Text) + "','" + SqlText(hdnBiometricIPAddress.Value) + "','P',''");
                    }
                }

                if ((txtaccessUseName2.Text != "") && (txtaccessUseCode2.Text != ""))
                {
                if (txtaccessUseName2.Text != hdnaccessUseName2.Value || txtaccessUseCode2.Text != hdnaccessUseCode2.Value)
                    {
                        EDEL.ExcuteNonSQL("Exec EquipmentMasterWrite_Manage 0,0," + hdnRecordKeyId.Value +
                            ",1," + SqlNumber(hdnUserId.Value) + ",'BIOUSR','" + SqlText(txtaccessUseName2.Text) +
                            "~" + SqlText(txtaccessUseCode2.Text) + "','" + SqlText(hdnBiometricIPAddress.Value) + "','P',''");
                    }
                }

                if ((txtaccessUseName3.Text != "") && (txtaccessUseCode3.Text != ""))
                {
                    if (txtaccessUseName3.Text != hdnaccessUseName3.Value || txtaccessUseCode3.Text != hdnaccessUseCode3.Value)
                    {
                        EDEL.ExcuteNonSQL("Exec EquipmentMasterWrite_Manage 0,0," + hdnRecordKeyId.Value +
                            ",1," + SqlNumber(hdnUserId.Value) + ",'BIOUSR','" + SqlText(txtaccessUseName3.Text) +
                            "~" + SqlText(txtaccessUseCode3.Text) + "','" + SqlText(hdnBiometricIPAddress.Value) + "','P',''");
                    }
                }


                if ((txtaccessUseName4.Text != "") && (txtaccessUseCode4.Text != ""))
                {
                    if (txtaccessUseName4.Text != hdnaccessUseName4.Value || txtaccessUseCode4.Text != hdnaccessUseCode4.Value)
                    {
                        EDEL.ExcuteNonSQL("Exec EquipmentMasterWrite_Manage 0,0," + hdnRecordKeyId.Value +
                            ",1," + SqlNumber(hdnUserId.Value) + ",'BIOUSR','" + SqlText(txtaccessUseName4.Text) +
                            "~" + SqlText(txtaccessUseCode4.Text) + "','" + SqlText(hdnBiometricIPAddress.Value) + "','P',''");
                    }
                }

                if ((txtaccessUseName5.Text != "") && (txtaccessUseCode5.Text != ""))
                {
                    if (txtaccessUseName5.Text != hdnaccessUseName5.Value || txtaccessUseCode5.Text != hdnaccessUseCode5.Value)
                    {
                        EDEL.ExcuteNonSQL("Exec EquipmentMasterWrite_Manage 0,0," + hdnRecordKeyId.Value +
                            ",1," + SqlNumber(hdnUserId.Value) + ",'BIOUSR','" + SqlText(txtaccessUseName5.Text) +
                            "~" + SqlText(txtaccessUseCode5.Text) + "','" + SqlText(hdnBiometricIPAddress.Value) + "','P',''");
                    }
                }
                if ((txtaccessUseName6.Text != "") && (txtaccessUseCode6.Text != ""))
                {
                    if (txtaccessUseName6.Text != hdnaccessUseName6.Value || txtaccessUseCode6.Text != hdnaccessUseCode6.Value)
                    {
                        EDEL.ExcuteNonSQL("Exec EquipmentMasterWrite_Manage 0,0," + hdnRecordKeyId.Value +
                            ",1," + SqlNumber(hdnUserId.Value) + ",'BIOUSR','" + SqlText(txtaccessUseName6.Text) +
                            "~" + SqlText(txtaccessUseCode6.Text) + "','" + SqlText(hdnBiometricIPAddress.Value) + "','P',''");
                    }
                }
            }
                    
        }
        return m_ReturnValue;
    }

    // QUOTE TEXT VALUE FOR SQL STRING LITERAL
    private static string SqlText(string value)
    {
        // Doubles single quotes so the value can sit inside a SQL string literal: "O'Neil" becomes
        // "O''Neil", and null becomes empty.
        return (value ?? string.Empty).Replace("'", "''");
    }

    // QUOTE OBJECT NAME FOR SQL STATEMENT
    private static string SqlName(string value)
    {
        // Wraps the name in brackets and doubles any closing bracket, so "a]b" becomes "[a]]b]".
        return "[" + (value ?? string.Empty).Replace("]", "]]") + "]";
    }

    // CONVERT NUMERIC VALUE FOR SQL STATEMENT
    private static long SqlNumber(string value)
    {
        // TryParse sets the out value to 0 on failure, so "12a", null or an overflowing number all
        // yield 0.
        long m_Number;
        long.TryParse(value, out m_Number);
        return m_Number;
    }

    //==========================================
    // METHOD - ORG METHODS | METHODS
    //==========================================
    protected void Refreshdropdown(string ProcName, string Para, DropDownList ddl, string dtext)
    {
        // Picks the FillDropDown overload depending on whether a parameter string was supplied,
        // then moves focus to the list.
        if (Para != string.Empty)
        {
            iERPToolBar1.FillObject.FillDropDown(ProcName, Para, ddl, dtext);
        }
        else
        {
            iERPToolBar1.FillObject.FillDropDown(ProcName, ddl, dtext);
        }
        iERPToolBar1.GenFunction.SetFocus(this.Page, ddl.ClientID);
    }

    //==========================================
    // METHOD - ORG METHODS | EVENTS
    //==========================================
    protected void imgbtnimgbtnBreakCheck_Click(object sender, ImageClickEventArgs e)
    {
        // Removes the pending 'SP' request rows for this business unit and sets the flag that
        // stops polling; the id goes through SqlNumber before it is put between quotes.
        iERP_DataLayer iERP_Data = new iERP_DataLayer();
        iERP_Data.ExcuteNonSQL("Delete from EquipmentMasterWrite Where [Status]= 'SP' and BusinessUnitId='" + SqlNumber(hdnBusinessUnitId.Value) + "'");
        hdnBreakCheck.Value = "1";
    }

    protected void imgbtnCheckAvailable_Click(object sender, ImageClickEventArgs e)
    {
        // The id is joined here as well as in SaveData, because the check can run before any save
        // has built it.
        hdnEquipmentId.Value = String.Empty;

        int i;
        for (i = 0; i <= 3; i++)
        {

            if (i == 0)
            {
                hdnEquipmentId.Value = hdnEquipmentId.Value + txtEquipmentId1.Text + ".";
            }

            if (i == 1)
            {
                hdnEquipmentId.Value = hdnEquipmentId.Value + txtEquipmentId2.Text + ".";
            }

            if (i == 2)
            {
                hdnEquipmentId.Value = hdnEquipmentId.Value + txtEquipmentId3.Text + ".";
            }

            if (i == 3)
            {
                hdnEquipmentId.Value = hdnEquipmentId.Value + txtEquipmentId4.Text;
            }
        }
       
        // Sends three requests with status 'SP' (code, total sensor and version), each carrying
        // the dotted id as its value and record id 0. The panel and timer are then started so the
        // replies can be polled.
        GetDeviceValue("0", "0", hdnUserId.Value, "PLCC", "PLC Code", hdnEquipmentId.Value, "SP", "");
        GetDeviceValue("0", "0", hdnUserId.Value, "PLCTS", "PLC Total Sensor", hdnEquipmentId.Value, "SP", "");
        GetDeviceValue("0", "0", hdnUserId.Value, "PLCV", "PLC Version", hdnEquipmentId.Value, "SP", "");
        divCheckInstrument.Visible = true;
        tmrCheckInstrument.Enabled = true;

    }

    /// <summary>
    /// The timer is stopped while a check runs so ticks cannot overlap. On success the panel is
    /// hidden. On a 'F' reply BindDeviceWriteStatus has set hdnBreakCheck to "1", so polling stops
    /// with a failure message; otherwise the timer is restarted for another poll.
    /// </summary>
    protected void tmrCheckInstrument_OnTick(object sender, System.EventArgs e)
    {
        tmrCheckInstrument.Enabled = false;
        if (BindDeviceWriteStatus())
        {
            divCheckInstrument.Visible = false;
            iERPToolBar1.GenFunction.AlertUser("Equipment Recognized Successfully", this.Page);
        }
        else
        {
            if (hdnBreakCheck.Value == "1")
            {
                divCheckInstrument.Visible = false;
                hdnBreakCheck.Value = "0";
                iERPToolBar1.GenFunction.AlertUser("Equipment Not Recognized, Please Try Again", this.Page);
            }
            else
            {
                tmrCheckInstrument.Enabled = true;
            }
        }
    }

    /// <summary>
    /// Inside this method hdnRecordKeyId is the string argument, not the hidden field. The string
    /// values are converted to the declared SqlDbTypes when the procedure runs, and a failure is
    /// shown to the user as an alert.
    /// </summary>
    protected void GetDeviceValue(string hdnRecordKeyId, string DeviceMasterParameterNo, string UserId, string SettingParameterType, string SettingParameterLabel, string SettingParameterValue, string Status, string Comments)
    {
        iERP_DataLayer EDEL = new iERP_DataLayer();
        SqlParameter[] EP;

        try
        {
            EP = new SqlParameter[10];

            EP[0] = new SqlParameter("@hdnBusinessUnitId", System.Data.SqlDbType.BigInt);
            EP[0].Value = hdnBusinessUnitId.Value;

            EP[1] = new SqlParameter("@hdnBranchId", System.Data.SqlDbType.BigInt);
            EP[1].Value = hdnBranchId.Value;

            EP[2] = new SqlParameter("@EquipmentMasterId", System.Data.SqlDbType.BigInt);
            EP[2].Value = hdnRecordKeyId;

            // TinyInt accepts only 0 to 255; callers here pass "0".
            EP[3] = new SqlParameter("@EquipmentMasterParameterNo", System.Data.SqlDbType.TinyInt);
            EP[3].Value = DeviceMasterParameterNo;

            EP[4] = new SqlParameter("@UserId", System.Data.SqlDbType.BigInt);
            EP[4].Value = UserId;

            EP[5] = new SqlParameter("@SettingParameterType", System.Data.SqlDbType.NVarChar, 1000);
            EP[5].Value = SettingParameterType;

            EP[6] = new SqlParameter("@SettingParameterLabel", System.Data.SqlDbType.NVarChar, 1000);
            EP[6].Value = SettingParameterLabel;

            EP[7] = new SqlParameter("@SettingParameterValue", System.Data.SqlDbType.NVarChar, 1000);
            EP[7].Value = SettingParameterValue;

            EP[8] = new SqlParameter("@Status", System.Data.SqlDbType.NVarChar, 10);
            EP[8].Value = Status;

            EP[9] = new SqlParameter("@Comments", System.Data.SqlDbType.NVarChar, 255);
            EP[9].Value = Comments;

            EDEL.ExecuteNonQuery("EquipmentMasterWrite_Manage", EP);
        }
        catch (Exception ex)
        {
            iERPToolBar1.GenFunction.AlertUser(ex.Message, this.Page);
        }
        finally
        {
            EDEL = null;
        }
    }

    /// <summary>
    /// Lists write rows for this business unit with status filter "SD,F", which fits the
    /// five-character parameter. It returns true only after a reply that is not 'F' has been read,
    /// stored and cleared. An empty result or any exception returns false, which keeps the timer
    /// polling.
    /// </summary>
    private bool BindDeviceWriteStatus()
    {
        bool m_ReturnValue = false;

        iERP_DataLayer EDEL = new iERP_DataLayer();
        DataSet myDS = new DataSet();
        SqlParameter[] EP = new SqlParameter[5];

        EP[0] = new SqlParameter("@BusinessUnitId", System.Data.SqlDbType.BigInt);
        EP[0].Value = hdnBusinessUnitId.Value;

        EP[1] = new SqlParameter("@BranchId", System.Data.SqlDbType.BigInt);
        EP[1].Value = 0;

        EP[2] = new SqlParameter("@EquipmentMasterId", System.Data.SqlDbType.NVarChar, 500);
        EP[2].Value = "";

        EP[3] = new SqlParameter("@UserId", System.Data.SqlDbType.BigInt);
        EP[3].Value = 0;

        EP[4] = new SqlParameter("@Status", System.Data.SqlDbType.NVarChar, 5);
        EP[4].Value = "SD,F";
        try
        {
            myDS = EDEL.GetDataSet("EquipmentMasterWrite_ListData", EP);

            if (myDS.Tables[0].Rows.Count > 0)
            {
                // Only the first row decides failure; a 'F' there sets the stop flag and deletes
                // the 'F' rows.
                if (myDS.Tables[0].Rows[0]["Status"].ToString() == "F")
                {
                    hdnBreakCheck.Value = "1";
                    EDEL.ExcuteNonSQL("Delete from EquipmentMasterWrite Where [Status]= 'F' and BusinessUnitId='" + SqlNumber(hdnBusinessUnitId.Value) + "'");
                    m_ReturnValue = false;
                }
                else
                {
                    // Every row is scanned and its value stored by parameter type, so row order
                    // does not matter among 'SD' rows.
                    for (int i = 0; i < myDS.Tables[0].Rows.Count; i++)
                    {
                        if (myDS.Tables[0].Rows[i]["SettingParameterType"].ToString() == "PLCC")
                        {
                            hdnEquipmentPLCCode.Value = myDS.Tables[0].Rows[i]["SettingParameterValue"].ToString();
                        }

                        if (myDS.Tables[0].Rows[i]["SettingParameterType"].ToString() == "PLCTS")
                        {
                            hdnEquipmentPLCTotalSensor.Value = myDS.Tables[0].Rows[i]["SettingParameterValue"].ToString();
                            // A sensor count that is not in the list makes SelectedValue throw,
                            // and the empty catch then turns the whole check into false.
                            cmbActiveChannel.SelectedValue = hdnEquipmentPLCTotalSensor.Value;
                        }

                        if (myDS.Tables[0].Rows[i]["SettingParameterType"].ToString() == "PLCV")
                        {
                            hdnEquipmentPLCVersion.Value = myDS.Tables[0].Rows[i]["SettingParameterValue"].ToString();
                        }
                    }

                    // The equipment type is looked up by joining code and sensor count, so code
                    // "X" with 16 sensors searches for "X16".
                    hdnEquipmentType.Value = iERPToolBar1.GenFunction.RecordFind("Exec EquipmentType_ListData '','" + SqlText(hdnEquipmentPLCCode.Value + hdnEquipmentPLCTotalSensor.Value) + "'","EquipmentType");
                    txtEquipmentType.Text = hdnEquipmentType.Value;
                    hdnOldEquipmentId.Value = hdnEquipmentId.Value;
                    // Deleting the 'SD' rows after reading them means the next check cannot pick
                    // up this reply again.
                    EDEL.ExcuteNonSQL("Delete from EquipmentMasterWrite Where [Status]= 'SD' and BusinessUnitId='" + SqlNumber(hdnBusinessUnitId.Value) + "'");
                    txtStatus.Text = "Active";
                    m_ReturnValue = true;
                }
            }
            else
            {                
                // No reply yet: the device fields are cleared and the status is shown as "Not
                // Active".
                hdnEquipmentType.Value = "";
                hdnEquipmentPLCCode.Value = "";
                hdnEquipmentPLCTotalSensor.Value = "";
                hdnEquipmentPLCVersion.Value = "";
                cmbActiveChannel.SelectedIndex = 15;
                txtStatus.Text = "Not Active";
                txtEquipmentType.Text = "";             
            }

        }
        catch
        {           
        }
        finally
        {
            EDEL = null;
        }
        return m_ReturnValue;
    }

    /// <summary>
    /// Every call first restores the default panels and blanks the biometric IP and banner boxes.
    /// Then "N" hides door access, "P" hides the biometric IP panel, and "B" shows all six access
    /// code panels; any other value keeps the defaults.
    /// </summary>
    protected void cmbDoorAccessType_SelectedIndexChanged(object sender, EventArgs e)
    {
        pnlDoorAccess.Visible = true;
        pnlBiometricIpAddress.Visible = true;
        pnlaccessUseCode1.Visible = false;
        pnlaccessUseCode2.Visible = false;
        pnlaccessUseCode3.Visible = false;
        pnlaccessUseCode4.Visible = false;
        pnlaccessUseCode5.Visible = false;
        pnlaccessUseCode6.Visible = false;

        txtBiometricIPAddress1.Text = "";
        txtBiometricIPAddress2.Text = "";
        txtBiometricIPAddress3.Text = "";
        txtBiometricIPAddress4.Text = "";
        txtBiometricBannerText.Text = "";

        if (cmbDoorAccessType.SelectedValue == "N")
        {
            pnlDoorAccess.Visible = false;
        }
        else if (cmbDoorAccessType.SelectedValue == "P")
        {
            pnlBiometricIpAddress.Visible = false;
        }
        else if (cmbDoorAccessType.SelectedValue == "B")
        {
            pnlaccessUseCode1.Visible = true;
            pnlaccessUseCode2.Visible = true;
            pnlaccessUseCode3.Visible = true;
            pnlaccessUseCode4.Visible = true;
            pnlaccessUseCode5.Visible = true;
            pnlaccessUseCode6.Visible = true;
        }
    }

    /// <summary>
    /// Keeps the checkbox label in step with its state, using the same text that Edit sets when
    /// loading a record.
    /// </summary>
    protected void chkDoorAccessUserNameDisplay_CheckedChanged(object sender, EventArgs e)
    {
        if (chkDoorAccessUserNameDisplay.Checked)
        {
            chkDoorAccessUserNameDisplay.Text = "Enabled";
        }
        else
        {
            chkDoorAccessUserNameDisplay.Text = "Disabled";
        }
    }
}

//==========================================
// END - CLASS | CLASS
//==========================================
