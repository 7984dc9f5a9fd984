// Stand-in for the native web view component the controller adds (SWFCWebView): the plain WebView stand-in under the name the callers use.
public class SWFCWebView : WebView
{
}
