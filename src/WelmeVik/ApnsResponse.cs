namespace WelmeVik;

using System;
using System.Collections.Generic;

/// <summary>
/// Apns Response
/// </summary>
public class ApnsResponse
{
    /// <summary>
    /// Results
    /// Item1 - Provider Token
    /// Item2 - Exception error in apns response
    /// </summary>
    public List<(string, string)> Results { get; set; }

    public string Error { get; set; }
}
