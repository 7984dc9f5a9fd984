/*
 * Runs the login authorization request and handles its result. post assembles device, locale and
 * account fields. It adds a per-request "pi" value built from a comma-joined string of user ID,
 * time, a request counter and time since startup, and "f" carries the source set by Execute. On
 * success it stores the session key and initial currency, records the user ID, initializes the
 * purchase item list and sets IsUpdated. An unknown status shows a blocking error dialog that
 * returns to the opening scene.
 */
namespace Jalvabex.Login
{
  using System;
  using System.Collections.Generic;
  using UnityEngine;
  using Jalvabex.Utils;
  using Jalvabex.Controllers;
  using Jalvabex.Apps;
  using Jalvabex.AssetBundles;
  using Jalvabex.Localizations;
  using Jalvabex.Core;

  public class LoginAuthorize : LoginBase
  {
    protected override string api
    {
      get
      {
        return NetworkManager.GetBaseServer() + "api/login/authorize";
      }
    }

    /// <summary>
    /// Bumped on every read of post. After int.MaxValue it wraps to 0, so the sequence runs 1, 2,
    /// ..., int.MaxValue, 0, 1.
    /// </summary>
    private int counter = 0;

    protected override Dictionary<string, string> post
    {
      get
      {
        counter = (counter >= int.MaxValue) ? 0 : counter + 1;

        var goosefish = new Goosefish();

        double t;
        var date = System.DateTime.Now;
        // Seconds since the Unix epoch in UTC, with a fractional part.
        var span = date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0);
        t = span.TotalSeconds;

        // The format joins its last four arguments with commas, giving
        // "userId,seconds,counter,realtime". Invariant culture keeps '.' as the decimal point.
        var token = goosefish.E(
          string.Format(System.Globalization.CultureInfo.InvariantCulture, "{1}{0}{2}{0}{3}{0}{4}",
            ",",
            SystemData.GetUserId(),
            t,
            counter.ToString(),
            Time.realtimeSinceStartup.ToString(System.Globalization.CultureInfo.InvariantCulture)
          ),
          SystemData.GetUserToken()
        );

        // Same keys as the viewer query in DoDefaultDoneAction, plus "f" from the last Execute
        // call.
        var post = new Dictionary<string, string>()
        {
          { "token", SystemData.GetUserToken() },
          { "ln", SystemData.GetLocale() },
          { "h", SystemData.GetLegacyDeviceHash() },
          { "h2", SystemData.GetDeviceHash() },
          { "a", SystemData.GetVersionName() },
          { "on", SystemData.GetOsName() },
          { "dt", NotificationsPlugin.GetInstance<JalvabexNotificationsPlugin>().GetTokenID() },
          { "cur", SystemData.GetCurrency() },
          { "r", SystemData.GetRootDevice() ? "1" : "0" },
          { "dn", SystemData.GetDeviceName() },
          { "av", InitCheck.AssetVer.ToString() },
          { "pi", token },
          { "ov", SystemData.GetOsVersion() },
          { "w", SystemData.GetWidthPixels().ToString() },
          { "d", SystemData.GetDensity().ToString() },
          { "m", "2" },
          { "f", from },
        };

        return post;
      }
    }
      
    private string from = string.Empty;

    public bool IsUpdated
    {
      get
      {
        return isUpdated;
      }
      set
      {
        isUpdated = value;
      }
    }
    
    public static void DoDefaultDoneAction()
    {
      var goosefish = new Goosefish();
      // Unlike post, "pi" here is built from the user ID alone, and there is no "f" entry. The
      // query is turned into a content viewer URL and loaded.
      var viewerQueries = new Dictionary<string, string>()
      {
        { "token", SystemData.GetUserToken() },
        { "ln", SystemData.GetLocale() },
        { "h", SystemData.GetLegacyDeviceHash() },
        { "h2", SystemData.GetDeviceHash() },
        { "a", SystemData.GetVersionName() },
        { "on", SystemData.GetOsName() },
        { "dt", NotificationsPlugin.GetInstance<JalvabexNotificationsPlugin>().GetTokenID() },
        { "cur", SystemData.GetCurrency() },
        { "r", SystemData.GetRootDevice() ? "1" : "0" },
        { "dn", SystemData.GetDeviceName() },
        { "av", InitCheck.AssetVer.ToString() },
        { "pi", goosefish.E(SystemData.GetUserId(), SystemData.GetUserToken()) },
        { "ov", SystemData.GetOsVersion() },
        { "w", SystemData.GetWidthPixels().ToString() },
        { "d", SystemData.GetDensity().ToString() },
        { "m", "2" },
      };
      var url = NetworkManager.GetUri("content_viewer/initialize", viewerQueries);

      Controller.LoadUrl(url);
    }
    
    private bool isUpdated = false;

    public override void Execute(Action onSuccess = null)
    {
      // The parameterless overload sends "t" as the source.
      Execute("t", onSuccess);
    }
    
    public void Execute(string from, Action onSuccess = null, bool spinner = true)
    {
      // Stored before base.Execute, because post reads this field into "f".
      this.from = from;
      
      base.Execute(onSuccess, spinner);
    }
    
    protected override void onStatusCodeSuccess(int id, Dictionary<string, object> json, Action callback)
    {
      // Stays empty when the body is null or has no session key, and the session ID below is then
      // cleared to empty.
      string session = string.Empty;

      if (json != null)
      {
        if (json.ContainsKeyAndValueIsNotNull("session_key"))
        {
          session = json["session_key"].ToString();
        }

        // Only a non-empty currency overwrites the stored initial currency.
        if(json.ContainsKeyAndValueIsNotNull("cur") && json["cur"].ToString() != string.Empty)
        {
          UnityEngine.Debug.Log("Set InitialCurrency " + json["cur"].ToString());

          SystemData.SetInitialCurrency(json["cur"].ToString());
        }
      }
      
      NetworkManager.SessionID = session;
      // Assigns NetworkManager.UserID and passes the same value to sign-in tracking.
      AdManager.TrackSignin(NetworkManager.UserID = SystemData.GetUserId());
      PurchaseManager.initializeItemList();
      isUpdated = true;
      // The base handler runs last, after the session and user state are set.
      base.onStatusCodeSuccess(id, json, callback);
    }

    protected override void onStatusCodeUnknown(int id, Dictionary<string, object> json)
    {
      var alertDialog = AlertDialog.Create();
      alertDialog.CancelMode = Dialog.CancelModeType.Dismiss;

      var message = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR");

      // A server message is used as a localization key, and the raw message is also passed as the
      // third argument. Without one, the generic error text is shown.
      if (json != null && json.ContainsKeyAndValueIsNotNull("message"))
      {
        var m = Convert.ToString(json["message"]);
        message = LocalizationManager.Instance.GetValue(m, false, m);
      }

      alertDialog.Title = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR");
      alertDialog.Detail = message;
      // Outside touches and the close button are disabled, so the OK button is the only way to
      // leave the dialog.
      alertDialog.OutsideTouchable = alertDialog.CloseButtonEnabled = false;
      Action onSuccess = () =>
      {
        var pendingSceneParams = new Dictionary<string, object>();
        pendingSceneParams.Add("shouldOpenContinueDialog", true);
        // Reloads the Opening scene with a flag asking it to open the continue dialog.
        Controller.LoadScene("Opening", pendingSceneParams);
      };
      alertDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, LocalizationManager.Instance.GetValue("UNITY_CLIENT_OK"), onSuccess, "se_sys_menu_entr");
      alertDialog.NegativeButtonSettings = alertDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false);
      alertDialog.Show();
    }
  }
}
