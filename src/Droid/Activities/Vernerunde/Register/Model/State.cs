namespace SysaVia.Droid.Activities.Vernerunde.Register.Model
{
    /// <summary>
    /// State of control.
    /// </summary>
    public enum State
    {
        Ok,
        NonConfirmaty,
        NotRelevant,
        /// <summary>
        /// NotSet marks a control point not yet answered, as distinct from NotRelevant.
        /// </summary>
        NotSet
    };
}
