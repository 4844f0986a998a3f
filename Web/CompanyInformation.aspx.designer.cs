public partial class CompanyInformation
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

    protected global::System.Web.UI.WebControls.Label lblApplicationVersion;

    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
