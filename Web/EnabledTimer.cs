/// <summary>
/// The Timer of the pages (mapped in web.config): raises Tick only while enabled, as ASP.NET's Timer does;
/// Mono's raises it on every tick postback, so a page that turns its timer off would keep being polled.
/// </summary>
public class EnabledTimer : System.Web.UI.Timer
{
    protected override void RaisePostBackEvent(string eventArgument)
    {
        if (Enabled) base.RaisePostBackEvent(eventArgument);
    }
}
