/*
 * Declares one lookup: get takes a member name and returns an object.
 */
namespace Utils
{
    public interface IRecord
    {
        object get(string member);
    }
}
