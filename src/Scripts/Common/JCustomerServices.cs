/*
 * Holds customer support email settings and opens a mail draft from them. LoadData reads address,
 * title and body from the JSON string under "d". OpenEmailSupport composes a mailto URL, using the
 * body as a format template for the account id.
 */
using System.Collections.Generic;
using UnityEngine;

internal class JCustomerServices
{
    public JCustomerServices()
    {
    }

    public string emailAddress {get; private set;}
    public string emailTitle {get; private set;}
    public string emailContent {get; private set;}

    public void LoadData(Dictionary<string, object> data)
    {
        // Nothing changes unless "d" exists and decodes to an object with "CustomerServices". The
        // email, title and body keys are then read directly.
        if (data.ContainsKey("d"))
        {
            data = JCore.MiniJSON.Json.Deserialize(data["d"].ToString()) as Dictionary<string, object>;

            if (data != null && data.ContainsKey("CustomerServices"))
            {
                var emailSettings = data["CustomerServices"] as Dictionary<string, object>;
                emailAddress = emailSettings["email"].ToString();
                emailTitle = emailSettings["title"].ToString();
                emailContent = emailSettings["body"].ToString();
            }
        }
    }

    public void OpenEmailSupport()
    {
        string accID = JAccount.Instance.AccountID;
        string _to = emailAddress;
        string _title = MyEscapeURL(emailTitle ?? string.Empty);
        // The body template receives the account id as argument {0}.
        string _body = MyEscapeURL(string.Format(emailContent, accID));
        Application.OpenURL("mailto:" + _to + "?subject=" + _title + "&body=" + _body);
    }
    
    string MyEscapeURL(string url)
    {
        // EscapeURL encodes spaces as "+", which a mailto link would show literally, so they
        // become "%20".
        return WWW.EscapeURL(url).Replace("+","%20");
    }
}
