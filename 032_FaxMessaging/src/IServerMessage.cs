namespace Fax.Messaging
{
    /// <summary>
    /// Marks a message body that travels through a message endpoint between the fax server and its workers.
    /// </summary>
    public interface IServerMessage
    {
    }
}
