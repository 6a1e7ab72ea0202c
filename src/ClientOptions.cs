/*
 * Options read through IOptions: Host is the channel address, and UserName and Password form the
 * Basic credentials.
 */
namespace Weltetor.Wildcat.Card.Communication.Client;

public class ClientOptions
{
    public string Host { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
    public double TimeOut { get; set; }
}
