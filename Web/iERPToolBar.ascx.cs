/*
 * Runs the record tool bar as a small state machine kept in ViewState: PageMode "" is view, "A"
 * add and "E" edit, and SetMode enables buttons from that mode and the PageAccess flags. Each
 * click first sets the mode or key, then raises its event to the page; the page's handler reports
 * through handled whether the new mode stays. Find fills the record list from the
 * MainTable_Populate procedure, and Edit and Delete take their keys from what is selected there.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// The page's handler sets handled. For Add and Edit it keeps the mode the click entered; for Save
/// it returns the bar to view mode. The other clicks ignore it.
/// </summary>
public class ToolBarAddArgs : EventArgs { public bool handled; }
public class ToolBarEditArgs : EventArgs { public bool handled; }
public class ToolBarSaveArgs : EventArgs { public bool handled; }
public class ToolBarDeleteArgs : EventArgs { public bool handled; }
public class ToolBarDeleteBulkArgs : EventArgs { public bool handled; }
public class ToolBarFindArgs : EventArgs { public bool handled; }
public class ToolBarHelpArgs : EventArgs { public bool handled; }
public class ToolBarPrintArgs : EventArgs { public bool handled; }
public class ToolBarRefreshArgs : EventArgs { public bool handled; }
public class ToolBarExitArgs : EventArgs { public bool handled; }

/// <summary>
/// Record tool bar of the pages: Add, Edit, Save, Delete, Find, Help, Print, Refresh and Exit, following
/// PageAccess (view, add, delete, modify). Find lists the records of MainTable_Populate; Edit and Delete act on
/// the records chosen there.
/// </summary>
public partial class iERPToolBar : UserControl
{
    public enum ToolBarActionArgs { RefreshRecord }
    /// <summary>
    /// Names must match the button IDs, since SetButtonMode finds each button as "btn" plus the
    /// name.
    /// </summary>
    public enum ToolBarButton { Add, Edit, Save, Delete, Find, Help, Print, Refresh, Exit }

    protected Label lblCaption;
    protected ListBox lstRecordList;
    protected TextBox txtComments;

    public GeneralFunction GenFunction = new GeneralFunction();
    public PopulateObject FillObject = new PopulateObject();

    public event EventHandler<ToolBarAddArgs> ToolBarAdd;
    public event EventHandler<ToolBarEditArgs> ToolBarEdit;
    public event EventHandler<ToolBarSaveArgs> ToolBarSave;
    public event EventHandler<ToolBarDeleteArgs> ToolBarDelete;
    public event EventHandler<ToolBarDeleteBulkArgs> ToolBarDeleteBulk;
    public event EventHandler<ToolBarFindArgs> ToolBarFind;
    public event EventHandler<ToolBarHelpArgs> ToolBarHelp;
    public event EventHandler<ToolBarPrintArgs> ToolBarPrint;
    public event EventHandler<ToolBarRefreshArgs> ToolBarRefresh;
    public event EventHandler<ToolBarExitArgs> ToolBarExit;

    public string Caption
    {
        get { return lblCaption.Text; }
        set { lblCaption.Text = value; }
    }

    /// <summary>
    /// The base name of the procedure Find calls: MainTable plus "_Populate".
    /// </summary>
    public string MainTable { get; set; }
    public string PageAccess { get; set; }
    /// <summary>
    /// When true, Delete stays disabled whatever PageAccess allows.
    /// </summary>
    public bool DisableDelete { get; set; }

    public string PageMode
    {
        // Kept in ViewState so the mode survives postbacks; an unset value reads as "", which is
        // view mode.
        get { return Convert.ToString(ViewState["PageMode"]); }
        set { ViewState["PageMode"] = value; }
    }

    public string RecordKey
    {
        // Comma-separated keys taken from the record list, or "" in add mode.
        get { return Convert.ToString(ViewState["RecordKey"]); }
        set { ViewState["RecordKey"] = value; }
    }

    // Access flags in PageAccess: 0 view, 1 add, 2 delete, 3 modify
    private bool HasAccess(int index)
    {
        // "1101" allows view, add and modify but not delete; null, or a string too short for the
        // index, denies.
        return PageAccess != null && PageAccess.Length > index && PageAccess[index] == '1';
    }

    /// <summary>
    /// Throws if the control holds no Button with that ID.
    /// </summary>
    public void SetButtonMode(ToolBarButton button, bool enabled)
    {
        ((Button)FindControl("btn" + button)).Enabled = enabled;
    }

    public void ToolBarAction(ToolBarActionArgs action)
    {
        // Refresh only resets the buttons to view mode; RecordKey is kept.
        if (action == ToolBarActionArgs.RefreshRecord) SetMode("");
    }

    // "" view mode; "A" add; "E" edit
    private void SetMode(string pageMode)
    {
        // With PageAccess "1111", mode "" enables Add, Edit, Delete and Find and disables Save,
        // while "A" or "E" enables only Save.
        bool viewMode = pageMode == "";
        PageMode = pageMode;
        SetButtonMode(ToolBarButton.Add, viewMode && HasAccess(1));
        SetButtonMode(ToolBarButton.Edit, viewMode && HasAccess(3));
        SetButtonMode(ToolBarButton.Delete, viewMode && HasAccess(2) && !DisableDelete);
        SetButtonMode(ToolBarButton.Find, viewMode && HasAccess(0));
        SetButtonMode(ToolBarButton.Save, !viewMode);
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        // Mode and an empty key are set before the event so the handler sees them; an unhandled
        // Add falls back to view mode.
        SetMode("A");
        RecordKey = "";
        ToolBarAddArgs args = new ToolBarAddArgs();
        if (ToolBarAdd != null) ToolBarAdd(this, args);
        if (!args.handled) SetMode("");
    }

    protected void btnEdit_Click(object sender, EventArgs e)
    {
        // The key comes from the list selection before the event so the handler can read
        // RecordKey; with nothing selected it is "".
        RecordKey = SelectedKeys();
        SetMode("E");
        ToolBarEditArgs args = new ToolBarEditArgs();
        if (ToolBarEdit != null) ToolBarEdit(this, args);
        if (!args.handled) SetMode("");
        // The list is hidden once Edit runs, whether the handler took it or not.
        lstRecordList.Visible = false;
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        ToolBarSaveArgs args = new ToolBarSaveArgs();
        if (ToolBarSave != null) ToolBarSave(this, args);
        // When unhandled, e.g. because the page refused the data, the bar stays in add or edit
        // mode so the user can correct and save again.
        if (args.handled) SetMode("");
    }

    protected void btnDelete_Click(object sender, EventArgs e)
    {
        RecordKey = SelectedKeys();
        // A comma means more than one key was selected: "7,9" raises the bulk event, while "7" or
        // "" raises the single one.
        if (RecordKey.Contains(","))
        {
            if (ToolBarDeleteBulk != null) ToolBarDeleteBulk(this, new ToolBarDeleteBulkArgs());
        }
        else if (ToolBarDelete != null) ToolBarDelete(this, new ToolBarDeleteArgs());
        lstRecordList.Visible = false;
    }

    protected void btnFind_Click(object sender, EventArgs e)
    {
        // In each row the first column is the key and the second the text shown.
        DataSet myDS = new iERP_DataLayer().GetDataSet(MainTable + "_Populate", new SqlParameter[0]);
        lstRecordList.Items.Clear();
        foreach (DataRow row in myDS.Tables[0].Rows)
        {
            lstRecordList.Items.Add(new ListItem(row[1].ToString(), row[0].ToString()));
        }
        lstRecordList.Visible = true;
        // Raised after the list is filled, so the handler can change its items.
        if (ToolBarFind != null) ToolBarFind(this, new ToolBarFindArgs());
    }

    protected void btnHelp_Click(object sender, EventArgs e)
    {
        if (ToolBarHelp != null) ToolBarHelp(this, new ToolBarHelpArgs());
        // The help alert is registered after the handler runs.
        GenFunction.AlertUser("Help: " + Caption, Page);
    }

    protected void btnPrint_Click(object sender, EventArgs e)
    {
        if (ToolBarPrint != null) ToolBarPrint(this, new ToolBarPrintArgs());
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "PrintPage", "window.print();", true);
    }

    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        if (ToolBarRefresh != null) ToolBarRefresh(this, new ToolBarRefreshArgs());
        lstRecordList.Visible = false;
        ToolBarAction(ToolBarActionArgs.RefreshRecord);
    }

    protected void btnExit_Click(object sender, EventArgs e)
    {
        if (ToolBarExit != null) ToolBarExit(this, new ToolBarExitArgs());
        // Response.Redirect ends the request here, so nothing after it runs.
        Response.Redirect("CompanyInformation.aspx");
    }

    private string SelectedKeys()
    {
        string keys = "";
        foreach (ListItem item in lstRecordList.Items)
        {
            // Items 7 and 9 selected give "7,9".
            if (item.Selected) keys += (keys == "" ? "" : ",") + item.Value;
        }
        return keys;
    }
}
