/*
 * Names which list, project, activity or time type, a single-choice pick concerns.
 */
namespace SysaVia.Droid
{
    public enum SingleChoiceItems
    {
        Project,
        Activity,
        TimeType
    }
}
