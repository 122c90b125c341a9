namespace CALVERA.Repo.Domain
{
    /// <summary>
    /// An entity that the repositories store and that other entities refer to by its UniqueId.
    /// </summary>
    public interface ISerializableEntity
    {
        string UniqueId { get; set; }
    }
}
