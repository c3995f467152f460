namespace Dig
{
    /// <summary>
    /// The info popup of the title screen: a popup like the help menu's, shown and closed the same
    /// way. It starts hidden.
    /// </summary>
    public class InfoScreen : HelpMenu
    {
    }
}
