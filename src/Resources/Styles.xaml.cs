/*
 * Declares Styles as an Application subclass with no members of its own.
 */
using Xamarin.Forms;

namespace eCard.Resources
{
    public class Styles : Application
    {
    }
}
