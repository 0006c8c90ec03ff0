using System.Collections.Generic;

namespace SysaVia.Droid.Activities.Vernerunde.Register
{
    /// <summary>
    /// One checklist category of VernerundeRegisterActivity.list, with its points in
    /// ChildDataItems. Position is the category's own position, which its points name as their
    /// CategoryMaster when the round is stored.
    /// </summary>
    public class CategoryItem
    {
        public string Title { get; set; }

        public int Position { get; set; }

        public List<CheckItem> ChildDataItems { get; set; } = new List<CheckItem>();
    }
}
