/*
 * Declares an empty public class, Class1, which has no members and no behavior.
 */
namespace Sage50.Business
{
    public class Class1
    {
    }
}
