/*
 * Defines a Xamarin.Forms Button subtype that adds no members of its own.
 */
namespace eCard.Helpers
{
    using Xamarin.Forms;

    public class LinkButton : Button
    {
    }
}
