namespace CALVERA.Errors
{
    /// <summary>
    /// The errors that the services report to the user.
    /// </summary>
    public enum ELocalizableError
    {
        NameExisted,
        TemplateWithIdenticalNameAlreadyExists,
        UnitsAlreadyExists,
        LoginNameAreadyExists,
        CannotSaveLastAdmin,
    }
}
