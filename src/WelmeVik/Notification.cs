/*
 * Message content sent to devices: title, body and string key-value data.
 */
namespace WelmeVik;

using System.Collections.Generic;

/// <summary>
/// Notification
/// </summary>
public class Notification
{
    public string Title { get; set; }

    public string Body { get; set; }

    public Dictionary<string, string> Data { get; set; }
}
