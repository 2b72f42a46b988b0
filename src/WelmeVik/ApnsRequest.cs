/*
 * Payload posted to the push web service: target app and provider, a per-call guid with its hash,
 * recipient tokens and the notification.
 */
namespace WelmeVik;

using System;

/// <summary>
/// Apns Request
/// </summary>
public class ApnsRequest
{
    public string     BundleId     { get; set; }
    public string     Hash         { get; set; }
    public Guid       Guid         { get; set; }
    public string     Provider     { get; set; }
    public string[]   Tokens       { get; set; }
    public Notification Notification { get; set; }
}
