/*
 * Declares an empty public class with no members or behavior.
 */
namespace Sage50.Entities
{
    public class Class1
    {
    }
}
