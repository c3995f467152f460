namespace Dig.Common
{
    /// <summary>
    /// One skill of an element's upgrade tree.
    /// </summary>
    public class SkillDefinition
    {
    }
}
