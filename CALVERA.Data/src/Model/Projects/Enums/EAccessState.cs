/*
 * Project states. SerializeHelper stores enum values by member name, so renaming a member breaks
 * stored data.
 */
namespace CALVERA.Model.Projects.Enums
{
    public enum EAccessState
    {
        ReadWrite,
        ReadOnly,
    }

    public enum EProcessState
    {
        New,
        InProgress,
        Completed,
    }

    public enum EPlateDirection
    {
        Horizontal,
        Vertical,
    }
}
