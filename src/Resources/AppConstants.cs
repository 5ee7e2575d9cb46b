/*
 * Declares an empty public class that has no members to use.
 */
namespace eCard.Resources
{
    public class AppConstants
    {
    }
}
