/*
 * Declares the new-record flag, group name and external-group flag for a group.
 */
namespace MiveNia.Utilities.Authentication
{
    public interface ISystemGroup
    {
        bool IsNew { set; get; }
        string Security_Group { set; get; }
        bool Is_External_Group { set; get; }
    }
}
