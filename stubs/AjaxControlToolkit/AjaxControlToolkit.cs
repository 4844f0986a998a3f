// Stand-in for the AjaxControlToolkit controls that the pages use (NuGet does not serve the package).
// ToolkitScriptManager is a plain ScriptManager; the extenders keep their markup properties and render nothing,
// so dates are typed into their text boxes and the wait panel stays hidden.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ToolkitScriptManager : ScriptManager
    {
    }

    public class CalendarExtender : Control
    {
        public string TargetControlID { get; set; }
        public string PopupButtonID { get; set; }
        public string Format { get; set; }
    }

    public class ModalPopupExtender : Control
    {
        public string TargetControlID { get; set; }
        public string PopupControlID { get; set; }
        public string BackgroundCssClass { get; set; }
    }
}
