/*
 * Fills a message label from a Parse object, replacing {{key}} placeholders with values from its
 * optional parameters dictionary.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using Parse;
using System.Collections.Generic;

public class MessageEntryView : MonoBehaviour
{
    [SerializeField]
    UILabel m_messageLabel;

    public void Init(ParseObject messageObject)
    {
        var message = messageObject.Get<string>("message");
        if (messageObject.ContainsKey("parameters"))
        {
            var parameters = messageObject.Get<Dictionary<string, object>>("parameters");
            // The lookarounds match only the key between the braces, so the braces are stripped
            // afterwards. With coins set to 50, You won {{coins}} becomes You won {{50}} and then
            // You won 50.
            m_messageLabel.text = Regex.Replace(message, "(?<=\\{\\{)(.*?)(?=\\}\\})",
                                match => {
                                     return parameters[match.Groups[1].Value].ToString();
                                 }).Replace("{{", string.Empty).Replace("}}", string.Empty);
        }
        else
        {
            m_messageLabel.text = message;
        }
    }
}
