/*
 * Holds SageObjects, an empty class with no members.
 */
namespace Sage50.Objects
{
    public class SageObjects
    {
    }
}
