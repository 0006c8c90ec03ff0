using SysaVia.Droid.Activities.Vernerunde.Register.Model;

namespace SysaVia.Droid.Activities.Vernerunde.Register
{
    /// <summary>
    /// One checklist point of a CategoryItem. Page 3 sets CheckedState and Comment; Position and
    /// CategoryMaster are kept so the point can be stored as a VernerundePunkter.
    /// </summary>
    public class CheckItem
    {
        public string Title { get; set; }

        public int Position { get; set; }

        public int CategoryMaster { get; set; }

        /// <summary>
        /// A point starts unanswered.
        /// </summary>
        public State CheckedState { get; set; } = State.NotSet;

        public string Comment { get; set; }
    }
}
