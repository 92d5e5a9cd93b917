namespace SSHManWeb.Shared.Models
{
    /// <summary>
    /// A directory user, group or other object, used as a domain owner.
    /// </summary>
    public class AADObjectModel
    {
        public string ObjectId { get; set; }
        public string ObjectType { get; set; }
        public string FriendlyName { get; set; }
    }
}
