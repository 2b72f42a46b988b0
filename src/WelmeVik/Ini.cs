/*
 * Send settings: app and provider for each request, a timeout where 0 becomes 10, and the token
 * table and its column, defaulting to "token".
 */
namespace WelmeVik;


/// <summary>
/// Ini structure
/// </summary>
public class Ini
{
    public string BundleId { get; set; }
    
    public string Provider { get; set; }
    
    public string SenderId { get; set; }
    
    public int Timeout { get; set; }
    
    public string TokensTable {get; set;}
    
    public string TokenIdColumn {get; set;} = "token";
}
