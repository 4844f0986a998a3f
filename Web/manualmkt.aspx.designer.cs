public partial class ManualMKT
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::AjaxControlToolkit.ToolkitScriptManager ToolkitScriptManager1;
    protected global::System.Web.UI.WebControls.HiddenField hdnRecordKeyId;
    protected global::System.Web.UI.WebControls.HiddenField hdnRecordIds;
    protected global::System.Web.UI.WebControls.HiddenField hdnUserId;
    protected global::System.Web.UI.WebControls.HiddenField hdnBusinessUnitId;
    protected global::System.Web.UI.WebControls.HiddenField hdnBranchId;
    protected global::System.Web.UI.WebControls.HiddenField hdnLoginComments;
    protected global::System.Web.UI.WebControls.HiddenField hdnRecordKeys;
    protected global::System.Web.UI.WebControls.HiddenField hdnGRowCount;
    protected global::System.Web.UI.WebControls.Label lblCaption;
    protected global::System.Web.UI.WebControls.DropDownList cmbInstrument;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.HtmlControls.HtmlImage imgCal1;
    protected global::AjaxControlToolkit.CalendarExtender cal1;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.HtmlControls.HtmlImage imgCal2;
    protected global::AjaxControlToolkit.CalendarExtender cal2;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button hiddenButton;
    protected global::AjaxControlToolkit.ModalPopupExtender modalProgress;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divChildBody;
    protected global::System.Web.UI.UpdatePanel uplChildBody;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMainBody;
    protected global::System.Web.UI.WebControls.Label lblloading;
    protected global::System.Web.UI.WebControls.Panel pnlWait;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
